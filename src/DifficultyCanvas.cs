using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Difficulty menu in Home, opened by DiffcultyChanger. Each DifficultyButton's click calls
	/// OnClick; the menu stays open until cancelled and then fires DifficultyChangeEnd.
	/// </summary>
	public class DifficultyCanvas : SelectableMenu {
		[SerializeField]
		private DifficultyButton buttonPrefab;

		/// <summary>
		/// In enum order, which DifficultyButton relies on for its sprites and clear records.
		/// </summary>
		private static readonly Difficulty[] difficulties = { Difficulty.Easy, Difficulty.Normal, Difficulty.Hard };

		private DifficultyButton[] buttons;

		protected override void MakeContent() {
			base.MakeContent();
			buttons = new DifficultyButton[difficulties.Length];
			for (int i = 0; i < difficulties.Length; i++) {
				buttons[i] = Instantiate(buttonPrefab, menuContent);
				buttons[i].Set(this, difficulties[i]);
			}
		}

		/// <summary>
		/// The menu opens on the current difficulty.
		/// </summary>
		public override void Activate() {
			RefreshCurrent();
			tmpSelected = buttons[(int)SaveManager.Inst.Game.difficulty].gameObject;
			base.Activate();
		}

		public void OnClick(Difficulty difficulty) {
			UISE.Submit();
			SaveManager.Inst.Game.difficulty = difficulty;
			SaveManager.Inst.Save();
			RefreshCurrent();
		}

		private void RefreshCurrent() {
			for (int i = 0; i < buttons.Length; i++) {
				buttons[i].ToggleCurrent(difficulties[i] == SaveManager.Inst.Game.difficulty);
			}
		}

		protected override void OnDeactivateComplete() {
			base.OnDeactivateComplete();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.DifficultyChangeEnd));
		}
	}
}
