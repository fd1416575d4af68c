/*
 * Instead of redirecting only itself, a plasma bullet that may reflect spawns a pooled thunder
 * bullet at the hit position aimed at each other enemy in the room, then runs the base reflection
 * for itself.
 */
using UnityEngine;

namespace Alvimex
{
    public class PlasmaGunBullet : PlayerGunBullet
    {
        [SerializeField] private Transform thunderBulletPrefab = default;
        protected Collider[] cols = default;

        protected override bool Reflect()
        {
            if (!CanReflect())
            {
                return false;
            }

            var list = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetEnemies(true);
            // With no other enemy present, there is nothing to fire at.
            if (list == null || list.Count == 0 || (list.Count == 1 && list[0] == hitInfo.hitter.targetBase))
            {
                return false;
            }

            transform.position = hitInfo.pos;

            foreach (var enemy in list)
            {
                if (hitInfo.hitter.targetBase == enemy)
                {
                    continue;
                }

                var obj = Pool.PlayerAttacks.Spawn(thunderBulletPrefab, transform.position, Quaternion.identity);
                obj.transform.forward = enemy.center.transform.position - transform.position;
                var bullet = obj.GetComponent<PlayerGunBullet>();
                bullet.IsCritical = IsCritical;
                bullet.DamageMulti = DamageMulti;
                // Zero stops the spawned bullets from reflecting again, and the hit target is
                // marked as already struck so they cannot hit it.
                bullet.ReflectableCount = 0;
                bullet.AddHittedGameObjects(hitInfo.hitter.targetBase.gameObject);
                bullet.Shot();
            }

            return base.Reflect();
        }
    }
}
