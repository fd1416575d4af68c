/*
 * When its clip starts in play mode, turns on the boss-destroy slow motion at slowMotionScale for
 * the clip's duration.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class SlowMotionPlay : PlayableBehaviour
    {
        public float slowMotionScale;
        
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying) return;
            
            TimeManager.Inst.ToggleBossDestorySlowMotion((float)playable.GetDuration(), slowMotionScale);
        }
    }
}
