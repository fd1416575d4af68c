/*
 * Timeline track and clip for white lines on the boss. The clip has no settings and only creates a
 * WhiteLinePlay, which takes its length from the clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(WhiteLinesPlayableAsset))]
    [TrackColor(0.4f, 0f, 0.40784314f)]
    public class WhiteLinesTrack : TrackAsset
    {
    }
    
    [System.Serializable]
    public class WhiteLinesPlayableAsset : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<WhiteLinePlay>.Create(graph);
            return playable;
        }
    }
}
