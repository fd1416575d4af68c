/*
 * Timeline track and clip for screen colour. Each clip creates a ScreenColorPlay that holds the
 * clip's colour. The track creates a ScreenColorMixer with one input per clip, so the colours are
 * applied in that mixer, not in the clips.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(ScreenColorPlayableAsset))]
    [TrackColor(0.8f, 0f, 0.4f)]
    public class ScreenColorTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<ScreenColorMixer>.Create(graph, inputCount);
        }
    }
    
    [System.Serializable]
    public class ScreenColorPlayableAsset : PlayableAsset
    {
        public Color color;
        
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<ScreenColorPlay>.Create(graph);
            p.GetBehaviour().color = color;
            return p;
        }
    }
}
