using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Interpolation by DOTween's ease curves, for loops that move things by hand. t is clamped
	/// to 0..1 except in EaseOutBack, whose overshoot is the point.
	/// </summary>
	public static class Easings
	{
		private const float backOvershoot = 1.70158f;

		public static float Ease(float from, float to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(Mathf.Clamp01(t), ease);
		}

		public static Vector2 Ease(Vector2 from, Vector2 to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(Mathf.Clamp01(t), ease);
		}

		public static Vector3 Ease(Vector3 from, Vector3 to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(Mathf.Clamp01(t), ease);
		}

		public static Color Ease(Color from, Color to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(Mathf.Clamp01(t), ease);
		}

		/// <summary>
		/// Goes past end and settles back on it at t = 1.
		/// </summary>
		public static Vector3 EaseOutBack(Vector3 start, Vector3 end, float t)
		{
			return start + (end - start) * Evaluate(Mathf.Clamp01(t), DG.Tweening.Ease.OutBack);
		}

		/// <summary>
		/// The eased ratio for t in 0..1. Eases without a curve here are linear.
		/// </summary>
		public static float Evaluate(float t, Ease ease)
		{
			switch (ease)
			{
				case DG.Tweening.Ease.InSine:
					return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case DG.Tweening.Ease.OutSine:
					return Mathf.Sin(t * Mathf.PI / 2f);
				case DG.Tweening.Ease.InOutSine:
					return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case DG.Tweening.Ease.OutQuad:
					return 1f - (1f - t) * (1f - t);
				case DG.Tweening.Ease.InCubic:
					return t * t * t;
				case DG.Tweening.Ease.OutCubic:
					return 1f - Mathf.Pow(1f - t, 3f);
				case DG.Tweening.Ease.InOutCubic:
					return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
				case DG.Tweening.Ease.OutBack:
				{
					float c3 = backOvershoot + 1f;
					return 1f + c3 * Mathf.Pow(t - 1f, 3f) + backOvershoot * Mathf.Pow(t - 1f, 2f);
				}
				case DG.Tweening.Ease.OutBounce:
					return OutBounce(t);
				default:
					return t;
			}
		}

		private static float OutBounce(float t)
		{
			const float n1 = 7.5625f;
			const float d1 = 2.75f;
			if (t < 1f / d1)
			{
				return n1 * t * t;
			}
			if (t < 2f / d1)
			{
				t -= 1.5f / d1;
				return n1 * t * t + 0.75f;
			}
			if (t < 2.5f / d1)
			{
				t -= 2.25f / d1;
				return n1 * t * t + 0.9375f;
			}
			t -= 2.625f / d1;
			return n1 * t * t + 0.984375f;
		}
	}
}
