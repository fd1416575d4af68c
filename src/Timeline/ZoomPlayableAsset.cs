/*
 * Timeline track and clip for zooms. Each clip creates a ZoomPlay carrying its from and to values.
 * The track creates a ZoomMixer with one input per clip, so those values are applied in that
 * mixer.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(ZoomPlayableAsset))]
    [TrackColor(0.2f, 0.6f, 1f)]
    public class ZoomTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<ZoomMixer>.Create(graph, inputCount);
        }
    }

    [System.Serializable]
    public class ZoomPlayableAsset : PlayableAsset
    {
        public float from;
        public float to;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<ZoomPlay>.Create(graph);
            var zoom = p.GetBehaviour();
            zoom.from = from;
            zoom.to = to;
            return p;
        }
    }
}
