// Stand-in for UnityEngine.EventSystems (BaseRaycaster): nothing is drawn, so raycasts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public abstract class BaseRaycaster : UIBehaviour {
		public abstract Camera eventCamera { get; }

		public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}
