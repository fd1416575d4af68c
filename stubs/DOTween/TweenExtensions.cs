// Stand-in for DOTween (DG.Tweening): the chained settings (SetEase, SetLink, OnComplete...) and controls (Kill, Restart, WaitForCompletion...).
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active) t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.active)
			{
				t.delay = delay;
				if (!t.started) t.delayLeft = delay;
			}
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			// Every loop restarts from the start value, as with DOTween's LoopType.Restart. This
			// stub has no overload that takes a LoopType.
			if (t != null && t.active) t.loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			if (t != null && t.active) t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
		{
			return t.SetLink(gameObject, LinkBehaviour.KillOnDestroy);
		}

		public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour) where T : Tween
		{
			if (t != null && t.active)
			{
				t.linkTarget = gameObject;
				t.linkBehaviour = behaviour;
			}
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onComplete = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active) t.isPlaying = false;
			return t;
		}

		public static void Restart(this Tween t)
		{
			// Restart here always replays the delay. DOTween's Restart takes an includeDelay
			// argument.
			if (t != null) t.DoRestart();
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null) t.DoKill(complete);
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new TweenCompletionWait(t);
		}
	}

	// Keeps a coroutine waiting while the tween is alive and not complete.
	internal sealed class TweenCompletionWait : CustomYieldInstruction
	{
		readonly Tween tween;

		public TweenCompletionWait(Tween tween)
		{
			this.tween = tween;
		}

		public override bool keepWaiting
		{
			get { return tween != null && tween.active && !tween.isComplete; }
		}
	}
}
