// Stand-in for DOTween (DG.Tweening): the Ease, LinkBehaviour enums, the callback delegates and the easing maths.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// This stub keeps only some of DOTween's eases, so their numeric values differ from the real
	/// enum, where InQuad comes before OutQuad.
	/// </summary>
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		OutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		OutBack,
		OutBounce
	}

	public enum LinkBehaviour
	{
		KillOnDisable,
		KillOnDestroy
	}

	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	internal static class EaseMath
	{
		// Maps a linear 0..1 progress to the eased progress (OutBack overshoots past 1).
		public static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2.0);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2.0);
				case Ease.InOutSine:
					return (float)(-(Math.Cos(Math.PI * t) - 1.0) / 2.0);
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
				{
					float u = 1f - t;
					return 1f - u * u * u;
				}
				case Ease.InOutCubic:
				{
					if (t < 0.5f) return 4f * t * t * t;
					float u = -2f * t + 2f;
					return 1f - u * u * u / 2f;
				}
				case Ease.OutBack:
				{
					const float s = 1.70158f;
					float u = t - 1f;
					return 1f + (s + 1f) * u * u * u + s * u * u;
				}
				case Ease.OutBounce:
					return Bounce(t);
				case Ease.OutQuad:
				case Ease.Unset:
				default:
				{
					float u = 1f - t;
					return 1f - u * u;
				}
			}
		}

		static float Bounce(float t)
		{
			const float n = 7.5625f;
			const float d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return n * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return n * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
