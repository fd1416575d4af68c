using DG.Tweening;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Banner shown on the HUD when a battle room is cleared. It fades in, stays a moment, fades
	/// out and destroys itself, so GUIManager makes a new one for the next room.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class BattleRoomEndCanvas : MonoBehaviour {
		[SerializeField]
		private float fadeDuration = 0.2f;
		[SerializeField]
		private float showDuration = 1.5f;

		private void Start() {
			var canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
			canvasGroup.DOFade(1f, fadeDuration).SetLink(gameObject);
			canvasGroup.DOFade(0f, fadeDuration).SetDelay(fadeDuration + showDuration).SetLink(gameObject)
				.OnComplete(() => Destroy(gameObject));
		}
	}
}
