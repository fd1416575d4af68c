/*
 * Timeline track whose clip type is BGMFadeOutPlayableAsset.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [TrackColor(1f, 0.63529414f,0)]
    [TrackClipType(typeof(BGMFadeOutPlayableAsset))]
    public class BGMFadeOutTrack : TrackAsset
    {
    }
}
