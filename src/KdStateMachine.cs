using System;

namespace Alvimex
{
	/// <summary>
	/// Small enum state holder for the character's condition, movement and sub states: the current
	/// and the previous state, and an optional callback on each change.
	/// </summary>
	public class KdStateMachine<T> : MMIStateMachine where T : struct, Enum
	{
		public bool TriggerEvents { get; set; }
		public T CurrentState { get; protected set; }
		public T PreviousState { get; protected set; }

		/// <summary>
		/// Called with the new state after a change, while TriggerEvents is true.
		/// </summary>
		public Action<T> OnStateChange { get; set; }

		public KdStateMachine(bool triggerEvents = false)
		{
			TriggerEvents = triggerEvents;
		}

		/// <summary>
		/// Changing to the current state does nothing.
		/// </summary>
		public virtual void ChangeState(T newState)
		{
			if (newState.Equals(CurrentState))
			{
				return;
			}
			PreviousState = CurrentState;
			CurrentState = newState;
			if (TriggerEvents)
			{
				OnStateChange?.Invoke(newState);
			}
		}

		public virtual void RestorePreviousState()
		{
			ChangeState(PreviousState);
		}
	}
}
