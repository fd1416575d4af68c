/*
 * Clip asset that creates a BGMFadeOutPlay behaviour in the timeline graph for each clip instance.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    [System.Serializable]
    public class BGMFadeOutPlayableAsset : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return ScriptPlayable<BGMFadeOutPlay>.Create(graph);
        }
    }
}
