using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// ScrollRect whose wheel and drag input can be locked while the content is scrolled from
	/// code.
	/// </summary>
	public class KdScrollRect : ScrollRect {
		public bool IsScrollLock { get; set; }

		public override void OnScroll(PointerEventData data) {
			if (IsScrollLock) {
				return;
			}
			base.OnScroll(data);
		}

		public override void OnBeginDrag(PointerEventData eventData) {
			if (IsScrollLock) {
				return;
			}
			base.OnBeginDrag(eventData);
		}

		public override void OnDrag(PointerEventData eventData) {
			if (IsScrollLock) {
				return;
			}
			base.OnDrag(eventData);
		}

		public override void OnEndDrag(PointerEventData eventData) {
			if (IsScrollLock) {
				return;
			}
			base.OnEndDrag(eventData);
		}
	}
}
