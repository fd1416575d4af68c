/*
 * Pooled spawner that places ten bullets in a fixed pattern around itself, aims them all in one
 * direction, releases them to the pool and then despawns itself.
 */
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    public class ThunderMarkBullets : MonoBehaviour
    {
        [SerializeField] Transform bulletPrefab;
        [SerializeField] float bulletSpeed;
        /// <summary>
        /// Ten slots match the 3 + 4 + 3 bullets placed by Shot.
        /// </summary>
        Transform[] bullets = new Transform[10];
        SpawnPool pool;
        protected void OnSpawned(SpawnPool pool)
        {
            this.pool = pool;
        }
        public void Shot(Vector3 dir)
        {
            dir.y = 0;
            Vector3 pos = Vector3.zero;

            // With unit step d = (0.5,0,1) normalised, the pattern is 0, d and 2d. It then
            // continues with 3d moving one unit left four times, steps back one unit right, and
            // adds 4d, 5d and 6d offset three units left.
            for (int i = 0; i < 3; i++)
            {
                bullets[i] = Spawn(pos, dir);
                pos += new Vector3(0.5f, 0, 1).normalized;
            }
            for (int i = 0; i < 4; i++)
            {
                bullets[3 + i] = Spawn(pos, dir);
                pos += Vector3.left;
            }
            pos += Vector3.right;
            for (int i = 0; i < 3; i++)
            {
                pos += new Vector3(0.5f, 0, 1).normalized;
                bullets[7 + i] = Spawn(pos, dir);
            }
            // The bullets are still children here, so turning the spawner to face dir swings the
            // whole pattern around it.
            transform.forward = dir;
            foreach (var bullet in bullets)
            {
                // Reparenting to the pool keeps the bullets alive after the spawner despawns.
                bullet.SetParent(pool.transform);
            }
            pool.Despawn(transform);
        }
        Transform Spawn(Vector3 pos, Vector3 dir)
        {
            var t = Pool.EnemyAttacks.Spawn(bulletPrefab, transform.position + pos + Vector3.up * Consts.defaultYPlane, Quaternion.identity, transform);
            t.forward = dir;
            var b = t.GetComponent<EnemyProjectile>();
            b.bulletSpeed = bulletSpeed;
            b.SetDespawnMinTime(2);
            b.Shot();
            return t;
        }
    }
}
