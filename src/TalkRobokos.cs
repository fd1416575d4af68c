/*
 * Plays a short staggered talk between three robokos when the event runs. All three are then set
 * to surprised, and finally back to their idle animations before the event finishes.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Alvimex
{
    public class TalkRobokos : PlayerEvent
    {
        [SerializeField] FukidashiPoint[] fukidashiPoints;
        [SerializeField] SkeletonAnimation[] skAnims;
        [SerializeField] float fukidashiInterval;
        [SerializeField] float fukidashiDuration;
        [SerializeField] float surpriseDuration;

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();

            StartCoroutine(Talk());
        }

        IEnumerator Talk()
        {
            // Starts three bubbles fukidashiInterval apart; with an interval of 0.5 and a duration
            // of 2, they start at 0, 0.5 and 1.0 s.
            for (int i = 0; i < 3; i++)
            {
                fukidashiPoints[i].ShowParallel("M_MeetingRoboko" + i, fukidashiDuration);
                yield return new WaitForSeconds(fukidashiInterval);
            }

            // The loop ends at 3 × interval, so this extra wait ends when the third bubble ends;
            // with the numbers above, 1.5 + 1.5 = 3.0 s.
            yield return new WaitForSeconds(fukidashiDuration - fukidashiInterval);

            foreach (var skAnim in skAnims)
            {
                skAnim.AnimationState.SetAnimation(0, "Home/Surprise", true);
            }

            yield return new WaitForSeconds(surpriseDuration);
            skAnims[0].AnimationState.SetAnimation(0, "SE/Idle", true);
            skAnims[1].AnimationState.SetAnimation(0, "Idle_Home", true);
            skAnims[2].AnimationState.SetAnimation(0, "Idle", true);

            Finish();
        }
    }
}
