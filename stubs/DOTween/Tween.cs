// Stand-in for DOTween (DG.Tweening): Tween and Tweener, stepped each frame by the engine stand-in's FrameDriver.Tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public TweenCallback onComplete;

		internal float duration;
		internal float delay;
		internal float delayLeft;
		internal float position;
		internal int loops = 1;
		internal int completedLoops;
		internal Ease ease = Ease.OutQuad;
		internal bool isIndependentUpdate;
		internal bool autoKill = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal bool active = true;
		internal bool started;
		internal GameObject linkTarget;
		internal LinkBehaviour linkBehaviour = LinkBehaviour.KillOnDestroy;
		internal object target;

		internal Tween(float duration)
		{
			this.duration = duration;
			TweenManager.Add(this);
		}

		// Called once, when the tween first starts playing after its delay: captures the start values.
		internal abstract void Startup();

		// Applies the tween at eased progress e (0 = start, 1 = end).
		internal abstract void Apply(float e);

		internal float EasedAt(float linear)
		{
			return EaseMath.Evaluate(ease, linear);
		}

		internal bool ShouldDieByLink()
		{
			if (target is UnityEngine.Object o && o == null) return true;
			if (linkTarget is null) return false;
			if (linkTarget == null) return true;
			if (linkBehaviour == LinkBehaviour.KillOnDisable && !linkTarget.activeInHierarchy) return true;
			return false;
		}

		internal void Step()
		{
			if (!active) return;
			if (ShouldDieByLink())
			{
				DoKill(false);
				return;
			}
			if (!isPlaying || isComplete) return;

			// Only this delta is used. Neither DOTween's global timeScale nor a per-tween
			// timeScale is applied here, unlike DOTween.
			float dt = isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f) return;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			if (!started)
			{
				started = true;
				Startup();
			}

			position += dt;
			while (position >= duration)
			{
				if (loops >= 0 && completedLoops + 1 >= loops)
				{
					position = duration;
					completedLoops = Math.Max(loops, 1);
					isComplete = true;
					break;
				}
				completedLoops++;
				if (duration <= 0f)
				{
					position = 0f;
					break;
				}
				position -= duration;
			}

			Apply(isComplete ? EasedAt(1f) : EasedAt(duration > 0f ? position / duration : 1f));
			if (isComplete)
			{
				onComplete?.Invoke();
				if (autoKill) DoKill(false);
			}
		}

		internal void DoRestart()
		{
			if (!active) return;
			position = 0f;
			completedLoops = 0;
			isComplete = false;
			delayLeft = delay;
			isPlaying = true;
			if (started) Apply(EasedAt(0f));
		}

		internal void DoComplete()
		{
			if (!active || isComplete) return;
			if (loops < 0) return;
			if (!started)
			{
				started = true;
				Startup();
			}
			delayLeft = 0f;
			position = duration;
			completedLoops = Math.Max(loops, 1);
			isComplete = true;
			Apply(EasedAt(1f));
			onComplete?.Invoke();
			if (autoKill) DoKill(false);
		}

		internal void DoKill(bool complete)
		{
			if (!active) return;
			if (complete) DoComplete();
			active = false;
			isPlaying = false;
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener(float duration) : base(duration)
		{
		}
	}

	// A tweener between two values of T read and written through a getter and a setter.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly T endValue;
		T startValue;

		public ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
			: base(duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.lerp = lerp;
			this.target = target;
		}

		// DOVirtual: the start value is given, not read.
		public ValueTweener(T startValue, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
			: base(duration)
		{
			this.startValue = startValue;
			this.setter = setter;
			this.endValue = endValue;
			this.lerp = lerp;
		}

		internal override void Startup()
		{
			if (getter != null) startValue = getter();
		}

		internal override void Apply(float e)
		{
			setter(lerp(startValue, endValue, e));
		}
	}

	// Shakes a Vector3 around the value it had when the tween started, and puts it back at the end.
	internal sealed class ShakeTweener : Tweener
	{
		/// <summary>
		/// With a fixed seed, the shake offsets come out the same on every run of the program.
		/// </summary>
		static readonly System.Random random = new System.Random(12345);

		readonly Func<Vector3> getter;
		readonly Action<Vector3> setter;
		readonly Vector3 strength;
		readonly bool fadeOut;
		Vector3 origin;

		public ShakeTweener(Func<Vector3> getter, Action<Vector3> setter, float duration, Vector3 strength, bool fadeOut, object target)
			: base(duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.strength = strength;
			this.fadeOut = fadeOut;
			this.target = target;
			ease = Ease.Linear;
		}

		internal override void Startup()
		{
			origin = getter();
		}

		internal override void Apply(float e)
		{
			if (e >= 1f || isComplete)
			{
				setter(origin);
				return;
			}
			float k = fadeOut ? 1f - e : 1f;
			Vector3 dir = new Vector3(Rand(), Rand(), Rand());
			setter(new Vector3(
				origin.x + dir.x * strength.x * k,
				origin.y + dir.y * strength.y * k,
				origin.z + dir.z * strength.z * k));
		}

		static float Rand()
		{
			return (float)(random.NextDouble() * 2.0 - 1.0);
		}
	}

	internal static class TweenManager
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static bool subscribed;

		internal static void Add(Tween t)
		{
			if (!subscribed)
			{
				subscribed = true;
				FrameDriver.Tick += Update;
			}
			tweens.Add(t);
		}

		static void Update()
		{
			// Tweens made during this step (e.g. in an OnComplete) start on the next frame.
			var snapshot = tweens.ToArray();
			for (int i = 0; i < snapshot.Length; i++)
			{
				try
				{
					snapshot[i].Step();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
			tweens.RemoveAll(t => !t.active);
		}

		internal static int KillAll(bool complete, object target = null)
		{
			var snapshot = tweens.ToArray();
			int n = 0;
			foreach (var t in snapshot)
			{
				if (!t.active || (target != null && t.target != target)) continue;
				t.DoKill(complete);
				n++;
			}
			tweens.RemoveAll(t => !t.active);
			return n;
		}
	}
}
