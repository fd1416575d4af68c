/*
 * Timeline track and clip for slow motion. Each clip creates a SlowMotionPlay and copies the speed
 * scale set in the inspector into it. The clip's length decides how long the slow motion lasts.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(SlowMotionPlayableAsset))]
    [TrackColor(0f, 0.8f, 0f)]
    public class SlowMotionTrack : TrackAsset
    {
    }

    [System.Serializable]
    public class SlowMotionPlayableAsset : PlayableAsset
    {
        [Header("スローモーション時の速度")]
        public float slowMotionScale;
        
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<SlowMotionPlay>.Create(graph);
            p.GetBehaviour().slowMotionScale = slowMotionScale;
            return p;
        }
    }
}
