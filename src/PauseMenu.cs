using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Pause menu opened by GUIManager on PauseStart. Options and own skills open on top of it
	/// through their start events; closing it fires PauseEnd.
	/// </summary>
	public class PauseMenu : SelectableMenu {
		[SerializeField]
		private KdButton resumeButton;
		[SerializeField]
		private KdButton optionButton;
		[SerializeField]
		private KdButton ownSkillButton;
		[SerializeField]
		private KdButton toTitleButton;

		private int activatedFrame;

		protected override void Awake() {
			base.Awake();
			resumeButton.onClick.AddListener(Deactivate);
			optionButton.onClick.AddListener(() => KdSubject.Trigger(new SystemEventData(SystemEventTypes.OptionStart)));
			ownSkillButton.onClick.AddListener(() => KdSubject.Trigger(new SystemEventData(SystemEventTypes.OwnSkillStart)));
			toTitleButton.onClick.AddListener(ToTitle);
		}

		/// <summary>
		/// Going back to the title is only offered where GameManager.CanToTitle allows it, e.g. not
		/// during a dungeon run or the last boss fight.
		/// </summary>
		public override void Activate() {
			toTitleButton.ToggleInteractable(GameManager.Inst.CanToTitle());
			LoopNavigation.SetNavigation(selects, Navigation.Mode.Vertical, excludeNotInteract);
			activatedFrame = Time.frameCount;
			base.Activate();
		}

		/// <summary>
		/// InputManager keeps the Pause action enabled during the pause, so it closes the menu as
		/// well. Escape is both Pause and Cancel, so nothing is read in the frame whose press
		/// opened the menu.
		/// </summary>
		protected override void Update() {
			if (Time.frameCount == activatedFrame) {
				return;
			}
			base.Update();
			if (InputManager.Inst.IsGroupInteractable(canvasGroup)
				&& InputManager.Inst.Pause.WasPressedThisFrameAndEnabled()) {
				PlayCancelSE();
				Deactivate();
			}
		}

		private void ToTitle() {
			if (!GameManager.Inst.CanToTitle()) {
				return;
			}
			// No further choice is taken while the scene changes.
			canvasGroup.interactable = false;
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.ToTitleFromPause));
			GameManager.Inst.ToTitle();
		}

		protected override void OnDeactivateComplete() {
			base.OnDeactivateComplete();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PauseEnd));
		}
	}
}
