/*
 * Draws a non-negative integer with digit sprites and can fade the whole number in and out.
 * Refresh fills the images from the ones digit upward and hides the ones it does not need. When
 * needTweener is set, Awake builds reusable fade tweens that FadeIn and FadeOut replay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	public class SpriteNumber : MonoBehaviour {
		[SerializeField]
		private Image[] numImgs;
		[SerializeField]
		private RectTransform[] numRects;
		[SerializeField]
		private Sprite[] sprites;
		[SerializeField]
		private float fadeDuration;
		[SerializeField]
		private CanvasGroup canvasGroup;
		[SerializeField]
		private bool needTweener;

		/// <summary>
		/// Horizontal distance between digits.
		/// </summary>
		public float width = 31f;

		private Tweener fadeIn;
		private Tweener fadeOut;
		private RectTransform rect;

		private void Awake() {
			rect = GetComponent<RectTransform>();

			if (needTweener) {
				// SetAutoKill(false) keeps both tweens alive after they finish so Restart can play
				// them again; they exist only when needTweener is set.
				fadeIn = canvasGroup.DOFade(1f, fadeDuration).SetLink(gameObject).SetAutoKill(false).Pause();
				fadeOut = canvasGroup.DOFade(0f, fadeDuration).SetLink(gameObject).SetAutoKill(false).Pause();
			}
		}

		public void Refresh(int value) {
			// Negative values are shown as their magnitude, without a sign.
			value = Mathf.Abs(value);
			int digit = Utils.Get3Digit(value);

			// numImgs[0] holds the ones digit and is placed furthest right. With 47 and digit 2,
			// image 0 shows 7 at x = 31 and image 1 shows 4 at x = 0.
			for (int i = 0; i < digit; i++) {
				numImgs[i].sprite = sprites[value % 10];
				numImgs[i].color = Color.white;
				numRects[i].SetAnchoredPositionX(width * (digit - i - 1));
				value /= 10;
			}

			// Unused images are hidden with a clear color rather than deactivated.
			for (int i = digit; i < numImgs.Length; i++) {
				numImgs[i].color = Color.clear;
			}
		}

		public void SetX(float x) {
			rect.SetAnchoredPositionX(x);
		}

		public void FadeIn() {
			fadeIn.Restart();
		}

		public void FadeOut() {
			fadeOut.Restart();
		}
	}
}
