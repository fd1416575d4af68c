/*
 * Plays the start animation when first activated and holds it for displayDuration seconds. It then
 * switches to the end animation and leaves the object active.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class HpRecoveryBeforeBossEffect : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnim;
        [SerializeField] private float displayDuration;

        private IEnumerator Start()
        {
            skAnim.AnimationState.SetAnimation(0, "HpRecoveryBeforeBossStart", false);
            yield return new WaitForSeconds(displayDuration);
            skAnim.AnimationState.SetAnimation(0, "HpRecoveryBeforeBossEnd", false);
        }
    }
}
