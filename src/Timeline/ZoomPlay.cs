/*
 * Behaviour holding the from and to values copied in from a ZoomPlayableAsset clip.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Alvimex.Timeline
{
    public class ZoomPlay : PlayableBehaviour
    {
        public float from;
        public float to;
    }
}
