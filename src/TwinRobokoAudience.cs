/*
 * A crowd member. At Start it picks a skin, a playback speed and a looping animation, and while
 * enabled it listens for TargetEventData through KdSubject. On the second Dead event it switches
 * to a final animation: Dance with a face change for the special one, Sad for the others.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    /// <summary>
    /// ロボケの観客
    /// </summary>
    public class TwinRobokoAudience : MonoBehaviour, IObserver<TargetEventData>
    {
        /// <summary>
        /// 双子ロボケボス。基準は2-1の方
        /// </summary>
        [SerializeField] private bool isSpecial;
        private SkeletonAnimation skAnim;
        private RobokoSkin robokoSkin;

        /// <summary>
        /// 2体死んだら悲しむ
        /// </summary>
        private int deadCount;

        private void Awake()
        {
            skAnim = GetComponent<SkeletonAnimation>();
            robokoSkin = GetComponent<RobokoSkin>();
        }

        private void Start()
        {
            // isSpecial always gets FormerWhite; the others get FormerWhite or FormerPink from
            // Utils.Lottery01.
            skAnim.SetSkinAndApply(robokoSkin.GetSkin(isSpecial || Utils.Lottery01() ? RobokoSkinIds.FormerWhite : RobokoSkinIds.FormerPink));
            // A random timeScale between 0.8 and 1.2 keeps crowd members out of step with each
            // other.
            skAnim.timeScale = Random.Range(0.8f, 1.2f);
            // r is 0 to 99: below 55 gives Jump (55%), 55 to 84 Fight (30%), 85 to 89 Idle2 (5%),
            // and 90 to 99 ArmRotate (10%). It is drawn for the special one too, which ignores it.
            var r = Random.Range(0, 100);
            if (isSpecial)
            {
                skAnim.AnimationState.SetAnimation(0, "Arena/Sit", true);
                return;
            }
            if (r < 55)
            {
                skAnim.AnimationState.SetAnimation(0, "Event/Jump", true);
            }
            else if (r < 85)
            {
                skAnim.AnimationState.SetAnimation(0, "Event/Fight", true);
            }
            else if (r < 90)
            {
                skAnim.AnimationState.SetAnimation(0, "Home/Idle2", true);
            }
            else
            {
                skAnim.AnimationState.SetAnimation(0, "Arena/ArmRotate", true);
            }
            return;
        }

        public void OnTrigger(TargetEventData eventData)
        {
            if (eventData.eventType == TargetEventTypes.Dead)
            {
                deadCount++;
                // Only the second Dead event reacts, and later ones are ignored. Dead events from
                // any source are counted.
                if(deadCount != 2) return;
                if (isSpecial)
                {
                    skAnim.AnimationState.SetAnimation(0, "Event/Dance", true);
                    // Track 1 plays ChangeFace once on top of the looping dance on track 0.
                    skAnim.AnimationState.SetAnimation(1, "Arena/ChangeFace", false);
                }
                else
                {
                    skAnim.AnimationState.SetAnimation(0, "Event/Sad", true);
                }

            }
        }

        protected virtual void OnEnable()
        {
            KdSubject.AddListener<TargetEventData>(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener<TargetEventData>(this);
        }
    }
}
