/*
 * A spectator in the arena reacts to battle-room system events by changing its skin, position and
 * Spine animation. While enabled it is registered with KdSubject, and Awake caches the
 * SkeletonAnimation and RobokoSkin components that OnTrigger uses. On BattleRoomStart it takes a
 * random skin, playback speed and position from points, then loops a body animation on track 0
 * chosen by a weighted roll. On BattleRoomEnd it switches to a reaction loop and plays ChangeFace
 * once on track 1.
 */
using Alvimex;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;

namespace Alvimex {

    public class ArenaAudience : MonoBehaviour, IObserver<SystemEventData> {

        /// <summary>
        /// When true, the start event always picks Arena/Jump and the end event is ignored, so the
        /// member keeps jumping.
        /// </summary>
        [SerializeField]
        private bool isNE;

        private SkeletonAnimation skAnim;
        private RobokoSkin robokoSkin;

        /// <summary>
        /// Candidate positions; one is taken on every BattleRoomStart.
        /// </summary>
        public Vector3[] points;

        void Awake() {
            skAnim = GetComponent<SkeletonAnimation>();
            robokoSkin = GetComponent<RobokoSkin>();
        }

        private void SetSkin() {
            skAnim.SetSkinAndApply(robokoSkin.GetSkin(Utils.Lottery01() ? RobokoSkinIds.ペプシ : RobokoSkinIds.スプライト));
            // A speed between 0.8 and 1.2 keeps members that share an animation from moving in
            // step.
            skAnim.timeScale = Random.Range(0.8f, 1.2f);
        }

        public void OnTrigger(SystemEventData eventData) {
            if (eventData.eventType == SystemEventTypes.BattleRoomStart) {
                SetSkin();
                transform.position = points.PickRandom();
                // The integer overload excludes 100, so i is 0..99 and the bands below give
                // Event/Jump 55%, Event/Fight 30%, and 5% each to Home/Idle2, Arena/ArmRotate and
                // Arena/Sit; for example, i = 87 selects Home/Idle2.
                int i = Random.Range(0, 100);
                if (isNE) {
                    skAnim.AnimationState.SetAnimation(0, "Arena/Jump", true);
                } else if (i < 55) {
                    skAnim.AnimationState.SetAnimation(0, "Event/Jump", true);
                } else if (i < 85) {
                    skAnim.AnimationState.SetAnimation(0, "Event/Fight", true);
                } else if (i < 90) {
                    skAnim.AnimationState.SetAnimation(0, "Home/Idle2", true);
                } else if (i < 95) {
                    skAnim.AnimationState.SetAnimation(0, "Arena/ArmRotate", true);
                } else {
                    skAnim.AnimationState.SetAnimation(0, "Arena/Sit", true);
                }
                // Clears track 1 at once, removing any ChangeFace overlay left from the previous
                // end event.
                skAnim.AnimationState.SetEmptyAnimation(1, 0f);
            }

            if (eventData.eventType == SystemEventTypes.BattleRoomEnd) {
                if (isNE) {
                    return;
                }
                // The bands are 17 wide (0-16 Jump, 17-33 Dance, 34-50 Sad, 51-67 ArmShake, 68-84
                // ArmRotate), and SE/Windmill takes the remaining 85-99, which is 15%.
                int i = Random.Range(0, 100);
                if (i < 17) {
                    skAnim.AnimationState.SetAnimation(0, "Event/Jump", true);
                } else if (i < 34) {
                    skAnim.AnimationState.SetAnimation(0, "Event/Dance", true);
                } else if (i < 51) {
                    skAnim.AnimationState.SetAnimation(0, "Arena/Sad", true);
                } else if (i < 68) {
                    skAnim.AnimationState.SetAnimation(0, "Arena/ArmShake", true);
                } else if (i < 85) {
                    skAnim.AnimationState.SetAnimation(0, "Arena/ArmRotate", true);
                } else {
                    skAnim.AnimationState.SetAnimation(0, "SE/Windmill", true);
                }
                // Non-looping and on its own track, so the face change plays over whichever body
                // loop track 0 is running.
                skAnim.AnimationState.SetAnimation(1, "Arena/ChangeFace", false);
            }
        }

        protected virtual void OnEnable() {
            Alvimex.KdSubject.AddListener<Alvimex.SystemEventData>(this);
        }

        protected virtual void OnDisable() {
            Alvimex.KdSubject.RemoveListener<Alvimex.SystemEventData>(this);
        }

    }

}
