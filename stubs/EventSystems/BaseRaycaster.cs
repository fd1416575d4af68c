// Stand-in for UnityEngine.EventSystems (BaseRaycaster): nothing is drawn, so raycasts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public abstract class BaseRaycaster : UIBehaviour {
	}
}
