/*
 * A drill bullet that the GunPenetrate skill can enlarge and strengthen, and that stops briefly on
 * contact while still passing through. HitHook saves the current velocity and zeroes it, and
 * Update counts the brake timer down and restores the saved velocity when the timer runs out.
 */
using UnityEngine;

namespace Alvimex
{
    public class DrillGunBullet : PlayerGunBullet
    {
        [SerializeField] private float brakeStopDuration = default;
        [SerializeField] private float gunPenetrateSkillRate = default;

        private float tmpBrakeTime = default;
        private Vector3 tmpVelocity = default;

        public override void Shot(Vector3 rayOffset)
        {
            base.Shot(rayOffset);

            if (PlayerStatus.Current.HasSkill(SkillIds.GunPenetrate))
            {
                transform.localScale = Vector3.one * gunPenetrateSkillRate;
                // Size and damage share one rate; for example, 1.5 gives 1.5 times the scale and
                // multiplies DamageMulti by 1.5.
                DamageMulti *= gunPenetrateSkillRate;
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }

        protected override void Update()
        {
            base.Update();

            // 停止中
            if (tmpBrakeTime > 0)
            {
                tmpBrakeTime -= Time.deltaTime;

                // 停止解除
                if (tmpBrakeTime <= 0)
                {
                    Velocity = tmpVelocity;
                }
            }
        }

        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            // && binds tighter than ||, so the base handling is used when hitInfo is null, or when
            // the hit cannot be penetrated and there is nothing brakable.
            if (hitInfo == null || type == HitPenetrateType.Cannot && hitInfo.hitter.brakableObject == null)
            {
                return base.HitHook(hit, type); ;
            }

            // ブレーキかかるのは、地上にいる敵のみ
            if (hitInfo.hitter.targetBase != null && hitInfo.hitter.targetBase.guardLevel >= GuardLevels.HyperDeft)
            {
                return base.HitHook(hit, type);
            }

            // ブレーキかけられること
            if (Velocity != Vector3.zero)
            {
                tmpBrakeTime = brakeStopDuration;
                tmpVelocity = Velocity;
                Velocity = Vector3.zero;
            }

            return HitPenetrateType.Can;
        }
    }
}
