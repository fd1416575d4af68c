/*
 * When its clip starts in play mode, forces a camera shake with the stored power and frequency,
 * lasting the clip's duration in seconds.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class ShakePlay : PlayableBehaviour
    {
        public float shakePower;
        public float shakeFrequency;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying) return;
            
            CameraManager.Inst.ForceShake(shakePower, (float)playable.GetDuration(), shakeFrequency);
        }
    }
}
