using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Interpolation by DOTween's ease curves, for loops that move things by hand. t is clamped
	/// to 0..1; EaseOutBack overshoots end on the way and settles on it at t = 1.
	/// </summary>
	public static class Easings
	{
		public static float Ease(float from, float to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(t, ease);
		}

		public static Vector2 Ease(Vector2 from, Vector2 to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(t, ease);
		}

		public static Vector3 Ease(Vector3 from, Vector3 to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(t, ease);
		}

		public static Color Ease(Color from, Color to, float t, Ease ease)
		{
			return from + (to - from) * Evaluate(t, ease);
		}

		public static Vector3 EaseOutBack(Vector3 start, Vector3 end, float t)
		{
			return Ease(start, end, t, DG.Tweening.Ease.OutBack);
		}

		private static float Evaluate(float t, Ease ease)
		{
			return DOVirtual.EasedValue(0f, 1f, Mathf.Clamp01(t), ease);
		}
	}
}
