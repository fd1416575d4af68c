// Stand-in for UnityEngine.EventSystems (EventSystem): keeps the current selection and fires select/deselect; runs its input module each frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public class EventSystem : UIBehaviour {
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		[SerializeField] private GameObject m_FirstSelected;
		[SerializeField] private bool m_sendNavigationEvents = true;

		private GameObject m_CurrentSelected;
		private BaseEventData m_DummyData;
		private bool m_SelectionGuard;

		public static EventSystem current {
			get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
			set {
				int index = m_EventSystems.IndexOf(value);
				if (index > 0) {
					m_EventSystems.RemoveAt(index);
					m_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents {
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public GameObject currentSelectedGameObject {
			get { return m_CurrentSelected; }
		}

		public BaseInputModule currentInputModule {
			get {
				foreach (var module in GetComponents<BaseInputModule>()) {
					if (module.isActiveAndEnabled) {
						return module;
					}
				}
				return null;
			}
		}

		private BaseEventData baseEventDataCache {
			get {
				if (m_DummyData == null) {
					m_DummyData = new BaseEventData(this);
				}
				return m_DummyData;
			}
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
			if (m_SelectionGuard) {
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected == m_CurrentSelected) {
				m_SelectionGuard = false;
				return;
			}
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected) {
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		protected override void OnEnable() {
			base.OnEnable();
			m_EventSystems.Add(this);
			current = this;
		}

		protected override void OnDisable() {
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		protected override void Start() {
			base.Start();
			if (m_CurrentSelected == null && m_FirstSelected != null) {
				SetSelectedGameObject(m_FirstSelected);
			}
		}

		protected virtual void Update() {
			if (current != this) {
				return;
			}
			// Only Process is called, on the first active and enabled module. Unity's EventSystem
			// also ticks every module and chooses and activates one through ShouldActivateModule
			// before processing.
			var module = currentInputModule;
			if (module != null) {
				module.Process();
			}
		}

		public override string ToString() {
			return "<b>Selected:</b>" + currentSelectedGameObject;
		}
	}
}
