// Stand-in for DOTween (DG.Tweening): DOVirtual (virtual tweens of a value handed to a callback, eased values) and the DOTween static class.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOVirtual
	{
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			return new ValueTweener<float>(from, v => onVirtualUpdate(v), to, duration, ShortcutExtensions.LerpF);
		}

		public static Tweener Color(UnityEngine.Color from, UnityEngine.Color to, float duration, TweenCallback<UnityEngine.Color> onVirtualUpdate)
		{
			return new ValueTweener<UnityEngine.Color>(from, v => onVirtualUpdate(v), to, duration, ShortcutExtensions.LerpC);
		}

		public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
		{
			return from + (to - from) * EaseMath.Evaluate(easeType, lifetimePercentage);
		}
	}

	public static class DOTween
	{
		public static void Init()
		{
		}

		public static int KillAll(bool complete = false)
		{
			return TweenManager.KillAll(complete);
		}
	}
}

namespace DG.Tweening.Core
{
	// Only imported by the game: the namespace exists.
	internal static class CoreNamespace
	{
	}
}

namespace DG.Tweening.Plugins.Options
{
	// Only imported by the game: the namespace exists.
	internal static class OptionsNamespace
	{
	}
}
