using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// One speech bubble, made by FukidashiPoint for each message. The text is written a letter at
	/// a time unless it is written all at once. Then the bubble waits for the OK input, for its
	/// duration, or (with no duration) until Finish is called.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class Fukidashi : MonoBehaviour {
		[SerializeField]
		private TextMeshProUGUI titleText;
		[SerializeField]
		private TextMeshProUGUI bodyText;
		[SerializeField]
		private float charInterval = 0.04f;
		[SerializeField]
		private float fadeDuration = 0.15f;

		private CanvasGroup canvasGroup;
		private Tween fade;
		private Coroutine playing;
		private Action onComplete;

		public bool IsFinished { get; private set; }

		private void Awake() {
			canvasGroup = GetComponent<CanvasGroup>();
		}

		public void Show(string text, float duration, bool writeAllAtOnce, bool waitInput, Action onComplete) {
			this.onComplete = onComplete;
			IsFinished = false;
			canvasGroup.alpha = 0f;
			fade = canvasGroup.DOFade(1f, fadeDuration).SetLink(gameObject);
			playing = StartCoroutine(Play(text, duration, writeAllAtOnce, waitInput));
		}

		/// <summary>
		/// Item bubbles have a title line in the colour of the item's rarity.
		/// </summary>
		public void SetTitle(string title, Color color) {
			titleText.text = title;
			titleText.color = color;
		}

		private IEnumerator Play(string text, float duration, bool writeAllAtOnce, bool waitInput) {
			bodyText.text = text;
			int length = CountVisible(text);
			if (!writeAllAtOnce) {
				// The OK input while writing shows the rest of the text at once.
				float time = 0f;
				int shown = 0;
				bodyText.maxVisibleCharacters = 0;
				while (shown < length) {
					yield return null;
					if (waitInput && InputManager.Inst.IsOK()) {
						break;
					}
					time += Time.deltaTime;
					shown = Mathf.Min(length, (int)(time / charInterval));
					bodyText.maxVisibleCharacters = shown;
				}
			}
			bodyText.maxVisibleCharacters = length;

			if (waitInput) {
				// One frame passes first, so the press that finished the writing does not also
				// close the bubble.
				yield return null;
				yield return new WaitUntil(() => InputManager.Inst.IsOK());
			} else if (duration > 0f) {
				yield return new WaitForSeconds(duration);
			} else {
				yield break;
			}

			playing = null;
			Finish();
			onComplete?.Invoke();
		}

		/// <summary>
		/// Closes the bubble without calling its onComplete; immediate removes it at once instead
		/// of after the fade.
		/// </summary>
		public void Finish(bool immediate = false) {
			if (IsFinished && !immediate) {
				return;
			}
			IsFinished = true;
			if (playing != null) {
				StopCoroutine(playing);
				playing = null;
			}
			fade?.Kill();
			if (immediate) {
				Destroy(gameObject);
			} else {
				fade = canvasGroup.DOFade(0f, fadeDuration).SetLink(gameObject).OnComplete(() => Destroy(gameObject));
			}
		}

		/// <summary>
		/// Letters outside rich text tags, e.g. "&lt;color=red&gt;12&lt;/color&gt;" has 2.
		/// </summary>
		private static int CountVisible(string text) {
			int count = 0;
			bool inTag = false;
			foreach (var c in text) {
				if (c == '<') {
					inTag = true;
				} else if (c == '>' && inTag) {
					inTag = false;
				} else if (!inTag) {
					count++;
				}
			}
			return count;
		}
	}
}
