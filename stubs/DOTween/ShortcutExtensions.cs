// Stand-in for DOTween (DG.Tweening): the DO* shortcut tweens on Transform, RectTransform, CanvasGroup, Image, SpriteRenderer, AudioSource, Material and TMP text, and DOKill.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		internal static float LerpF(float a, float b, float t) { return a + (b - a) * t; }
		internal static Vector2 LerpV2(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
		internal static Color LerpC(Color a, Color b, float t) { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }

		static Color WithAlpha(Color c, float a) { c.a = a; return c; }

		// Transform

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			// The snapping argument is ignored in this stub, here and in the other Move and
			// AnchorPos shortcuts. In DOTween, true rounds the tweened values to whole numbers.
			return new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, LerpV3, target);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new ValueTweener<float>(() => target.position.x, v => { var p = target.position; p.x = v; target.position = p; }, endValue, duration, LerpF, target);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new ValueTweener<float>(() => target.position.y, v => { var p = target.position; p.y = v; target.position = p; }, endValue, duration, LerpF, target);
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new ValueTweener<float>(() => target.position.z, v => { var p = target.position; p.z = v; target.position = p; }, endValue, duration, LerpF, target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, LerpV3, target);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new ValueTweener<float>(() => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, LerpF, target);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, LerpV3, target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			// vibrato and randomness are ignored in this stub, which jitters to a new random
			// offset on each step. In DOTween, vibrato sets how much the shake vibrates and
			// randomness how random its directions are.
			return new ShakeTweener(() => target.localPosition, v => target.localPosition = v, duration, new Vector3(strength, strength, strength), fadeOut, target);
		}

		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			return new ShakeTweener(() => target.localScale, v => target.localScale = v, duration, new Vector3(strength, strength, strength), fadeOut, target);
		}

		// RectTransform

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return new ValueTweener<Vector2>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, LerpV2, target);
		}

		// Kills the tweens made by a shortcut on this component.
		public static int DOKill(this Component target, bool complete = false)
		{
			return TweenManager.KillAll(complete, target);
		}

		// Fades

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new ValueTweener<float>(() => target.alpha, v => target.alpha = v, endValue, duration, LerpF, target);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return new ValueTweener<float>(() => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, LerpF, target);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return new ValueTweener<float>(() => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration, LerpF, target);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			if (endValue < 0f) endValue = 0f;
			else if (endValue > 1f) endValue = 1f;
			return new ValueTweener<float>(() => target.volume, v => target.volume = v, endValue, duration, LerpF, target);
		}

		// Colours and material properties

		public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
		{
			return new ValueTweener<Color>(() => target.color, v => target.color = v, endValue, duration, LerpC, target);
		}

		public static Tweener DOColor(this Material target, Color endValue, int propertyID, float duration)
		{
			return new ValueTweener<Color>(() => target.GetColor(propertyID), v => target.SetColor(propertyID, v), endValue, duration, LerpC, target);
		}

		public static Tweener DOFloat(this Material target, float endValue, int propertyID, float duration)
		{
			return new ValueTweener<float>(() => target.GetFloat(propertyID), v => target.SetFloat(propertyID, v), endValue, duration, LerpF, target);
		}
	}
}
