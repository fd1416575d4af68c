using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Option slider row: a localized title, the bar and a value label. Every value change, also
	/// one set from code, updates the label and calls ChangeCallback.
	/// </summary>
	public class KdSlider : Slider {
		[SerializeField]
		private LocalizeTextMeshPro title;
		[SerializeField]
		private LocalizeTextMeshPro valueText;
		[SerializeField]
		private RectTransform sliderRect;

		public UnityAction<float> ChangeCallback { get; set; }

		/// <summary>
		/// Replaces the plain number in the value label, e.g. with "x1.5".
		/// </summary>
		public UnityAction<LocalizeTextMeshPro, float> OnChangeValueText { get; set; }

		protected override void Awake() {
			base.Awake();
			onValueChanged.AddListener(OnValueChanged);
		}

		/// <summary>
		/// ChangeCallback is set after Init, so the value given here is not reported back.
		/// </summary>
		public void Init(float min, float max, float value, string titleId, bool wholeNumbers, bool showValue) {
			this.wholeNumbers = wholeNumbers;
			minValue = min;
			maxValue = max;
			this.value = value;
			title.SetId(titleId);
			valueText.gameObject.SetActive(showValue);
			RefreshValueText(this.value);
		}

		public void SetWidth(float width) {
			sliderRect.SetWidth(width);
		}

		/// <summary>
		/// The callback runs first, so a label made from the applied setting shows the new value.
		/// </summary>
		private void OnValueChanged(float n) {
			ChangeCallback?.Invoke(n);
			RefreshValueText(n);
		}

		private void RefreshValueText(float n) {
			if (OnChangeValueText != null) {
				OnChangeValueText(valueText, n);
			} else {
				valueText.text = n.ToString();
			}
		}

		/// <summary>
		/// Left and right step the value; the sound plays only when the value really moved.
		/// </summary>
		public override void OnMove(AxisEventData eventData) {
			var before = value;
			base.OnMove(eventData);
			if (value != before) {
				UISE.SelectForSlider();
			}
		}
	}
}
