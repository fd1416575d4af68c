/*
 * Handles hits that do no damage on an enemy shield. Shield-cancel sources invoke OnStrongHit with
 * the reversed hit normal, and ray projectiles also play the strong-hit sound. Penetrating and
 * melee sources do nothing beyond the base handling, and any other source plays the no-damage
 * sound.
 */
using PathologicalGames;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Alvimex
{
    public class EnemyShield : TargetObject
    {
        public Transform rotator;
        [SerializeField]
        private AudioClip noDamageClip;
        [SerializeField]
        private AudioClip strongHitClip;

        public UnityAction<Vector3> OnStrongHit { get; set; }

        protected override void OnNoDamage(HitInfo hitInfo)
        {
            base.OnNoDamage(hitInfo);
            // The flags are tested in this order and the first match wins, so a source carrying
            // several flags takes the earliest branch.
            if (HasDamageSourceFlag(DamageSourceFlags.ShieldAndReflectCancel))
            {
                if (hitInfo.source.TryGetComponent<RayProjectile>(out var rayProjectile))
                {
                    base.OnNoDamage(hitInfo);
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(strongHitClip, 1f, 1f);
                }
                OnStrongHit?.Invoke(-hitInfo.normal);
            }
            else
            if (HasDamageSourceFlag(DamageSourceFlags.ShieldAndReflectPenetrate))
            {
                return;
            }
            else
            if (HasDamageSourceFlag(DamageSourceFlags.Melee))
            {
                return;
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(noDamageClip, 1f, 1f);
            }
        }
        /// <summary>
        /// Always true, so no-damage handling is enabled for this target.
        /// </summary>
        protected override bool IsEnableNoDamage()
        {
            return true;
        }
    }
}
