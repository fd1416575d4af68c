/*
 * Timeline track and clip for small boss explosions. The clip has no settings and only creates a
 * SmallExplosionsPlay, which takes its length from the clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(SmallExplosionsPlayableAsset))]
    [TrackColor(0.4f, 0f, 0.40784314f)]
    public class SmallExplosionsTrack : TrackAsset
    {
    }
    
    [System.Serializable]
    public class SmallExplosionsPlayableAsset : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<SmallExplosionsPlay>.Create(graph);
            return p;
        }
    }
}
