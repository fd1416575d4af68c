using Alvimex.Timeline;
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex
{
    /// <summary>
    /// Timeline mixer that blends the colors of all ScreenColorPlay clips by their weights and
    /// pushes the result to ScreenEffect each frame during play mode.
    /// </summary>
    public class ScreenColorMixer : PlayableBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying)
            {
                return;
            }
            // The sum starts transparent, so with no weighted clip the screen color is set to
            // clear. Two clips at weight 0.5 each give their average.
            Color sumColor = Color.clear;
            for (var i = 0; i < playable.GetInputCount(); i++)
            {
                var p = (ScriptPlayable<ScreenColorPlay>)playable.GetInput(i);
                ScreenColorPlay b = p.GetBehaviour();
                float weight = playable.GetInputWeight(i);
                sumColor += b.color * weight;
            }

            ScreenEffect.Inst.SetColor(sumColor);
        }
    }
}
