/*
 * An enemy bullet that chooses its impact effect per hit: hits against the ground layer use the
 * normal effect, and other hits use the original platform effect.
 */
using UnityEngine;

namespace Alvimex
{
    public class UpperShooterBullet : EnemyProjectile
    {
        private EffectDefine normalEffect;
        private EffectDefine obstacleEffect;

        protected override void Awake()
        {
            base.Awake();

            // Both effects are cached because the platformEffect slot is overwritten on each hit.
            normalEffect = effectSet.normalEffect;
            obstacleEffect = effectSet.platformEffect;
        }

        protected override void BeforeHitProcess()
        {
            if (hitInfo.hitter.gameObject.layer == LayerMasks.groundLayer)
            {
                effectSet.platformEffect = normalEffect;
            }
            else
            {
                // Restoring the cached effect undoes a previous ground hit's swap.
                effectSet.platformEffect = obstacleEffect;
            }
        }
    }
}
