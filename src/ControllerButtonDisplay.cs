using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Alvimex {
	/// <summary>
	/// Gamepad button mark for an action: the display text of its controller binding (binding 1)
	/// in the button's colour, on a frame that grows with the text.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ControllerButtonDisplay : MonoBehaviour {
		[SerializeField]
		private TextMeshProUGUI buttonText;
		[SerializeField]
		private float minWidth = 40f;
		[SerializeField]
		private float padding = 16f;

		public void Set(InputAction action) {
			var text = KeyConverter.ConvertKeyText(action.GetBindingDisplayString(1));
			buttonText.text = text;
			buttonText.color = KeyConverter.GetButtonColor(text);
			// Single face buttons keep the round minimum; longer names like "LB" or "Start" widen
			// the frame.
			GetComponent<RectTransform>().SetWidth(Mathf.Max(minWidth, buttonText.preferredWidth + padding));
		}

		public float GetWidth() {
			return GetComponent<RectTransform>().GetWidth();
		}
	}
}
