/*
 * Timeline mixer that drives the sub-camera distance from ZoomPlay clips in a boss room, scaling
 * each clip's from and to values by the room's zoom multiplier unless they equal the default
 * distance.
 */
using Alvimex.Timeline;
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex
{
    public class ZoomMixer : PlayableBehaviour
    {
        private const float defaultDistance = 24f;
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying)
            {
                return;
            }
            // This assumes the current room is a BossRoom. The cast throws otherwise.
            var room = (BossRoom)PlayingManager.Inst.Room;
            var sumZoom = 0f;

            for (var i = 0; i < playable.GetInputCount(); i++)
            {
                var p = (ScriptPlayable<ZoomPlay>)playable.GetInput(i);
                ZoomPlay b = p.GetBehaviour();
                float weight = playable.GetInputWeight(i);
                if (weight != 0f)
                {
                    var from = b.from;
                    var to = b.to;
                    // The default distance of 24 is left unscaled so the camera returns to the
                    // standard view. With zoomMulti 1.5, from 24 and to 12 become 24 and 18, and
                    // weight 0.5 gives 21.
                    if (from != defaultDistance)
                    {
                        from *= room.zoomMulti;
                    }

                    if (to != defaultDistance)
                    {
                        to *= room.zoomMulti;
                    }

                    // Each weighted input replaces sumZoom, so the last one with a nonzero weight
                    // sets the distance.
                    sumZoom = Mathf.Lerp(from, to, weight);
                }
            }
            // When no input carries weight, the camera distance is left as it is.
            if (sumZoom != 0f)
            {
                CameraManager.Inst.SetSubCameraDistance(sumZoom);
            }
        }
    }
}
