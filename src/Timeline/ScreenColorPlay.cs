/*
 * Behaviour holding the colour copied in from a ScreenColorPlayableAsset clip.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class ScreenColorPlay : PlayableBehaviour
    {
        public Color color;
    }
}
