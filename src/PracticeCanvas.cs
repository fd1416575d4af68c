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

		private CanvasGroup canvasGroup;
		private Tween fade;

		private void Awake() {
			canvasGroup = GetComponent<CanvasGroup>();
		}

		public void Enter() {
			gameObject.SetActive(true);
			fade?.Kill();
			fade = canvasGroup.DOFade(1f, fadeDuration).SetLink(gameObject);
		}

		public void Leave() {
			fade?.Kill();
			fade = canvasGroup.DOFade(0f, fadeDuration).SetLink(gameObject).OnComplete(() => gameObject.SetActive(false));
		}
	}
}
