/*
 * Throws a mine: it spawns at the gun, or, when an obstacle lies between RayOffset and the gun, at
 * the player's position on the default plane aimed along the aim vector. It copies the damage
 * stats, calls the mine's Shot, then launches it at Velocity along the direction pitched upward by
 * angle, with Velocity raised in the skill's velocity-up mode.
 */
using UnityEngine;

namespace Alvimex {
    public class MineGunTrigger : GunTrigger {
        [SerializeField]
        Mine gunBulletPrefab;
        [SerializeField]
        float angle = 20;
        [SerializeField]
        float velocityUpMulti = 1.5f;

        public override void Shot() {
            Vector3 spawnPos = transform.position;
            Vector3 dir = transform.forward;

            // A zero RayOffset skips the obstacle check.
            if(RayOffset != Vector3.zero) {
                bool useRay = Physics.Linecast(RayOffset, transform.position, (int)LayerMasks.obstableMask);

                if(useRay) {
                    spawnPos = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.GetXZPosition() + Vector3.up * Consts.defaultYPlane;
                    dir = SingletonMonoBehaviour<PlayingManager>.Inst.Player.Aim.AimVector;
                }
            }

            var tmp = Pool.PlayerAttacks.Spawn(gunBulletPrefab.transform, spawnPos, Quaternion.identity);

            if(SkillImpl.IsBulletVelocityUpMode()) {
                // This multiplies the stored Velocity, which PlayerGun sets afresh before each
                // shot.
                Velocity *= velocityUpMulti;
            }

            var mine = tmp.GetComponent<MineGunBullet>();
            SetDamageSource(mine);
            mine.Shot();

            tmp.GetComponent<Rigidbody>().velocity = Quaternion.AngleAxis(-angle, transform.right) * dir * Velocity;
        }
    }
}
