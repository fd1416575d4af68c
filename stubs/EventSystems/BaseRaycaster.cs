// Stand-in for UnityEngine.EventSystems (BaseRaycaster): nothing is drawn, so raycasts find nothing.

namespace UnityEngine.EventSystems {
	public abstract class BaseRaycaster : UIBehaviour {
	}
}
