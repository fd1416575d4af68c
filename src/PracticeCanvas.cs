using DG.Tweening;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Practice area notice in Home, shown while the player is inside the area.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class PracticeCanvas : MonoBehaviour {
		[SerializeField]
		private float fadeDuration = 0.3f;

		private Tween fade;

		// Home calls Leave at its Start while the canvas may still be inactive (its Awake not run
		// yet), so the group is looked up on use.
		public void Enter() {
			gameObject.SetActive(true);
			fade?.Kill();
			fade = GetComponent<CanvasGroup>().DOFade(1f, fadeDuration).SetLink(gameObject);
		}

		public void Leave() {
			fade?.Kill();
			fade = GetComponent<CanvasGroup>().DOFade(0f, fadeDuration).SetLink(gameObject).OnComplete(() => gameObject.SetActive(false));
		}
	}
}
