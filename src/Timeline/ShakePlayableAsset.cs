/*
 * Timeline track and clip for camera shakes. Each clip creates a ShakePlay and copies its power
 * and frequency into it. How long the shake lasts comes from the clip's duration at play time.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackClipType(typeof(ShakePlayableAsset))]
    [TrackColor(0.2f, 0.6f, 1f)]
    public class ShakeTrack : TrackAsset
    {
    }

    [Serializable]
    public class ShakePlayableAsset : PlayableAsset
    {
        public float shakePower;
        public float shakeFrequency;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<ShakePlay>.Create(graph);
            var screenShake = p.GetBehaviour();
            screenShake.shakePower = shakePower;
            screenShake.shakeFrequency = shakeFrequency;
            return p;
        }
    }
}
