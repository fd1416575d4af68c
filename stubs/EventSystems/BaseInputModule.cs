// Stand-in for UnityEngine.EventSystems (BaseInputModule): the base an EventSystem runs each frame.
namespace UnityEngine.EventSystems {
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour {
		private AxisEventData m_AxisEventData;
		private BaseEventData m_BaseEventData;

		protected EventSystem eventSystem {
			// Looked up on each read here; Unity's module caches it when enabled.
			get { return GetComponent<EventSystem>(); }
		}

		public abstract void Process();

		protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone) {
			if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) {
				return MoveDirection.None;
			}
			if (Mathf.Abs(x) > Mathf.Abs(y)) {
				return x > 0 ? MoveDirection.Right : MoveDirection.Left;
			}
			return y > 0 ? MoveDirection.Up : MoveDirection.Down;
		}

		protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone) {
			if (m_AxisEventData == null) {
				m_AxisEventData = new AxisEventData(eventSystem);
			}
			m_AxisEventData.Reset();
			m_AxisEventData.moveVector = new Vector2(x, y);
			m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
			return m_AxisEventData;
		}

		protected virtual BaseEventData GetBaseEventData() {
			if (m_BaseEventData == null) {
				m_BaseEventData = new BaseEventData(eventSystem);
			}
			m_BaseEventData.Reset();
			return m_BaseEventData;
		}
	}
}
