// Stand-in for UnityEngine.UI (Text, InputField): keep the text and its settings.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private bool m_RichText = true;

		public virtual string text {
			get { return m_Text; }
			set {
				m_Text = value ?? string.Empty;
				SetVerticesDirty();
			}
		}

		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; SetVerticesDirty(); } }

		public virtual float preferredWidth {
			get { return TextEstimate.Width(m_Text, m_FontSize); }
		}

		public virtual float preferredHeight {
			get { return TextEstimate.Height(m_Text, m_FontSize); }
		}
	}

	// Plain size estimate used where no font is rendered: 0.6 × font size per character, one font size per line.
	internal static class TextEstimate {
		public static float Width(string text, float fontSize) {
			if (string.IsNullOrEmpty(text)) {
				return 0;
			}
			int longest = 0;
			foreach (var line in text.Split('\n')) {
				longest = Math.Max(longest, line.Length);
			}
			return longest * fontSize * 0.6f;
		}

		public static float Height(string text, float fontSize) {
			if (string.IsNullOrEmpty(text)) {
				return 0;
			}
			return text.Split('\n').Length * fontSize;
		}
	}

	public class InputField : Selectable, ISubmitHandler {
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private int m_CharacterLimit = 0;
		[SerializeField] private bool m_ReadOnly = false;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = string.Empty;

		private bool m_HasFocus;

		public string text {
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public void SetTextWithoutNotify(string input) {
			SetText(input, false);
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

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
		public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public bool isFocused { get { return m_HasFocus; } }

		public void ActivateInputField() {
			m_HasFocus = true;
		}

		public void DeactivateInputField() {
			if (m_HasFocus) {
				m_HasFocus = false;
				m_OnEndEdit.Invoke(m_Text);
			}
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
