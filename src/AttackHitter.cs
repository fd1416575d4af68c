/*
 * Routes an incoming hit to whatever the collider stands for: a TargetBase takes it first, a
 * BrakableObject takes it only when the hit carries the BrakeObject flag, and otherwise the hit
 * source's impact effect is played at the contact point.
 */
using UnityEngine;

namespace Alvimex
{
    public class AttackHitter : MonoBehaviour
    {
        public TargetBase targetBase;
        public BrakableObject brakableObject;
        public Collider col;
        public bool ignoreRayProjectile;

        /// <summary>
        /// A target always wins over a breakable object, even when both are set.
        /// </summary>
        public void ProcessHit(HitInfo hitInfo)
        {
            if (targetBase != null)
            {
                targetBase.ProcessHit(hitInfo);
            }
            else if (brakableObject != null && hitInfo.HasDamageFlag(DamageSourceFlags.BrakeObject))
            {
                brakableObject.ProcessHit(hitInfo);
            }
            else
            {
                // Neither receiver took the hit, so it is shown on the surface itself; the
                // platform effect takes priority over the normal one.
                var effectSet = hitInfo.source.effectSet;
                if (effectSet.platformEffect.effect != null)
                {
                    // The third argument is 1 when the source's NeedPlatformSound() is true,
                    // otherwise 0.
                    effectSet.platformEffect.Play(hitInfo.pos, hitInfo.normal,
                        hitInfo.source.NeedPlatformSound() ? 1 : 0, 1f);
                }
                else if (effectSet.normalEffect.effect != null)
                {
                    effectSet.normalEffect.Play(hitInfo.pos, hitInfo.normal, hitInfo.source.NeedPlatformSound() ? 1 : 0, 1f);
                }
            }
        }

        public bool HasTargetOrBrakable()
        {
            return targetBase != null || brakableObject != null;
        }

        public GameObject GetTargetOrBrakable()
        {
            // When targetBase is null this reads brakableObject, so call HasTargetOrBrakable()
            // first.
            return targetBase != null ? targetBase.gameObject : brakableObject.gameObject;
        }
    }
}
