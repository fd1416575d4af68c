/*
 * Spawn picks one point set and places a random number of random obstacle prefabs on distinct
 * points, each with a random offset, all under one new parent object. OnAllDead and HideAll act on
 * that parent, so Spawn must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.AI;

namespace Alvimex
{
    public class ObstacleSpawner : MonoBehaviour
    {
        [SerializeField]
        private ObstaclePoints[] obstaclePointsArray = null;
        [SerializeField]
        private Transform[] obstaclePrefabs = null;
        [SerializeField]
        private int minObstacle;

        protected GameObject spawnObjectParent;

        public void Spawn()
        {
            // Copied so PopRandom removes from the copy, not the shared array, and no point is
            // used twice.
            List<Vector3> points = new List<Vector3>(obstaclePointsArray.PickRandom().points);

            // The int Range excludes its upper bound, hence the +1. With 4 points and minObstacle
            // 2 the count is 2, 3 or 4.
            int count = Random.Range(minObstacle, points.Count + 1);


            spawnObjectParent = new GameObject("SpawnParent");

            //clear時に表示したいため
            spawnObjectParent.transform.SetParent(transform);

            for (int i = 0; i < count; i++)
            {
                Vector3 pos = points.PopRandom();

                pos += Utils.GetInsideUnitCircle() * (float)Consts.obstacleRandomRange;

                Instantiate(obstaclePrefabs.PickRandom(), pos, Quaternion.identity, spawnObjectParent.transform);

            }
        }

        /// <summary>
        /// Enemyが誰もいなくなったら障害物はすり抜けられるように
        /// 捕まらないように
        /// </summary>
        public void OnAllDead()
        {
            foreach (NavMeshObstacle obs in spawnObjectParent.GetComponentsInChildren<NavMeshObstacle>())
            {
                obs.enabled = false;
            }
        }

        public void HideAll()
        {
            spawnObjectParent.SetActive(false);
        }

    }
}
