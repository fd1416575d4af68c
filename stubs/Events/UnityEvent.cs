// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners kept in a list and called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase {
	}

	public abstract class UnityEventBase<TDelegate> : UnityEventBase where TDelegate : Delegate {
		protected readonly List<TDelegate> listeners = new List<TDelegate>();

		public void AddListener(TDelegate call) {
			listeners.Add(call);
		}

		// A copy is iterated, so listeners may add or remove listeners while being called.
		protected TDelegate[] Snapshot() {
			return listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase<UnityAction> {
		public void Invoke() {
			foreach (var l in Snapshot()) {
				l();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> {
		public void Invoke(T0 arg0) {
			foreach (var l in Snapshot()) {
				l(arg0);
			}
		}
	}
}
