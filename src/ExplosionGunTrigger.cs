/*
 * Spawns an explosive bullet at the muzzle and applies the damage source settings. It sets the
 * bullet's speed from the trigger's Velocity and fires it with the ray offset.
 */
using UnityEngine;

namespace Alvimex
{
    public class ExplosionGunTrigger : GunTrigger
    {
        [SerializeField] private Transform gunBulletPrefab;

        public override void Shot()
        {
            var bullet = Pool.PlayerAttacks.Spawn(gunBulletPrefab, transform.position, transform.rotation).GetComponent<PlayerGunBulletExplosion>();
            SetDamageSource(bullet);
            bullet.bulletSpeed = Velocity;
            bullet.Shot(RayOffset);
        }
    }
}
