/*
 * Holds a Spine SkeletonAnimation and a FukidashiPoint for other code to use.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    public class SkAnimChara : MonoBehaviour
    {
        public SkeletonAnimation skAnim;
        public FukidashiPoint fukidashi;

    }
}
