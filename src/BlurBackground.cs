using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Full-screen blurred capture behind a menu, made from the common "BlurBackground" asset.
	/// SelectableMenu shows it once the camera capture is ready. The fades run in unscaled time, so
	/// they also work while the game is paused.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class BlurBackground : MonoBehaviour {
		[SerializeField]
		private Image image;
		[SerializeField]
		private float fadeDuration = 0.2f;

		private CanvasGroup canvasGroup;
		private Tween fade;

		private void Awake() {
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
		}

		public void Show() {
			gameObject.SetActive(true);
			fade?.Kill();
			fade = canvasGroup.DOFade(1f, fadeDuration).SetUpdate(true).SetLink(gameObject);
		}

		/// <summary>
		/// The object is turned off at the end of the fade, so a hidden blur costs nothing.
		/// </summary>
		public void Hide() {
			fade?.Kill();
			fade = canvasGroup.DOFade(0f, fadeDuration).SetUpdate(true).SetLink(gameObject)
				.OnComplete(() => gameObject.SetActive(false));
		}

		public void SetColor(Color color) {
			image.color = color;
		}
	}
}
