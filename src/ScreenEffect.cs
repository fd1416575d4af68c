/*
 * Tints a full-screen UI image to flash, fade to a colour, or fade back to clear. The coroutines
 * run on unscaled time, so the effects work while the game is paused. Each start stops the
 * coroutine stored in coroutine, so only one effect runs at a time. nowColor tracks the last
 * colour written, so the next fade can start where the previous effect stopped, and the optional
 * callback runs when an effect ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Alvimex
{
	public class ScreenEffect : SingletonMonoBehaviour<ScreenEffect>
	{
		[SerializeField] private Image image;

		// Flash関連
		private Color nowColor;
		private Color fromColor;
		private Color toColor;

		private Coroutine coroutine;

		protected override void Awake()
		{
			base.Awake();
			nowColor = Color.clear;
		}

		// 画面エフェクト（フラッシュ）
		public Coroutine Flash(float from, float interval, float to, Color color, UnityAction callback = null)
		{
			this.StopCoroutineNullOK(coroutine);
			coroutine = StartCoroutine(_Flash(from, interval, to, color, callback));
			return coroutine;
		}

		private IEnumerator _Flash(float from, float interval, float to, Color color, UnityAction callback = null)
		{
			float time = 0;
			nowColor = color;

			// The given alpha is the peak: the image fades in from 0 over from seconds, holds for
			// interval, then fades out over to seconds. For example, from 0.1, interval 0 and to
			// 0.5 gives a quick flash that clears in half a second.
			float alpha = color.a;

			while (time <= from)
			{
				nowColor.a = Mathf.Lerp(0f, alpha, time / from);
				image.color = nowColor;
				time += Time.unscaledDeltaTime;
				yield return null;
			}

			yield return new WaitForSecondsRealtime(interval);

			time = 0;
			while (time <= to)
			{
				nowColor.a = Mathf.Lerp(alpha, 0f, time / to);
				image.color = nowColor;
				time += Time.unscaledDeltaTime;
				yield return null;
			}
			nowColor.a = 0f;
			image.color = nowColor;

			callback?.Invoke();
		}

		// 画面エフェクト（フェードアウト）
		public Coroutine Fade(Color color, float interval, UnityAction callback = null)
		{
			toColor = color;
			fromColor = nowColor;

			this.StopCoroutineNullOK(coroutine);
			coroutine = StartCoroutine(Changing(interval, true, callback));

			return coroutine;
		}

		public Coroutine FadeOut(float interval, UnityAction callback = null, bool isNowColorUse = false)
		{
			if (!isNowColorUse)
			{
				// Unless told to keep the current tint, the fade starts from clear and goes from
				// transparent to black.
				nowColor = Color.clear;
			}

			return Fade(Color.black, interval, callback);
		}

		// 画面エフェクト解除
		public Coroutine FadeReset(float interval, UnityAction callback = null)
		{
			fromColor = nowColor;
			toColor = nowColor;
			toColor.a = 0;

			this.StopCoroutineNullOK(coroutine);
			coroutine = StartCoroutine(Changing(interval, true, callback));

			return coroutine;
		}

		// 色を少しずつ変化させる
		private IEnumerator Changing(float interval, bool isAlphaOnly, UnityAction callback)
		{
			float time = 0;
			while (time <= interval)
			{
				float t = time / interval;
				if (!isAlphaOnly)
				{
					nowColor.r = Mathf.Lerp(fromColor.r, toColor.r, t);
					nowColor.g = Mathf.Lerp(fromColor.g, toColor.g, t);
					nowColor.b = Mathf.Lerp(fromColor.b, toColor.b, t);
				}
				nowColor.a = Mathf.Lerp(fromColor.a, toColor.a, t);
				image.color = nowColor;
				time += Time.unscaledDeltaTime;
				yield return null;
			}

			nowColor = toColor;
			image.color = nowColor;

			callback?.Invoke();
		}

		public void SetColor(Color c)
		{
			nowColor = image.color = c;
		}

		public void ResetParam()
		{
			this.StopCoroutineNullOK(coroutine);
			image.color = Color.clear;
		}

		public bool IsFading()
		{
			return image.color.a != 0f;
		}
	}
}
