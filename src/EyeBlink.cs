/*
 * Plays a blink animation for the current facing on Spine track 1, above the lower tracks. Init
 * must run before Set, because Set reads the clip table Init fills. Set loads the clip and freezes
 * it at time zero. Update then restarts that frozen entry at random intervals. Clear empties the
 * track, so blinks stop until Set is called again.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
namespace Alvimex
{
    public class EyeBlink : MonoBehaviour
    {
        [SerializeField]
        private float intervalMin;
        [SerializeField]
        private float intervalMax;
        [SerializeField]
        private SkeletonAnimation skAnim;
        private readonly int trackNo = 1;

        float tmpTime;

        Dictionary<int, Spine.Animation> anims = new Dictionary<int, Spine.Animation>(5);
        TrackEntry track;
        Spine.AnimationState aState => skAnim.AnimationState;
        public void Init()
        {
            // Mirrored facings share one clip, so E and W play the same animation.
            anims[(int)Dir8.E]
                = anims[(int)Dir8.W] 
                = skAnim.skeleton.Data.FindAnimation("E/EyeBlink");

            anims[(int)Dir8.S] = skAnim.skeleton.Data.FindAnimation("S/EyeBlink");

            anims[(int)Dir8.SE] 
                = anims[(int)Dir8.SW]
                = skAnim.skeleton.Data.FindAnimation("SE/EyeBlink");

            anims[(int)Dir8.NE]
                = anims[(int)Dir8.NW]
                = skAnim.skeleton.Data.FindAnimation("NE/EyeBlink");

            anims[(int)Dir8.N] = skAnim.skeleton.Data.FindAnimation("NE/EyeBlink");

        }

        void Update()
        {
            // 一定時間ごとに瞬き
            if (tmpTime <= Time.time)
            {
                Blink();
            }
        }

        public void Set(Dir8 dir)
        {
            // SetAnimation replaces whatever is on track 1; a TimeScale of 0 holds the entry still
            // until Blink runs.
            track = aState.SetAnimation(trackNo, anims[(int)dir], false);
            track.TimeScale = 0f;
        }

        public void Clear()
        {
            track = null;
            aState.SetEmptyAnimation(trackNo, 0f);
        }

        private void Blink()
        {
            // The next blink is scheduled even while no track is set; at time 10 with a range of 2
            // to 5 it falls between 12 and 15.
            tmpTime = Time.time + Random.Range(intervalMin, intervalMax);
            if (track == null) return;
            track.TimeScale = 1f;
            track.TrackTime = 0f;
        }
    }
}
