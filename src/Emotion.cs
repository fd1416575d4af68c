/*
 * Shows an emote as a non-looping Spine animation named after the Emos value. Init activates the
 * object, and the Complete callback registered once in Awake hides it when the animation ends.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Alvimex
{
    public class Emotion : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnimation;

        private void Awake()
        {
            skAnimation.AnimationState.Complete += OnEndAnimation;
        }
        
        void OnEndAnimation(TrackEntry entry)
        {
            this.gameObject.SetActive(false);
        }

        public void Init(Emos emo)
        {
            this.gameObject.SetActive(true);
            skAnimation.AnimationState.SetAnimation(0, emo.ToString(), false);
        }
    }
}
