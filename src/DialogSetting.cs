using UnityEngine.Events;

namespace Alvimex {
	/// <summary>
	/// What Dialog.Show displays. explain and buttons are word ids (text that is no id is shown as
	/// it is); action gets the index of the chosen button, or cancelIndex when cancelled.
	/// </summary>
	public class DialogSetting {
		public string explain;
		public string[] buttons;
		public int currentIndex;
		public int cancelIndex;
		public bool enableLoop;
		public UnityAction<int> action;

		/// <summary>
		/// Yes is 0 and No is 1; cancelling answers No.
		/// </summary>
		public static DialogSetting GetConfirmDialogSetting() {
			return new DialogSetting {
				buttons = new string[] { "Yes", "No" },
				currentIndex = 0,
				cancelIndex = 1
			};
		}

		public static DialogSetting GetOKDialogSetting() {
			return new DialogSetting {
				buttons = new string[] { "OK" },
				currentIndex = 0,
				cancelIndex = 0
			};
		}
	}
}
