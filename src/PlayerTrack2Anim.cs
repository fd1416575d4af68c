/*
 * Plays the Fire animation once on Spine track 2 whenever AnimParam.fire is raised, then clears
 * the track when the clip ends. A request made while a shot is still playing keeps fire set and
 * starts once the track is free.
 */
using Spine;
using UnityEngine;

namespace Alvimex
{
    public class PlayerTrack2Anim : MonoBehaviour
    {
        AnimParam param;
        TrackEntry track;

        readonly int trackNo = 2;
        Spine.Animation fireAnim;

        Spine.AnimationState aState
        {
            get => param.skAnim.AnimationState;
        }

        void Awake()
        {
            param = GetComponent<AnimParam>();
        }

        void Start()
        {
            fireAnim = param.skAnim.skeleton.Data.FindAnimation("Fire");
        }

        void Update()
        {
            // The flag is consumed only when the track is free.
            if (param.fire && track == null)
            {
                param.fire = false;
                track = aState.SetAnimation(trackNo, fireAnim, false);
            }

            if(track != null && track.IsComplete)
            {
                track = null;
                // Emptying track 2 stops the last Fire pose from overriding the tracks below it.
                aState.SetEmptyAnimation(trackNo, 0);
            }
        }
    }
}
