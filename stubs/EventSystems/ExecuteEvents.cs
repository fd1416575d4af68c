// Stand-in for UnityEngine.EventSystems (ExecuteEvents): calls a handler interface on the enabled components of a GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public static class ExecuteEvents {
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class {
			return data as T;
		}

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);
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

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler {
			var handlers = new List<IEventSystemHandler>();
			GetEventList(go, handlers);
			return handlers.Exists(h => h is T);
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler {
			if (root == null) {
				return null;
			}
			Transform t = root.transform;
			while (t != null) {
				if (CanHandleEvent<T>(t.gameObject)) {
					return t.gameObject;
				}
				t = t.parent;
			}
			return null;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler {
			var handler = GetEventHandler<T>(root);
			if (handler != null) {
				Execute(handler, eventData, callbackFunction);
			}
			return handler;
		}
	}
}
