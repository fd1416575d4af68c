/*
 * Drives a Spine character shown through a camera that renders into a render texture only while
 * the component is enabled. Track 0 holds the body animation and track 1 a one-shot eye blink,
 * which Update replays by rewinding it at random 2 to 4.5 second intervals on unscaled time. The
 * dead state freezes the Revive animation on its first frame, and Revive plays it at half speed
 * before returning to idle.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
    public class UIHeroine : MonoBehaviour
    {
        [SerializeField] SkeletonAnimation skAnimation; 
        [SerializeField] RenderTexture renderTexture;

        Spine.AnimationState aState { get { return skAnimation.AnimationState; } }
        bool isDead;
        bool isWalk;
        Spine.TrackEntry eyeTrack;
        Spine.TrackEntry reviveTrack;
        float tmpTime;

        void Update()
        {
            if (eyeTrack != null && tmpTime <= Time.unscaledTime)
            {
                Blink();
            }
        }

        public void SetDead()
        {
            isDead = true;
            reviveTrack = aState.SetAnimation(0, "Revive", false);
            aState.ClearTrack(1);
            // A time scale of 0 holds the Revive animation at its start as the dead pose.
            reviveTrack.TimeScale = 0f;
        }

        public void Revive()
        {
            StartCoroutine(ReviveCoroutine());
        }

        IEnumerator ReviveCoroutine()
        {
            reviveTrack = aState.SetAnimation(0, "Revive", false);
            aState.ClearTrack(1);
            eyeTrack = null;
            if (!isDead)
            {
                // When the character is not dead, the animation starts 0.15 s in.
                reviveTrack.TrackTime = 0.15f;
            }
            reviveTrack.TimeScale = 0.5f;
            yield return new WaitUntil(() => { return reviveTrack.IsComplete; });
            isDead = false;
            SetIdle();
        }

        public void SetIdle()
        {
            if (isDead) { return; }
            aState.SetAnimation(0, "SE/Idle", true);
            // Track 1 doesn't loop; Blink rewinds it instead.
            eyeTrack = aState.SetAnimation(1, "SE/EyeBlink", false);
        }

        public void SetRun()
        {
            if (isDead) { return; }
            if (isWalk)
            {
                SetIdle();
            }
            else
            {
                aState.SetAnimation(0, "SE/Walk", true);
            }
            // Successive calls alternate between walk and idle.
            isWalk = !isWalk;
        }

        public void Win()
        {
            // Unlike SetIdle, this ignores isDead and doesn't start the blink track.
            aState.SetAnimation(0, "SE/Idle", true);
        }

        void Blink()
        {
            tmpTime = Time.unscaledTime + Random.Range(2f, 4.5f);
            eyeTrack.TrackTime = 0f;
        }

        void OnEnable()
        {
            GetComponent<Camera>().targetTexture = renderTexture;
        }

        void OnDisable()
        {
            GetComponent<Camera>().targetTexture = null;
        }
    }
}
