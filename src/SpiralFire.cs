/*
 * When spawned from a pool, plays a start effect, puts one fire on its own spot and sends out four
 * diagonal trails of fires that curl as they grow. The object then despawns itself after maxFire ×
 * deadFireInterval seconds.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    // 周囲を囲むように配置された複数の炎。
    public class SpiralFire : MonoBehaviour
    {
        [SerializeField]
        private Transform firePrefab;
        [SerializeField]
        private EffectDefine startEffect;
        [SerializeField]
        private float deadFireDistance;
        [SerializeField]
        private float deadFireInterval;
        [SerializeField]
        private float rotatePower;
        [SerializeField]
        private int maxFire;


        protected void OnSpawned(SpawnPool pool)
        {
            startEffect.Play(transform.position, Vector3.forward, 1, 1);

            Pool.EnemyAttacks.Spawn(firePrefab, transform.position, Quaternion.identity);



            StartCoroutine(DeadFire(new Vector3(1, 0, 1)));
            StartCoroutine(DeadFire(new Vector3(1, 0, -1)));
            StartCoroutine(DeadFire(new Vector3(-1, 0, 1)));
            StartCoroutine(DeadFire(new Vector3(-1, 0, -1)));

            pool.Despawn(transform, maxFire * deadFireInterval);
        }

        private IEnumerator DeadFire(Vector3 dir)
        {
            var pos = this.transform.position;
            var count = 0;
            var wait = new WaitForSeconds(deadFireInterval);
            // Each trail places up to maxFire fires deadFireDistance apart, and stops early where
            // no ground is found within 2 units below a point 1 unit above.
            while (count++ < maxFire)
            {
                pos += dir * deadFireDistance;

                if (!Physics.Raycast(pos + Vector3.up, Vector3.down, 2, LayerMasks.groundMask))
                    yield break;
                
                Pool.EnemyAttacks.Spawn(firePrefab, pos, Quaternion.identity);

                // Adding the sideways cross product bends each step. Example: dir (1,0,1) gives
                // the cross (-1,0,1); with rotatePower 0.5 that becomes (0.5,0,1.5), normalized to
                // about (0.32,0,0.95).
                dir += Vector3.Cross(dir, Vector3.up) * rotatePower;
                dir.Normalize();

                yield return wait;
            }
        }

    }
}
