/*
 * Makes its canvas group see-through every frame while a controller is in use and fully visible
 * otherwise; interactability and raycasts are not changed.
 */
using UnityEngine;

namespace Alvimex {
	public class MouseOnlyUI : MonoBehaviour {
		[SerializeField]
		private CanvasGroup canvasGroup;

		private void Update() {
			canvasGroup.alpha = InputManager.Inst.UsingController ? 0 : 1;
		}
	}
}
