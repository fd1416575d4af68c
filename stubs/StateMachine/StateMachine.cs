// Stand-in for MonsterLove.StateMachine: StateMachine<TState, TDriver> calling <State>_Enter / _Exit / driver-event methods found by name on the component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
	public enum StateTransition
	{
		Safe,
		Overwrite
	}

	public class StateEvent
	{
		readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action listener)
		{
			if (listener != null) listeners.Add(listener);
		}

		public void Invoke()
		{
			var snapshot = listeners.ToArray();
			for (int i = 0; i < snapshot.Length; i++) snapshot[i]();
		}
	}

	public class StateMachine<TState, TDriver>
		where TState : struct, Enum
		where TDriver : class, new()
	{
		// When true, ChangeState to the current state exits and enters it again.
		public bool reenter;
		// When true, ChangeState does nothing.
		public bool isLocked;
		// Seconds in the current state: reset to 0 on each change; the game code advances and rewrites it.
		public float tmpTime;

		public TDriver Driver { get; }

		readonly MonoBehaviour component;
		readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		bool hasState;
		TState state;
		TState lastState;
		bool hasLastState;
		Coroutine enterCoroutine;
		Coroutine exitCoroutine;
		bool inTransition;
		int changeId;

		public StateMachine(MonoBehaviour component)
		{
			this.component = component;
			Driver = new TDriver();
			BindDriver();
		}

		public TState State
		{
			get { return state; }
		}

		public TState LastState
		{
			get { return hasLastState ? lastState : state; }
		}

		public void ChangeState(TState newState)
		{
			ChangeState(newState, StateTransition.Safe);
		}

		public void ChangeState(TState newState, StateTransition transition)
		{
			if (isLocked) return;
			if (hasState && !reenter && EqualityComparer<TState>.Default.Equals(state, newState)) return;

			int id = ++changeId;
			StopRoutines();

			if (hasState)
			{
				object exitResult = CallState(state, "Exit");
				if (exitResult is IEnumerator exitRoutine && transition == StateTransition.Safe && component != null && component.isActiveAndEnabled)
				{
					inTransition = true;
					var runner = new RoutineRunner(this, id, exitRoutine, () =>
					{
						exitCoroutine = null;
						Enter(newState, id);
					});
					var handle = component.StartCoroutine(runner);
					if (id == changeId && !runner.Finished)
					{
						// The component could not run it (inactive): go straight on.
						if (handle == null) Enter(newState, id);
						else exitCoroutine = handle;
					}
					return;
				}
			}
			Enter(newState, id);
		}

		void Enter(TState newState, int id)
		{
			if (hasState)
			{
				lastState = state;
				hasLastState = true;
			}
			state = newState;
			hasState = true;
			tmpTime = 0f;
			inTransition = false;

			object enterResult = CallState(newState, "Enter");
			if (enterResult is IEnumerator enterRoutine && id == changeId && component != null)
			{
				inTransition = true;
				var runner = new RoutineRunner(this, id, enterRoutine, () =>
				{
					enterCoroutine = null;
					inTransition = false;
				});
				var handle = component.StartCoroutine(runner);
				if (id == changeId && !runner.Finished)
				{
					if (handle == null) inTransition = false;
					else enterCoroutine = handle;
				}
			}
		}

		void StopRoutines()
		{
			if (component != null)
			{
				if (enterCoroutine != null) component.StopCoroutine(enterCoroutine);
				if (exitCoroutine != null) component.StopCoroutine(exitCoroutine);
			}
			enterCoroutine = null;
			exitCoroutine = null;
			inTransition = false;
		}

		// Each public StateEvent field of the driver calls <current state>_<field name>, if the component has it.
		void BindDriver()
		{
			foreach (var field in typeof(TDriver).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.FieldType != typeof(StateEvent)) continue;
				var ev = field.GetValue(Driver) as StateEvent;
				if (ev == null)
				{
					ev = new StateEvent();
					field.SetValue(Driver, ev);
				}
				string suffix = field.Name;
				ev.AddListener(() =>
				{
					if (!hasState || inTransition) return;
					CallState(state, suffix);
				});
			}
		}

		object CallState(TState s, string suffix)
		{
			var method = FindMethod(s.ToString() + "_" + suffix);
			if (method == null) return null;
			try
			{
				return method.Invoke(component, null);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		MethodInfo FindMethod(string name)
		{
			if (methodCache.TryGetValue(name, out var cached)) return cached;
			MethodInfo found = null;
			for (var t = component.GetType(); t != null && found == null; t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == 0)
					{
						found = m;
						break;
					}
				}
			}
			methodCache[name] = found;
			return found;
		}

		// Runs a state routine step by step (its yields go straight to the engine); it ends on its own
		// once the machine has changed state again, and reports when the routine finishes.
		sealed class RoutineRunner : IEnumerator
		{
			readonly StateMachine<TState, TDriver> machine;
			readonly int id;
			readonly IEnumerator inner;
			readonly Action onDone;

			public bool Finished { get; private set; }

			public RoutineRunner(StateMachine<TState, TDriver> machine, int id, IEnumerator inner, Action onDone)
			{
				this.machine = machine;
				this.id = id;
				this.inner = inner;
				this.onDone = onDone;
			}

			public object Current
			{
				get { return inner.Current; }
			}

			public bool MoveNext()
			{
				if (Finished) return false;
				if (machine.changeId != id)
				{
					Finished = true;
					return false;
				}
				if (inner.MoveNext())
				{
					if (machine.changeId == id) return true;
					Finished = true;
					return false;
				}
				Finished = true;
				if (machine.changeId == id) onDone();
				return false;
			}

			public void Reset()
			{
			}
		}
	}
}
