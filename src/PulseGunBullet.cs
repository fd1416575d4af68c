/*
 * A gun bullet whose hits on shield-guarded targets and on ReflectSpear return Can directly,
 * bypassing the base hit handling and its reflection; all other hits go through
 * PlayerGunBullet.HitHook.
 */
using UnityEngine;

namespace Alvimex
{
    public class PulseGunBullet : PlayerGunBullet
    {
        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            if (hitInfo != null && hitInfo.hitter != null && hitInfo.hitter.targetBase != null)
            {
                // 盾は貫通不可
                if (hitInfo.hitter.targetBase.guardLevel == GuardLevels.Shield)
                {
                    return HitPenetrateType.Can;
                }
                // 反射槍は貫通不可
                else if (hitInfo.hitter.targetBase is ReflectSpear)
                {
                    return HitPenetrateType.Can;
                }
            }

            return base.HitHook(hit, type);
        }
    }
}
