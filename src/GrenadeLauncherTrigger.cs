/*
 * Lobs an explosive grenade on a parabola toward the player's current aim target. With no target,
 * it aims at a point 10 units ahead of the muzzle. The launch velocity comes from a fixed-speed
 * parabola solution.
 */
using UnityEngine;

namespace Alvimex
{
    public class GrenadeLauncherTrigger : GunTrigger
    {
        [SerializeField] private Transform gunBulletPrefab;

        public override void Shot()
        {
            TargetBase target = PlayingManager.Inst.Player.Aim.Target;
            PlayerGunBulletExplosion gunBullet = Pool.PlayerAttacks.Spawn(gunBulletPrefab, transform.position, transform.rotation).GetComponent<PlayerGunBulletExplosion>();
            SetDamageSource(gunBullet);
            Vector3 target_center;
            if (target != null)
            {
                target_center = target.center.position;
            }
            else
            {
                // With no target, the landing point is 10 units along the muzzle's forward
                // direction.
                target_center = transform.position + transform.forward * 10f;
            }

            Vector3 velocity = Utils.GetParabolaVelocitySpeedFix(transform, target_center, Velocity, Physics.gravity.y);
            gunBullet.bulletSpeed = velocity.magnitude;
            gunBullet.transform.forward = velocity.normalized;
            gunBullet.Shot(RayOffset);
            // The full velocity vector is assigned after Shot, with the bullet's speed and facing
            // already taken from it above.
            gunBullet.Velocity = velocity;
        }
    }
}
