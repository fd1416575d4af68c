/*
 * Arena start room. It shows the event character only if the save says it was talked to and the
 * current stage says it is alive, then starts its eye animation. Once the player finishes moving
 * in, it closes the south entrance with a sound. Attacks are off while inside and turned back on
 * in Exit.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;

namespace Alvimex {
	public class ArenaStartRoom : StageRoom{
        [SerializeField] private GameObject eventRoboko;
        [SerializeField] private SkeletonAnimation eventRobokoSkAnim;
        [SerializeField] private RobokoHeadAndEye eventRobokoHeadAndEye;

        protected override void Awake() {
            base.Awake();
            eventRoboko.SetActive(SaveManager.Inst.Game.hasTalkedEventRoboko && !StageStatus.Current.isEventRobokoDead);
        }

        void Start() {
            if(eventRoboko.activeSelf) {
                // Runs after Awake has set visibility, so the animation starts only for a shown
                // character; it plays on track 1 without looping.
                eventRobokoSkAnim.AnimationState.SetAnimation(1, "Gun/EyeDir", false);
                eventRobokoHeadAndEye.Enable();
            }
        }
        protected override void SetMinMaxCorner()  {}

		public override bool IsHideMinMaxCorner() => false;
		protected override void OnEndPlayerMove() {
			base.OnEndPlayerMove();
			SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(entranceAsset.closeClip);
			entranceAsset.entrances[(int)DirCross.S].Close();
		}
		protected override void Enter() {
			SingletonMonoBehaviour<VolumeManager>.Inst.SetProfile(volumeProfile);
			SingletonMonoBehaviour<InputManager>.Inst.ToggleAttack(false);
		}
		public override void Exit(RoomData nextRoom) {
			base.Exit(nextRoom);
			SingletonMonoBehaviour<InputManager>.Inst.ToggleAttack(true);
		}
	}
}
