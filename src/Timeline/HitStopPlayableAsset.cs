/*
 * Timeline track and clip for hit stops. The clip has no settings and only creates a HitStopPlay,
 * which takes its length from the clip's duration.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(HitStopPlayableAsset))]
    [TrackColor(0f, 0.8f, 0f)]
    public class HitStopTrack : TrackAsset
    {
    }
    
    [System.Serializable]
    public class HitStopPlayableAsset : PlayableAsset
    {
        
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<HitStopPlay>.Create(graph);
            return p;
        }
    }
}
