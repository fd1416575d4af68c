// Stand-in for UnityEngine.EventSystems (event data): BaseEventData, AxisEventData, PointerEventData, MoveDirection.

namespace UnityEngine.EventSystems {
	public enum MoveDirection { Left, Up, Right, Down, None }

	public abstract class AbstractEventData {
		protected bool m_Used;

		public virtual void Reset() {
			m_Used = false;
		}
	}

	public class BaseEventData : AbstractEventData {
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) {
			m_EventSystem = eventSystem;
		}

		public GameObject selectedObject {
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set {
				if (m_EventSystem != null) {
					m_EventSystem.SetSelectedGameObject(value, this);
				}
			}
		}
	}

	public class AxisEventData : BaseEventData {
		public Vector2 moveVector { get; set; }
		public MoveDirection moveDir { get; set; }

		public AxisEventData(EventSystem eventSystem) : base(eventSystem) {
			moveDir = MoveDirection.None;
		}
	}

	public class PointerEventData : BaseEventData {
		public enum InputButton { Left = 0 }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }

		public Camera enterEventCamera {
			// Always null in this stub. In Unity, it is the event camera of the raycaster that the
			// pointer's current raycast hit.
			get { return null; }
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
		}
	}
}
