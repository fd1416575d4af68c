// Stand-in for UnityEngine.UI (ScrollRect): content position, normalized position and velocity kept plainly.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class ScrollRect : UIBehaviour {
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_ScrollSensitivity = 1.0f;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_Velocity;

		protected RectTransform viewRect {
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		private float HiddenHeight() {
			if (m_Content == null || viewRect == null) {
				return 0;
			}
			return m_Content.rect.height - viewRect.rect.height;
		}

		private float HiddenWidth() {
			if (m_Content == null || viewRect == null) {
				return 0;
			}
			return m_Content.rect.width - viewRect.rect.width;
		}

		// Content is taken as anchored at the top left: y runs from 0 (top, normalized 1) to the hidden
		// height (bottom, normalized 0), x from 0 (left, normalized 0) to minus the hidden width.
		public float verticalNormalizedPosition {
			get {
				float hidden = HiddenHeight();
				if (hidden <= 0) {
					return 1;
				}
				return 1 - Mathf.Clamp01(m_Content.anchoredPosition.y / hidden);
			}
			set { SetNormalizedPosition(value, 1); }
		}

		public float horizontalNormalizedPosition {
			get {
				float hidden = HiddenWidth();
				if (hidden <= 0) {
					return 0;
				}
				return Mathf.Clamp01(-m_Content.anchoredPosition.x / hidden);
			}
			set { SetNormalizedPosition(value, 0); }
		}

		public Vector2 normalizedPosition {
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set {
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		protected virtual void SetNormalizedPosition(float value, int axis) {
			if (m_Content == null) {
				return;
			}
			var pos = m_Content.anchoredPosition;
			if (axis == 0) {
				float hidden = Mathf.Max(0, HiddenWidth());
				pos.x = -value * hidden;
			} else {
				float hidden = Mathf.Max(0, HiddenHeight());
				pos.y = (1 - value) * hidden;
			}
			SetContentAnchoredPosition(pos);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position) {
			if (m_Content == null) {
				return;
			}
			if (!m_Horizontal) {
				position.x = m_Content.anchoredPosition.x;
			}
			if (!m_Vertical) {
				position.y = m_Content.anchoredPosition.y;
			}
			if (position != m_Content.anchoredPosition) {
				m_Content.anchoredPosition = position;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}

		public virtual void OnScroll(PointerEventData data) {
			if (!IsActive() || m_Content == null) {
				return;
			}
			Vector2 delta = data.scrollDelta;
			delta.y *= -1;
			if (m_Vertical && !m_Horizontal) {
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) {
					delta.y = delta.x;
				}
				delta.x = 0;
			}
			if (m_Horizontal && !m_Vertical) {
				if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) {
					delta.x = delta.y;
				}
				delta.y = 0;
			}
			Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
			// Only Clamped bounds the content here; with no LateUpdate, Elastic acts like
			// Unrestricted and there is no inertia, where Unity eases content back and keeps it
			// moving.
			if (m_MovementType == MovementType.Clamped) {
				position.y = Mathf.Clamp(position.y, 0, Mathf.Max(0, HiddenHeight()));
				position.x = Mathf.Clamp(position.x, -Mathf.Max(0, HiddenWidth()), 0);
			}
			SetContentAnchoredPosition(position);
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData) {
			if (!IsActive() || m_Content == null) {
				return;
			}
			// Adds the raw pointer delta with no left-button check and no bounds; Unity converts
			// the pointer into the content's local space and applies the movement type.
			SetContentAnchoredPosition(m_Content.anchoredPosition + eventData.delta);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { }

		protected override void OnDisable() {
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}
	}
}
