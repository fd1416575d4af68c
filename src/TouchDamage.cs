/*
 * Damages any AttackHitter's target on trigger entry and on every frame it stays inside, with the
 * hit direction pointing from the victim toward this source on the XZ plane.
 */
using UnityEngine;

namespace Alvimex
{
    public class TouchDamage : DamageSource
    {
        private void OnTriggerEnter(Collider other)
        {
            Damage(other);
        }

        private void OnTriggerStay(Collider other)
        {
            Damage(other);
        }

        private void Damage(Collider other)
        {
            // Unity sends trigger messages to disabled components too, so this check is what turns
            // the damage off.
            if (!enabled)
            {
                return;
            }

            if (!other.TryGetComponent(out AttackHitter ah))
            {
                return;
            }

            Vector3 dir = (MyExtensions.GetXZPosition(transform) - MyExtensions.GetXZPosition(other.transform)).normalized;
            ah.targetBase.ProcessHit(new HitInfo(transform.position, dir, ah, this));
        }
    }
}
