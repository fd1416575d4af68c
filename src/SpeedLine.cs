using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Full-screen speed lines. Play fades them in to maxAlpha, keeps them and fades them out by
	/// the end of the duration; Stop fades them out at once. Scaled time, so they freeze in a
	/// pause.
	/// </summary>
	public class SpeedLine : MonoBehaviour {
		[SerializeField]
		private Image image;
		[SerializeField]
		private float fadeDuration = 0.2f;

		private Coroutine playing;

		public void Play(float duration, float maxAlpha, Color color) {
			gameObject.SetActive(true);
			this.StopCoroutineNullOK(playing);
			playing = StartCoroutine(PlayCoroutine(duration, maxAlpha, color));
		}

		public void Stop() {
			if (!gameObject.activeInHierarchy) {
				return;
			}
			this.StopCoroutineNullOK(playing);
			playing = StartCoroutine(Fade(image.color.a, 0f, fadeDuration));
		}

		private IEnumerator PlayCoroutine(float duration, float maxAlpha, Color color) {
			color.a = 0f;
			image.color = color;
			// A duration shorter than both fades shares it between them.
			float fade = Mathf.Min(fadeDuration, duration / 2f);
			yield return Fade(0f, maxAlpha, fade);
			yield return new WaitForSeconds(duration - fade * 2f);
			yield return Fade(maxAlpha, 0f, fade);
			playing = null;
		}

		/// <summary>
		/// The lines are turned off when they reach alpha 0.
		/// </summary>
		private IEnumerator Fade(float from, float to, float duration) {
			float time = 0f;
			var color = image.color;
			while (time < duration) {
				time += Time.deltaTime;
				color.a = Mathf.Lerp(from, to, time / duration);
				image.color = color;
				yield return null;
			}
			color.a = to;
			image.color = color;
			if (to == 0f) {
				gameObject.SetActive(false);
			}
		}
	}
}
