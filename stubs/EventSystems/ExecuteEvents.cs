// Stand-in for UnityEngine.EventSystems (ExecuteEvents): calls a handler interface on the enabled components of a GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public static class ExecuteEvents {
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class {
			// Data of the wrong type gives null in this stub, unlike Unity, which throws an
			// ArgumentException.
			return data as T;
		}

		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
		public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
		public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);

		private static void GetEventList<T>(GameObject go, List<T> results) where T : class {
			results.Clear();
			if (go == null || !go.activeInHierarchy) {
				return;
			}
			foreach (var component in go.GetComponents<Component>()) {
				var handler = component as T;
				if (handler == null) {
					continue;
				}
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled) {
					continue;
				}
				results.Add(handler);
			}
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			var handlers = new List<IEventSystemHandler>();
			GetEventList(target, handlers);
			foreach (var handler in handlers) {
				if (handler is T typed) {
					try {
						functor(typed, eventData);
					} catch (System.Exception e) {
						Debug.LogException(e);
					}
				}
			}
			return handlers.Exists(h => h is T);
		}
	}
}
