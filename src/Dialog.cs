using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Modal choice dialog made from the common "Dialog" asset. It closes on a button or on
	/// cancel, calls the setting's action with the chosen index and destroys itself.
	/// </summary>
	public class Dialog : SelectableMenu {
		[SerializeField]
		private LocalizeTextMeshPro explainText;
		[SerializeField]
		private KdButton buttonPrefab;

		private DialogSetting setting;
		private KdButton[] buttons;
		private int chosenIndex;

		/// <summary>
		/// GameManager must have loaded the common assets before this is called.
		/// </summary>
		public static void Show(DialogSetting setting) {
			var dialog = Instantiate(AssetManager.Get<GameObject>("Dialog")).GetComponent<Dialog>();
			dialog.Set(setting);
			dialog.Activate();
		}

		/// <summary>
		/// The buttons are made after Awake has collected the Selectables, so they are collected
		/// again here.
		/// </summary>
		private void Set(DialogSetting setting) {
			this.setting = setting;
			chosenIndex = setting.cancelIndex;
			explainText.SetId(setting.explain);

			buttons = new KdButton[setting.buttons.Length];
			for (int i = 0; i < buttons.Length; i++) {
				buttons[i] = Instantiate(buttonPrefab, menuContent);
				buttons[i].SetTextId(setting.buttons[i], 0);
				// Copies i, so each button answers its own index.
				var index = i;
				buttons[i].onClick.AddListener(() => Choose(index));
			}

			selects = buttons;
			if (setting.enableLoop) {
				LoopNavigation.SetNavigation(selects, Navigation.Mode.Vertical);
			} else {
				LoopNavigation.SetNavigationNoLoop(selects, Navigation.Mode.Vertical);
			}
			// Activate selects tmpSelected instead of the first button.
			tmpSelected = buttons[setting.currentIndex].gameObject;
		}

		private void Choose(int index) {
			chosenIndex = index;
			Deactivate();
		}

		protected override void OnCancel() {
			chosenIndex = setting.cancelIndex;
			base.OnCancel();
		}

		/// <summary>
		/// The action runs after the dialog has left the menu stack, so it may open another menu.
		/// </summary>
		protected override void OnDeactivateComplete() {
			base.OnDeactivateComplete();
			if (setting.action != null) {
				setting.action(chosenIndex);
			}
			Destroy(gameObject);
		}
	}
}
