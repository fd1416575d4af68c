/*
 * Timeline behaviour with a public toggleSubVcam flag; when its clip starts in play mode it calls
 * the game manager's IsVirtualBossBattle.
 */
using UnityEngine;
using UnityEngine.Playables;
using Cinemachine;

namespace Alvimex.Timeline
{
    public class CameraMovePlay : PlayableBehaviour
    {
        public bool toggleSubVcam;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (Application.isPlaying)
            {
                SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle();
            }
        }
    }
}
