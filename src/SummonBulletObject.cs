/*
 * A summoned target that is immune to player auto bullets, plays a hit effect on damage while it
 * survives, and stops that effect when it dies.
 */
using UnityEngine;

namespace Alvimex
{
    public class SummonBulletObject : TargetObject
    {
        [SerializeField]
        private ParticleSystem hitEffect;

        protected override int CalcDamage(HitInfo hitInfo)
        {
            if (hitInfo.HasDamageFlag(DamageSourceFlags.PlayerAutoBullet))
            {
                return 0;
            }

            return base.CalcDamage(hitInfo);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);

            // Checked after base handling so the killing hit doesn't restart the effect.
            if (!IsDead())
            {
                hitEffect.Play();
            }
        }

        protected override void OnDead()
        {
            base.OnDead();

            hitEffect.Stop();
        }
    }
}
