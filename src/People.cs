using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Townsfolk who talk with the player
    /// </summary>
    public class People : Talker
    {
        // standing motion
        [SerializeField] private string idle;
        // the animation for talking
        [SerializeField] private string talk;
        /// <summary>
        /// Turns on track 1 Talk overlay; track 2 holds the body motion.
        /// </summary>
        [SerializeField] private bool useTalkAnim = true;
        // Gaze player during conversation?
        [SerializeField] private bool needLook;

        private bool isTalking;

        void Start()
        {
            SetDefaultAnimation();
        }

        void Update()
        {
            // to look player towards while talking
            if (needLook && isTalking)
            {
                Look();
            }
        }

        protected override void OnTalk()
        {
            isTalking = true;

            // talking animation of robokos
            if (useTalkAnim)
            {
                skAnimation.AnimationState.SetAnimation(1, "Talk", true);
                // Fades track 1 out over 0.2 s, starting after 2 s.
                skAnimation.AnimationState.AddEmptyAnimation(1, 0, 2);
            }

            if (!string.IsNullOrEmpty(talk))
            {
                // target motion 
                skAnimation.AnimationState.SetAnimation(2, talk, false);
                // The idle loop is queued after the one-shot talk motion, so the character goes
                // back to idle.
                skAnimation.AnimationState.AddAnimation(2, idle, true, 0);
            }
        }

        protected override void Finish()
        {
            base.Finish();

            isTalking = false;
            SetDefaultAnimation();
        }

        /// <summary>
        /// Set normal motion
        /// </summary>
        protected void SetDefaultAnimation()
        {
            // A disabled component keeps its current animation.
            if (!enabled) return;

            skAnimation.AnimationState.SetAnimation(2, idle, true);
        }


        /// <summary>
        /// Turn towards Player
        /// </summary>
        protected void Look()
        {
            if (skAnimation == null) return;

            // Flip character direction according to position relation with player
            if (PlayingManager.Inst.Player.transform.position.x > skAnimation.transform.position.x)
            {
                // Only the x sign flips; a player at the same x counts as on the left.
                skAnimation.skeleton.ScaleX = 1;
            }
            else
            {
                skAnimation.skeleton.ScaleX = -1;
            }
        }
    }
}
