// Stand-in for UnityEngine.InputSystem.UI (InputSystemUIInputModule): sends move (with repeat delay and rate),
// submit and cancel from its actions to the EventSystem's selected object.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI {
	public class InputSystemUIInputModule : BaseInputModule {
		[SerializeField] private float m_MoveRepeatDelay = 0.5f;
		[SerializeField] private float m_MoveRepeatRate = 0.1f;
		[SerializeField] private InputActionAsset m_ActionsAsset;
		[SerializeField] private InputActionReference m_MoveAction;
		[SerializeField] private InputActionReference m_SubmitAction;
		[SerializeField] private InputActionReference m_CancelAction;
		[SerializeField] private InputActionReference m_PointAction;
		[SerializeField] private InputActionReference m_LeftClickAction;
		[SerializeField] private InputActionReference m_ScrollWheelAction;

		private MoveDirection m_LastMoveDirection = MoveDirection.None;
		private int m_ConsecutiveMoveCount;
		private float m_LastMoveTime;

		public float moveRepeatDelay { get { return m_MoveRepeatDelay; } set { m_MoveRepeatDelay = value; } }
		public float moveRepeatRate { get { return m_MoveRepeatRate; } set { m_MoveRepeatRate = value; } }

		public InputActionAsset actionsAsset {
			get { return m_ActionsAsset; }
			set {
				if (m_ActionsAsset == value) {
					return;
				}
				m_ActionsAsset = value;
				// References into the old asset are looked up again by name in the new one.
				m_MoveAction = Rebase(m_MoveAction);
				m_SubmitAction = Rebase(m_SubmitAction);
				m_CancelAction = Rebase(m_CancelAction);
				m_PointAction = Rebase(m_PointAction);
				m_LeftClickAction = Rebase(m_LeftClickAction);
				m_ScrollWheelAction = Rebase(m_ScrollWheelAction);
			}
		}

		public InputActionReference move { get { return m_MoveAction; } set { m_MoveAction = value; } }
		public InputActionReference submit { get { return m_SubmitAction; } set { m_SubmitAction = value; } }
		public InputActionReference cancel { get { return m_CancelAction; } set { m_CancelAction = value; } }
		public InputActionReference point { get { return m_PointAction; } set { m_PointAction = value; } }
		public InputActionReference leftClick { get { return m_LeftClickAction; } set { m_LeftClickAction = value; } }
		public InputActionReference scrollWheel { get { return m_ScrollWheelAction; } set { m_ScrollWheelAction = value; } }

		private InputActionReference Rebase(InputActionReference reference) {
			if (reference == null || reference.action == null || m_ActionsAsset == null) {
				return reference;
			}
			var action = m_ActionsAsset.FindAction(reference.action.ToString());
			return action != null ? InputActionReference.Create(action) : reference;
		}

		// Like the real module, it turns on the actions it reads while it is enabled.
		protected override void OnEnable() {
			base.OnEnable();
			ToggleActions(true);
		}

		protected override void OnDisable() {
			base.OnDisable();
			ToggleActions(false);
		}

		private void ToggleActions(bool toggle) {
			foreach (var reference in new[] { m_MoveAction, m_SubmitAction, m_CancelAction, m_PointAction, m_LeftClickAction, m_ScrollWheelAction }) {
				var action = ActionOf(reference);
				if (action == null) {
					continue;
				}
				if (toggle) {
					action.Enable();
				} else {
					action.Disable();
				}
			}
		}

				private static InputAction ActionOf(InputActionReference reference) {
			return reference != null ? reference.action : null;
		}

		/// <summary>
		/// Unity's module also turns point, left click and scroll wheel into pointer events; this
		/// stub only enables those actions and sends nothing for them, handling just cancel, submit
		/// and move for the selected object.
		/// </summary>
		public override void Process() {
			var es = eventSystem;
			if (es == null || !es.isActiveAndEnabled) {
				return;
			}
			GameObject selected = es.currentSelectedGameObject;

			var submitAction = ActionOf(m_SubmitAction);
			var cancelAction = ActionOf(m_CancelAction);
			bool used = false;
			if (selected != null && es.sendNavigationEvents) {
				if (cancelAction != null && cancelAction.WasPressedThisFrame()) {
					ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler);
					used = true;
				} else if (submitAction != null && submitAction.WasPressedThisFrame()) {
					ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
					used = true;
				}
			}
			if (!used) {
				ProcessMove(es);
			}
		}

		private void ProcessMove(EventSystem es) {
			var moveAction = ActionOf(m_MoveAction);
			if (moveAction == null || !es.sendNavigationEvents) {
				return;
			}
			Vector2 v = moveAction.ReadValue<Vector2>();
			var direction = DetermineMoveDirection(v.x, v.y, 0.6f);
			if (direction == MoveDirection.None) {
				m_LastMoveDirection = MoveDirection.None;
				m_ConsecutiveMoveCount = 0;
				return;
			}
			float now = Time.unscaledTime;
			if (direction != m_LastMoveDirection) {
				m_ConsecutiveMoveCount = 0;
			}
			bool send;
			if (m_ConsecutiveMoveCount == 0) {
				send = true;
			} else if (m_ConsecutiveMoveCount == 1) {
				send = now >= m_LastMoveTime + m_MoveRepeatDelay;
			} else {
				send = now >= m_LastMoveTime + m_MoveRepeatRate;
			}
			if (!send) {
				return;
			}
			var data = GetAxisEventData(v.x, v.y, 0.6f);
			var selected = es.currentSelectedGameObject;
			if (selected != null) {
				ExecuteEvents.Execute(selected, data, ExecuteEvents.moveHandler);
			}
			m_LastMoveDirection = direction;
			m_ConsecutiveMoveCount++;
			m_LastMoveTime = now;
		}
	}
}
