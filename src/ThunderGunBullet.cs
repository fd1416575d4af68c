/*
 * Chain-lightning bullet. When it reflects off an enemy, it spawns one thunder bullet from the hit
 * point toward another randomly chosen hittable enemy. The new bullet copies this bullet's
 * critical state, damage multiplier and speed, and then the base reflection runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class ThunderGunBullet : PlayerGunBullet
    {
        [SerializeField] private Transform thunderBulletPrefab;

        public override void Shot(Vector3 rayOffset)
        {
            // Replaces the layer mask before the base Shot runs.
            layerMask = LayerMasks.playerProjectileMask;
            base.Shot(rayOffset);
        }

        protected override bool Reflect()
        {
            if (!CanReflect())
            {
                return false;
            }

            List<Enemy> hittableEnemies = PlayingManager.Inst.Room.GetEnemies(true);
            // No chain forms when there is no other hittable enemy, for example when the only
            // enemy is the one just hit.
            if (hittableEnemies == null || hittableEnemies.Count == 0 || (hittableEnemies.Count == 1 && hittableEnemies[0] == hitInfo.hitter.targetBase))
            {
                return false;
            }

            // The index list is allocated only when null and reused across reflections.
            randomIndexes ??= new List<int>(5);
            randomIndexes.Clear();
            for (int i = 0; i < hittableEnemies.Count; i++)
            {
                randomIndexes.Add(i);
            }
            randomIndexes.Shuffle();
            // Moves to the hit point so the chained bullet starts there.
            transform.position = hitInfo.pos;
            for (int i = 0; i < hittableEnemies.Count; i++)
            {
                Enemy enemy = hittableEnemies[randomIndexes[i]];
                // Skips the enemy just hit; after the shuffle, the first other enemy is a random
                // pick.
                if (hitInfo.hitter.targetBase == enemy)
                {
                    continue;
                }

                Transform thunderBullet = Pool.PlayerAttacks.Spawn(thunderBulletPrefab, transform.position, Quaternion.identity);
                thunderBullet.transform.forward = enemy.center.position - transform.position;
                PlayerGunBullet bullet = thunderBullet.GetComponent<PlayerGunBullet>();
                bullet.IsCritical = IsCritical;
                bullet.DamageMulti = DamageMulti;
                // The spawned bullet gets ReflectableCount 0 and the struck enemy in its hit list,
                // so it does not strike that enemy.
                bullet.ReflectableCount = 0;
                bullet.AddHittedGameObjects(hitInfo.hitter.targetBase.gameObject);
                bullet.bulletSpeed = bulletSpeed;
                bullet.Shot();
                // Only one chained bullet is spawned per reflection.
                break;
            }
            return base.Reflect();
        }
    }
}
