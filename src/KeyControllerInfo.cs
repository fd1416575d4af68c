/*
 * Shows a hint button that sizes its frame to fit its localized text, plus a controller button
 * glyph while a controller is in use. Awake keeps the text id set in the inspector, and Start adds
 * the click handler and does the first layout. SetKeyOrController redoes the layout when
 * ControllerChange events arrive through KdSubject, when SetTextId is called, and on later
 * enables. Clicks release the button's submit state and then call the OnClick delegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Alvimex {
	public class KeyControllerInfo: MonoBehaviour
		, IObserver<SystemEventData> {
		[SerializeField]
		private LocalizeTextMeshPro textMesh;
		[SerializeField]
		private KdButton button;
		[SerializeField]
		private ControllerButtonDisplay buttonDisplay;
		[SerializeField]
		private RectTransform frameRect;
		[SerializeField]
		private RectTransform hoverRect;
		[SerializeField]
		private HorizontalLayoutGroup hLayoutGroup;
		[SerializeField]
		private Image frameImage;
		[SerializeField]
		private Sprite[] frameSprites;
		[SerializeField]
		private bool isButtonSubUI = true;

		/// <summary>
		/// Cached from the text component in Awake so every relayout can set the text again from
		/// the same id.
		/// </summary>
		protected string textId;
		private bool isStarted;

		public UnityAction OnClick { get; set; }

		/// <summary>
		/// Runs before Start and OnEnable, so textId is ready for the first layout.
		/// </summary>
		private void Awake() {
			textId = textMesh.textId;
		}

		private void Start() {
			button.onClick.AddListener(() => {
				button.ReleaseSubmitState();
				OnClick?.Invoke();
			});
			// isStarted is set only after this first layout, so OnEnable relays out only on
			// enables after Start.
			SetKeyOrController();
			isStarted = true;
		}

		/// <summary>
		/// Reapplies the text, because SetId replaces whatever was shown, and then sizes the frame
		/// around it. For example, with text 100 wide and a glyph 40 wide, the controller frame is
		/// 40 + 100 + 36 + 10 + 2 = 188 and the keyboard frame is 100 + 36 = 136.
		/// </summary>
		protected void SetKeyOrController() {
			textMesh.SetId(textId);
			if (InputManager.Inst.UsingController) {
				hLayoutGroup.padding.left = -3;
				buttonDisplay.gameObject.SetActive(true);
				buttonDisplay.Set(GetInputAction());
				textMesh.rectTransform.SetWidth(textMesh.preferredWidth);
				frameRect.SetWidth(buttonDisplay.GetWidth() + textMesh.preferredWidth + 36f + 10f + 2f);
			} else {
				hLayoutGroup.padding.left = 0;
				buttonDisplay.gameObject.SetActive(false);
				textMesh.rectTransform.SetWidth(textMesh.preferredWidth);
				frameRect.SetWidth(textMesh.preferredWidth + 36f);
			}
			// hoverRect is optional and copies the final frame width.
			if (hoverRect != null) {
				hoverRect.SetWidth(frameRect.GetWidth());
			}
			// Screens 1280 pixels wide or narrower use frameSprites[1], so the array needs at
			// least two entries.
			if (Screen.width <= 1280) {
				frameImage.sprite = frameSprites[1];
			} else {
				frameImage.sprite = frameSprites[0];
			}
		}

		public void SetTextId(string id) {
			textId = id;
			SetKeyOrController();
		}

		private UnityEngine.InputSystem.InputAction GetInputAction() {
			if (isButtonSubUI) {
				return InputManager.Inst.SubUI;
			} else {
				return InputManager.Inst.Select;
			}
		}

		public void OnTrigger(SystemEventData eventData) {
			if (eventData.eventType == SystemEventTypes.ControllerChange) {
				SetKeyOrController();
			}
		}

		protected virtual void OnEnable() {
			KdSubject.AddListener(this);
			if (isStarted) {
				SetKeyOrController();
			}
		}

		private void OnDisable() {
			KdSubject.RemoveListener(this);
		}
	}
}
