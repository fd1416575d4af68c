/*
 * Lets the SkeletonAnimation run for the first frame, then disables it so it stops updating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    public class SpineCable : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation anim = null;

        IEnumerator Start()
        {
            yield return null;
            anim.enabled = false;
        }
    }
}
