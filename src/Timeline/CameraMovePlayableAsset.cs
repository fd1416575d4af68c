/*
 * Timeline clip for camera moves. Each clip creates a CameraMovePlay and copies its toggleSubVcam
 * flag into it, so the inspector setting reaches playback.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Alvimex.Timeline
{
    [Serializable]
    public class CameraMovePlayableAsset : PlayableAsset
    {
        [Header("敵にフォーカスする場合はチェック。プレイヤーに戻す場合はチェックしない")]
        public bool toggleSubVcam;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var p = ScriptPlayable<CameraMovePlay>.Create(graph);
            p.GetBehaviour().toggleSubVcam = toggleSubVcam;
            return p;
        }
    }

    /// <summary>
    /// Track type that accepts only CameraMovePlayableAsset clips.
    /// </summary>
    [TrackClipType(typeof(CameraMovePlayableAsset))]
    [TrackColor(0.2f, 0.6f, 1f)]
    public class CameraMoveTrack : TrackAsset
    {
    }
}
