/*
 * Fires bulletNum pellets, each with the shared stats and a speed jittered by up to ±10% of
 * Velocity; every pellet after the first gets a random yaw within ±maxRandomDegree, which
 * subclasses may set before calling Shot.
 */
using UnityEngine;

namespace Alvimex {
    public class MultiGunTrigger : GunTrigger {
        [SerializeField]
        Transform gunBulletPrefab;
        [SerializeField]
        int bulletNum;
        [SerializeField]
        protected float maxRandomDegree;

        public override void Shot() {
            base.Shot();

            for(int i = 0; i < bulletNum; i++) {
                var tmp = Pool.PlayerAttacks.Spawn(gunBulletPrefab,
                                                   transform.position, transform.rotation);

                if(i != 0) {
                    tmp.transform.AddEulerAnglesY(Random.Range(-maxRandomDegree, maxRandomDegree));
                }

                var pb = tmp.GetComponent<PlayerGunBullet>();
                SetPlayerBullet(pb);
                var vRange = Velocity * 0.1f;
                pb.bulletSpeed += Random.Range(-vRange, vRange);

                pb.Shot(RayOffset);
            }
        }
    }
}
