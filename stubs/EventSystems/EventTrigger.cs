// Stand-in for UnityEngine.EventSystems (EventTrigger): per-event-type UnityEvent lists called from the handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems {
	/// <summary>
	/// Only six of Unity's event types exist here, with Unity's numeric values.
	/// </summary>
	public enum EventTriggerType {
		PointerClick = 4,
		Select = 9, Deselect = 10, Move = 11,
		Submit = 15, Cancel = 16
	}

	public class EventTrigger : MonoBehaviour,
		IPointerClickHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler {

		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry {
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		public List<Entry> triggers {
			get {
				if (m_Delegates == null) {
					m_Delegates = new List<Entry>();
				}
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}

		private void Execute(EventTriggerType id, BaseEventData eventData) {
			foreach (var entry in triggers.ToArray()) {
				if (entry.eventID == id && entry.callback != null) {
					entry.callback.Invoke(eventData);
				}
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
		public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
		public virtual void OnMove(AxisEventData eventData) { Execute(EventTriggerType.Move, eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
		public virtual void OnCancel(BaseEventData eventData) { Execute(EventTriggerType.Cancel, eventData); }
	}
}
