/*
 * Base for weapon firing behaviours: a caller fills the stat properties and calls Shot, and
 * subclasses use SetPlayerBullet or SetDamageSource to copy those stats onto each spawned
 * projectile or damage object. OnButtonPressing, OnShotExit, IsShotEnd and CooldownMulti are hooks
 * whose defaults do nothing, report the shot as finished at once, and leave the cooldown unscaled.
 */
using UnityEngine;

namespace Alvimex {
    public abstract class GunTrigger : MonoBehaviour {
        public bool isButtonReleasedShot;

        public int BaseDamage { get; set; }
        public float Velocity { get; set; }
        public int HitForce { get; set; }
        public bool ReflectEnabled { get; set; }
        public float DamageMulti { get; set; }
        public bool IsCritical { get; set; }
        public bool PenetrateEnabled { get; set; }
        public Vector3 RayOffset { get; set; }

        public virtual void Shot() {
        }

        /// <summary>
        /// Copies damage stats first, then speed and reflect settings; when PenetrateEnabled is
        /// false, penetratedLevel and the cancel flag are left as the bullet already had them.
        /// </summary>
        public void SetPlayerBullet(PlayerGunBullet pb) {
            SetDamageSource(pb);

            pb.bulletSpeed = Velocity;
            // Reflection is all or nothing here: enabled gives one reflect, otherwise zero.
            pb.ReflectableCount = ReflectEnabled ? 1 : 0;

            if(PenetrateEnabled) {
                pb.penetratedLevel = PenetrateLevels.EnemyPenetrate;
                pb.damageSourceFlag |= DamageSourceFlags.ShieldAndReflectCancel;
            }

            pb.ReflectDivider = 2;
        }

        public void SetDamageSource(DamageSource ds) {
            ds.baseDamage = BaseDamage;
            ds.DamageMulti = DamageMulti;
            ds.IsCritical = IsCritical;
            ds.hitForce = HitForce;
        }

        public virtual void OnShotExit() {
        }

        public virtual void OnButtonPressing() {
        }

        public virtual bool IsShotEnd() {
            return true;
        }

        public virtual float CooldownMulti() {
            return 1f;
        }
    }
}
