using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Base of the menu rows. Selection, deselection and submit (key or click) reach the
	/// subclasses through the parameterless OnSelect, OnDeselect and Submit.
	/// </summary>
	public class KdSelectable : Selectable, ISubmitHandler, IPointerClickHandler {

		public bool IsSelected() {
			return InputManager.Inst.IsFocused(gameObject);
		}

		public override void OnSelect(BaseEventData eventData) {
			base.OnSelect(eventData);
			// Only a move by navigation plays the select sound, not the selection a menu makes
			// when it opens.
			if (eventData is AxisEventData) {
				UISE.Select();
			}
			OnSelect();
		}

		public override void OnDeselect(BaseEventData eventData) {
			base.OnDeselect(eventData);
			OnDeselect();
		}

		protected virtual void OnSelect() { }

		protected virtual void OnDeselect() { }

		protected virtual void Update() { }

		public virtual void OnSubmit(BaseEventData eventData) {
			if (!IsActive()) {
				return;
			}
			SubmitIfInteractable();
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			SubmitIfInteractable();
		}

		/// <summary>
		/// A disabled item (or one in a non-interactable canvas group, e.g. the key config page
		/// right after a rebind) only plays the disabled sound; the press is not handled again.
		/// </summary>
		private void SubmitIfInteractable() {
			if (!IsInteractable()) {
				UISE.DisableSubmit();
				return;
			}
			Submit();
		}

		/// <summary>
		/// Reached only while the item is interactable; subclasses do the work.
		/// </summary>
		protected virtual void Submit() { }

		/// <summary>
		/// The pointer selects the item it enters, without saving the previous selection, so the
		/// menu stack is not changed.
		/// </summary>
		public override void OnPointerEnter(PointerEventData eventData) {
			base.OnPointerEnter(eventData);
			if (IsInteractable() && !IsSelected()) {
				UISE.Select();
				InputManager.Inst.SetSelectedGameObject(gameObject, false);
			}
		}
	}
}
