// Stand-in for UnityEngine (engine core): MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awakeCalled;
		internal bool enableCalled;
		internal bool startCalled;
		internal bool startQueued;
		internal bool destroyHandled;
		internal long sequence;
		internal readonly List<Coroutine> runningCoroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (isDestroyed || owner is null || !owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			runningCoroutines.Add(co);
			FrameDriver.StartRoutine(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in runningCoroutines.ToArray()) co.Stop();
		}
	}
}
