// Stand-in for UnityEngine.UI (Selectable): interactable state, selection through the EventSystem and navigation between selectables.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour, IMoveHandler, ISelectHandler, IDeselectHandler {
		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private bool m_Interactable = true;

		private bool isPointerInside { get; set; }
		private bool isPointerDown { get; set; }
		private bool hasSelection { get; set; }

		public Navigation navigation {
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		public bool interactable {
			get { return m_Interactable; }
			set {
				if (m_Interactable == value) {
					return;
				}
				m_Interactable = value;
				// A selectable that stops being interactable gives up the selection, like Unity.
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
					EventSystem.current.SetSelectedGameObject(null);
				}
				OnSetProperty();
			}
		}

		protected SelectionState currentSelectionState {
			get {
				if (!IsInteractable()) {
					return SelectionState.Disabled;
				}
				// Pressed is never reached in this stub, as nothing sets isPointerDown; Unity sets
				// it in OnPointerDown.
				if (isPointerDown) {
					return SelectionState.Pressed;
				}
				if (hasSelection) {
					return SelectionState.Selected;
				}
				if (isPointerInside) {
					return SelectionState.Highlighted;
				}
				return SelectionState.Normal;
			}
		}

		// Parent CanvasGroups can switch interaction off, up to one that ignores its parents.
		private bool GroupsAllowInteraction() {
			var t = transform;
			while (t != null) {
				foreach (var group in t.GetComponents<CanvasGroup>()) {
					if (group.enabled && !group.interactable) {
						return false;
					}
					if (group.ignoreParentGroups) {
						return true;
					}
				}
				t = t.parent;
			}
			return true;
		}

		public virtual bool IsInteractable() {
			return m_Interactable && GroupsAllowInteraction();
		}

		protected override void OnEnable() {
			base.OnEnable();
			s_Selectables.Add(this);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
				hasSelection = true;
			}
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable() {
			s_Selectables.Remove(this);
			InstantClearState();
			base.OnDisable();
		}

		protected virtual void InstantClearState() {
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
		}

		private void OnSetProperty() {
			DoStateTransition(currentSelectionState, false);
		}

		/// <summary>
		/// Empty, so state changes show nothing; Unity applies the colour tint, sprite swap or
		/// animation chosen as the transition.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }

		public Selectable FindSelectable(Vector3 dir) {
			dir = dir.normalized;
			Vector3 pos = transform.position;
			float maxScore = Mathf.NegativeInfinity;
			Selectable bestPick = null;
			foreach (var sel in s_Selectables) {
				if (sel == this || sel == null) {
					continue;
				}
				if (!sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) {
					continue;
				}
				// Measures between transform positions; Unity measures from the edge of this rect
				// in the given direction to each candidate rect's centre.
				Vector3 vec = sel.transform.position - pos;
				float dot = Vector3.Dot(dir, vec);
				if (dot <= 0) {
					continue;
				}
				float score = dot / vec.sqrMagnitude;
				if (score > maxScore) {
					maxScore = score;
					bestPick = sel;
				}
			}
			return bestPick;
		}

		public virtual Selectable FindSelectableOnLeft() {
			if (m_Navigation.mode == Navigation.Mode.Explicit) {
				return m_Navigation.selectOnLeft;
			}
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0) {
				return FindSelectable(transform.rotation * Vector3.left);
			}
			return null;
		}

		public virtual Selectable FindSelectableOnRight() {
			if (m_Navigation.mode == Navigation.Mode.Explicit) {
				return m_Navigation.selectOnRight;
			}
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0) {
				return FindSelectable(transform.rotation * Vector3.right);
			}
			return null;
		}

		public virtual Selectable FindSelectableOnUp() {
			if (m_Navigation.mode == Navigation.Mode.Explicit) {
				return m_Navigation.selectOnUp;
			}
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0) {
				return FindSelectable(transform.rotation * Vector3.up);
			}
			return null;
		}

		public virtual Selectable FindSelectableOnDown() {
			if (m_Navigation.mode == Navigation.Mode.Explicit) {
				return m_Navigation.selectOnDown;
			}
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0) {
				return FindSelectable(transform.rotation * Vector3.down);
			}
			return null;
		}

		private void Navigate(AxisEventData eventData, Selectable sel) {
			if (sel != null && sel.IsActive()) {
				eventData.selectedObject = sel.gameObject;
			}
		}

		public virtual void OnMove(AxisEventData eventData) {
			switch (eventData.moveDir) {
				case MoveDirection.Right:
					Navigate(eventData, FindSelectableOnRight());
					break;
				case MoveDirection.Up:
					Navigate(eventData, FindSelectableOnUp());
					break;
				case MoveDirection.Left:
					Navigate(eventData, FindSelectableOnLeft());
					break;
				case MoveDirection.Down:
					Navigate(eventData, FindSelectableOnDown());
					break;
			}
		}

		/// <summary>
		/// No pointer enter or exit interface is declared on this class, unlike Unity's Selectable,
		/// which implements IPointerEnterHandler and IPointerExitHandler.
		/// </summary>
		public virtual void OnPointerEnter(PointerEventData eventData) {
			isPointerInside = true;
			OnSetProperty();
		}

		public virtual void OnPointerExit(PointerEventData eventData) {
			isPointerInside = false;
			OnSetProperty();
		}

		public virtual void OnSelect(BaseEventData eventData) {
			hasSelection = true;
			OnSetProperty();
		}

		public virtual void OnDeselect(BaseEventData eventData) {
			hasSelection = false;
			OnSetProperty();
		}
	}
}
