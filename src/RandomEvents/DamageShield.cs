/*
 * Damages the player on every physics step it overlaps them while they are not invincible, and
 * plays a hit sound for each hit it applies.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class DamageShield : DamageSource
    {
        [SerializeField]
        AudioClip damageClip;

        private void OnTriggerStay(Collider other)
        {
            if (other.TryGetComponent<Player>(out var p))
            {
                if (!p.IsInvincible())
                {
                    p.ProcessHit(new HitInfo(transform.position, Vector3.forward, p.mainAttackHitter, this));
                    SoundManager.Inst.PlaySEForce(damageClip);
                }
            }
        }
    }
}
