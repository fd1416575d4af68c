using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Control script for random blink
    /// When using SkeletonAnimation in Unity makes character look like blinking...
    /// </summary>
    public class PeopleEyeBlink : MonoBehaviour
    {
        SkeletonAnimation skAnim;

        // target track for blink
        Spine.TrackEntry eyeTrack;

        // next blink time
        private float nextBlinkTime;

        // blink Time range
        private static float blinkTime = 2f;

        void Start()
        {
            skAnim = GetComponent<SkeletonAnimation>();

            // stop blink at first
            eyeTrack = skAnim.AnimationState.SetAnimation(0, "EyeBlink", false);
            // Timescale 0 holds the blink at its first frame until EyeBlink restarts it.
            eyeTrack.TimeScale = 0;

            // Decide the next blink time
            SetNextBlinkTime();
        }

        void Update()
        {
            // to blink
            if (Time.time >= nextBlinkTime)
            {
                EyeBlink();
            }
        }

        /// <summary>
        /// Blink
        /// </summary>
        private void EyeBlink()
        {
            eyeTrack.TimeScale = 1;
            // Rewinding to 0 replays the single blink from the start.
            eyeTrack.TrackTime = 0;

            // decide next blink time
            SetNextBlinkTime();
        }

        /// <summary>
        /// next blink time
        /// </summary>
        private void SetNextBlinkTime()
        {
            // Random.Range(-1f, 1f) plus 2 gives the next blink 1 to 3 seconds away.
            nextBlinkTime = Time.time + (Random.Range(-1f, 1f) + blinkTime);
        }
    }
}
