using DG.Tweening;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// One line of operation help on the HUD, e.g. what to press in an event room.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class OperationTextCanvas : MonoBehaviour {
		[SerializeField]
		private LocalizeTextMeshPro textMesh;
		[SerializeField]
		private float fadeDuration = 0.2f;

		private CanvasGroup canvasGroup;
		private Tween fade;

		private void Awake() {
			canvasGroup = GetComponent<CanvasGroup>();
		}

		public void ShowText(string text) {
			textMesh.text = text;
			gameObject.SetActive(true);
			fade?.Kill();
			fade = canvasGroup.DOFade(1f, fadeDuration).SetLink(gameObject);
		}

		public void Hide() {
			fade?.Kill();
			fade = canvasGroup.DOFade(0f, fadeDuration).SetLink(gameObject).OnComplete(() => gameObject.SetActive(false));
		}
	}
}
