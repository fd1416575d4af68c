/*
 * Enemy spawn table: each entry pairs an enemy prefab with placement options and a sampling
 * weight. GetRandom makes a weighted pick over all entries. GetRobokoRandom picks uniformly among
 * the entries whose enemy is a Roboko.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class EnemySpawnInfo
    {
        public Enemy enemy;
        public float addSpawnOffset;
        public bool isCenterSpawn;
        public bool isNearCenterSpawn;
        /// <summary>
        /// Weight used by GetRandom; an entry with 0 is never chosen while any other weight is
        /// positive.
        /// </summary>
        [Range(0, 10)] public int sample = 1;
        [Range(0, 10)] public int maxSpawn = 1;
    }

    public class EnemyScriptableObject : ScriptableObject
    {
        public EnemySpawnInfo[] spawnInfos;

        public EnemySpawnInfo GetRobokoRandom()
        {
            List<EnemySpawnInfo> nonEliteEnemys = new List<EnemySpawnInfo>(4);
            foreach (var info in spawnInfos)
            {
                if(info.enemy is Roboko)
                { 
                    nonEliteEnemys.Add(info);
                }
            }
            return nonEliteEnemys.PickRandom();
        }

        public EnemySpawnInfo GetRandom()
        {
            var sum = 0;
            for (var i = 0; i < spawnInfos.Length; i++)
            {
                sum += spawnInfos[i].sample;
            }

            // Example: weights 1, 3 and 0 sum to 4. Target 0 picks the first entry, targets 1 to 3
            // pick the second, and the zero-weight entry is skipped. If all weights are 0, target
            // is 0, no cursor exceeds it, and the first entry is returned.
            var target = Random.Range(0, sum);
            var cursor = 0;

            for (var i = 0; i < spawnInfos.Length; i++)
            {
                cursor += spawnInfos[i].sample;

                if (target < cursor)
                {
                    return spawnInfos[i];
                }
            }
            return spawnInfos[0];
        }
    }
}
