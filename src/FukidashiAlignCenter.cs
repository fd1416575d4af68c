using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Centred bubble with a title and a line of text, made once by its owner under the floating
	/// object canvas and reused. It follows a world point on screen until Finish.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class FukidashiAlignCenter : MonoBehaviour {
		[SerializeField]
		private TextMeshProUGUI titleText;
		[SerializeField]
		private TextMeshProUGUI explainText;
		[SerializeField]
		private Vector3 screenOffset;
		[SerializeField]
		private float fadeDuration = 0.15f;

		private CanvasGroup canvasGroup;
		private Tween fade;
		private Transform target;

		public bool IsFinished { get; private set; } = true;

		private void Awake() {
			canvasGroup = GetComponent<CanvasGroup>();
		}

		/// <summary>
		/// title is shown as given; text may be a word id.
		/// </summary>
		public void ShowCenter(Transform target, string title, string text) {
			this.target = target;
			titleText.text = title;
			explainText.text = LangManager.Inst.GetWord(text);
			IsFinished = false;
			gameObject.SetActive(true);
			fade?.Kill();
			fade = canvasGroup.DOFade(1f, fadeDuration).SetLink(gameObject);
			Follow();
		}

		public void Finish(bool immediate = false) {
			IsFinished = true;
			fade?.Kill();
			if (immediate) {
				canvasGroup.alpha = 0f;
				gameObject.SetActive(false);
			} else {
				fade = canvasGroup.DOFade(0f, fadeDuration).SetLink(gameObject).OnComplete(() => gameObject.SetActive(false));
			}
		}

		private void LateUpdate() {
			Follow();
		}

		private void Follow() {
			if (target == null) {
				return;
			}
			transform.position = CameraManager.Inst.Camera.WorldToScreenPoint(target.position) + screenOffset;
		}
	}
}
