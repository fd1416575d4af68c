/*
 * Fires one bullet with the shared stats; a prefab marked isPenetrate turns PenetrateEnabled on
 * before the stats are copied, so the bullet gets enemy penetration and the shield-and-reflect
 * cancel flag.
 */
using UnityEngine;

namespace Alvimex {
    public class SingleGunTrigger : GunTrigger {
        [SerializeField]
        Transform gunBulletPrefab;
        [SerializeField]
        bool isPenetrate;

        public override void Shot() {
            var pb = Pool.PlayerAttacks.Spawn(
                gunBulletPrefab,
                transform.position,
                transform.rotation).GetComponent<PlayerGunBullet>();

            if(isPenetrate) {
                PenetrateEnabled = true;
            }

            SetPlayerBullet(pb);

            pb.Shot(RayOffset);
        }
    }
}
