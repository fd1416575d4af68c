// Stand-in for UnityEngine.UI (Text, InputField): keep the text and its settings.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		[SerializeField] protected string m_Text = string.Empty;

		public virtual string text {
			get { return m_Text; }
			set {
				// Always dirties vertices, never layout; Unity skips unchanged text and also
				// dirties layout.
				m_Text = value ?? string.Empty;
				SetVerticesDirty();
			}
		}
	}

	public class InputField : Selectable, ISubmitHandler {
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] private int m_CharacterLimit = 0;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = string.Empty;

		private bool m_HasFocus;

		public string text {
			get { return m_Text; }
			set { SetText(value, true); }
		}

		private void SetText(string value, bool sendCallback) {
			value = value ?? string.Empty;
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) {
				value = value.Substring(0, m_CharacterLimit);
			}
			if (m_Text == value) {
				return;
			}
			m_Text = value;
			if (m_TextComponent != null) {
				m_TextComponent.text = value;
			}
			if (sendCallback) {
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public bool isFocused { get { return m_HasFocus; } }

		public void ActivateInputField() {
			// Focuses at once; Unity activates on the next update.
			m_HasFocus = true;
		}

		public virtual void OnSubmit(BaseEventData eventData) {
			if (!IsActive() || !IsInteractable()) {
				return;
			}
			if (!isFocused) {
				ActivateInputField();
			}
		}
	}
}
