/*
 * When a timeline clip starts in play mode, fades out the BGM over the clip's full duration in
 * seconds.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class BGMFadeOutPlay : PlayableBehaviour
    {
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (!Application.isPlaying) return;
            SingletonMonoBehaviour<SoundManager>.Inst.FadeOutBGM((float)playable.GetDuration());
        }
    }
}
