// Stand-in for UnityEngine.UI (Slider): a value clamped to its range (whole numbers when asked) with onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	/// <summary>
	/// Changes only through value, OnMove and the range setters here; Unity's slider also follows
	/// pointer clicks and drags on its track.
	/// </summary>
	public class Slider : Selectable {
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_MinValue = 0;
		[SerializeField] private float m_MaxValue = 1;
		[SerializeField] private bool m_WholeNumbers = false;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue {
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value, true); }
		}

		public float maxValue {
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value, true); }
		}

		public bool wholeNumbers {
			get { return m_WholeNumbers; }
			set { m_WholeNumbers = value; Set(m_Value, true); }
		}

		public virtual float value {
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public SliderEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private float stepSize {
			get { return wholeNumbers ? 1 : (maxValue - minValue) * 0.1f; }
		}

		private float ClampValue(float input) {
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers) {
				newValue = Mathf.Round(newValue);
			}
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback = true) {
			float newValue = ClampValue(input);
			if (m_Value == newValue) {
				return;
			}
			// No fill or handle rects are kept, so unlike Unity nothing visual follows the new
			// value.
			m_Value = newValue;
			if (sendCallback) {
				m_OnValueChanged.Invoke(newValue);
			}
		}

		private bool reverseValue {
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		private bool horizontal {
			get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft; }
		}

		public override void OnMove(AxisEventData eventData) {
			if (!IsActive() || !IsInteractable()) {
				base.OnMove(eventData);
				return;
			}
			switch (eventData.moveDir) {
				case MoveDirection.Left:
					if (horizontal && FindSelectableOnLeft() == null) {
						Set(reverseValue ? value + stepSize : value - stepSize);
					} else {
						base.OnMove(eventData);
					}
					break;
				case MoveDirection.Right:
					if (horizontal && FindSelectableOnRight() == null) {
						Set(reverseValue ? value - stepSize : value + stepSize);
					} else {
						base.OnMove(eventData);
					}
					break;
				case MoveDirection.Up:
					if (!horizontal && FindSelectableOnUp() == null) {
						Set(reverseValue ? value - stepSize : value + stepSize);
					} else {
						base.OnMove(eventData);
					}
					break;
				case MoveDirection.Down:
					if (!horizontal && FindSelectableOnDown() == null) {
						Set(reverseValue ? value + stepSize : value - stepSize);
					} else {
						base.OnMove(eventData);
					}
					break;
			}
		}

		public override Selectable FindSelectableOnLeft() {
			if (navigation.mode == Navigation.Mode.Automatic && horizontal) {
				return null;
			}
			return base.FindSelectableOnLeft();
		}

		public override Selectable FindSelectableOnRight() {
			if (navigation.mode == Navigation.Mode.Automatic && horizontal) {
				return null;
			}
			return base.FindSelectableOnRight();
		}

		public override Selectable FindSelectableOnUp() {
			if (navigation.mode == Navigation.Mode.Automatic && !horizontal) {
				return null;
			}
			return base.FindSelectableOnUp();
		}

		public override Selectable FindSelectableOnDown() {
			if (navigation.mode == Navigation.Mode.Automatic && !horizontal) {
				return null;
			}
			return base.FindSelectableOnDown();
		}
	}
}
