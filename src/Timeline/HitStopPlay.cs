/*
 * When its clip starts in play mode, triggers a hit stop lasting the clip's duration in seconds.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class HitStopPlay : PlayableBehaviour
    {
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying) return;
            
            TimeManager.Inst.HitStop((float)playable.GetDuration());
        }
    }
}
