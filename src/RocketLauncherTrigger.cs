/*
 * Fires an exploding bullet with the damage stats and Velocity as its speed, and when the player's
 * aim has a target, hands that target to the bullet's homing component after launch. Reflect and
 * penetrate settings are not applied here.
 */
using UnityEngine;

namespace Alvimex {
    public class RocketLauncherTrigger : GunTrigger {
        [SerializeField]
        Transform gunBulletPrefab;

        public override void Shot() {
            var bullet = Pool.PlayerAttacks.Spawn(gunBulletPrefab,
                                                  transform.position, transform.rotation).GetComponent<PlayerGunBulletExplosion>();

            SetDamageSource(bullet);
            bullet.bulletSpeed = Velocity;

            bullet.Shot(RayOffset);

            if(SingletonMonoBehaviour<PlayingManager>.Inst.Player.Aim.Target != null) {
                bullet.GetComponent<DesignatedHoming>().
                       SetTarget(SingletonMonoBehaviour<PlayingManager>.Inst.Player.Aim.Target);
            }
        }
    }
}
