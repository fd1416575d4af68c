/*
 * Fires a bullet whose strength depends on HP: in pinch mode it is strong only at exactly 1 HP,
 * otherwise only at full HP. A strong shot takes its base damage from the matching gun data entry,
 * blinks on damage, uses full scale and the strong sounds; a weak shot uses minDamage, a slower
 * speed, a smaller scale and the weak sounds.
 */
using UnityEngine;

namespace Alvimex {
    public class HpGunTrigger : GunTrigger {
        [SerializeField]
        Transform gunBulletPrefab;
        [SerializeField]
        bool isPinch;
        [SerializeField]
        int minDamage = 5;
        [SerializeField]
        float slowSpeed = 10;
        [SerializeField]
        float minScale = 0.85f;
        [SerializeField]
        float maxScale = 1f;
        [SerializeField]
        AudioClip shotClip;
        [SerializeField]
        AudioClip weakShotClip;
        [SerializeField]
        AudioClip hitClip;
        [SerializeField]
        AudioClip weakHitClip;

        public override void Shot() {

            var pb = Pool.PlayerAttacks.Spawn(gunBulletPrefab,
                                              transform.position, transform.rotation).GetComponent<PlayerGunBullet>();

            SetPlayerBullet(pb);

            // && binds tighter than ||, so this reads (isPinch && IsPinchHp()) || (!isPinch &&
            // IsHpFull()).
            bool isStrong = (isPinch && IsPinchHp()) || !isPinch && PlayerStatus.Current.IsHpFull();

            if(isStrong) {
                pb.baseDamage = isPinch ? GunLoader.GetGun(GunIds.PinchGun).damage : GunLoader.GetGun(GunIds.FullHpGun).damage;
                pb.IsDamageBlink = true;
                pb.transform.localScale = Vector3.one * maxScale;
                pb.effectSet.normalEffect.audio = hitClip;

                SoundManager.Inst.PlaySE(shotClip, 1f);
            } else {
                pb.baseDamage = minDamage;
                // Replaces the Velocity set by SetPlayerBullet, scaled by the player's bullet
                // velocity multiplier.
                pb.bulletSpeed = slowSpeed * PlayingManager.Inst.Player.Gun.BulletVelocityMulti; //遅い速度
                pb.transform.localScale = Vector3.one * minScale;
                pb.effectSet.normalEffect.audio = weakHitClip;

                SoundManager.Inst.PlaySE(weakShotClip, 1f);
            }

            pb.Shot(RayOffset);
        }

        public static bool IsPinchHp() {
            return PlayerStatus.Current.Hp == 1;
        }
    }
}
