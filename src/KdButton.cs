using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Button with localized labels. texts[0] is the label, further entries hold values such as
	/// the current resolution.
	/// </summary>
	public class KdButton : Button {
		[SerializeField]
		private LocalizeTextMeshPro[] texts;

		private bool isSubmitState;

		public void SetTextId(string id, int index = 0) {
			texts[index].SetId(id);
		}

		public void SetText(string text, int index = 0) {
			texts[index].text = text;
		}

		/// <summary>
		/// A disabled button is greyed out but stays in the menu; submitting it plays the disabled
		/// sound.
		/// </summary>
		public void ToggleInteractable(bool toggle) {
			interactable = toggle;
			foreach (var text in texts) {
				text.color = toggle ? ColorPallet.text : ColorPallet.distableText;
			}
		}

		public override void OnSubmit(BaseEventData eventData) {
			if (!IsInteractable()) {
				UISE.DisableSubmit();
				return;
			}
			isSubmitState = true;
			UISE.Submit();
			base.OnSubmit(eventData);
		}

		public override void OnPointerClick(PointerEventData eventData) {
			if (!IsInteractable()) {
				UISE.DisableSubmit();
				return;
			}
			UISE.Submit();
			base.OnPointerClick(eventData);
		}

		/// <summary>
		/// Returns the button from the pressed look that a key submit leaves on it to its normal or
		/// selected look.
		/// </summary>
		public void ReleaseSubmitState() {
			if (!isSubmitState) {
				return;
			}
			isSubmitState = false;
			StopAllCoroutines();
			DoStateTransition(currentSelectionState, true);
		}
	}
}
