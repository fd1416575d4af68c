/*
 * Hides this canvas while CameraManager reports the UI camera as shown, and restores the enabled
 * state it had before. isHiding makes the state be saved only once per hide, so a canvas that was
 * already disabled stays disabled afterwards.
 */
using UnityEngine;

namespace Alvimex {
	public class OverlayCanvas : MonoBehaviour {
		private Canvas c;

		bool tmpEnabled;
		bool isHiding;

		private void Awake() {
			c = GetComponent<Canvas>();
		}

		private void Update() {
			if (!isHiding) {
				if (CameraManager.Inst.IsShownUICamera) {
					isHiding = true;
					tmpEnabled = c.enabled;
					c.enabled = false;
				}
			} else {
				if (!CameraManager.Inst.IsShownUICamera) {
					isHiding = false;
					c.enabled = tmpEnabled;
				}
			}
		}
	}
}
