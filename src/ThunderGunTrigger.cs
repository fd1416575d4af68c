/*
 * Fires one bullet from the gun with speed, reflect, penetration and damage stats copied by
 * SetPlayerBullet, then launches it with RayOffset.
 */
using UnityEngine;

namespace Alvimex {
    public class ThunderGunTrigger : GunTrigger {
        [SerializeField]
        Transform gunBulletPrefab;

        public override void Shot() {
            var pb = Pool.PlayerAttacks.Spawn(
                gunBulletPrefab,
                transform.position, transform.rotation).GetComponent<PlayerGunBullet>();

            SetPlayerBullet(pb);

            pb.Shot(RayOffset);
        }
    }
}
