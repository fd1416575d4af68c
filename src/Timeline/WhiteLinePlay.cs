/*
 * When its clip starts in play mode, makes the BossRoom's timeline target boss play white lines
 * for the clip's duration.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class WhiteLinePlay : PlayableBehaviour
    {
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying) return;
            ((BossRoom)PlayingManager.Inst.Room).TimelineTargetBoss
                .PlayWhiteLines((float)playable.GetDuration());
        }
    }
}
