// Stand-in for UnityEngine (engine core): coroutine and yield types, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// Unlike the engine, CustomYieldInstruction is also a YieldInstruction here, so stand-ins whose
	// API returns YieldInstruction can hand back a WaitUntil or similar.
	public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float waitUntil = -1f;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < waitUntil;
				if (!wait) waitUntil = -1f;
				return wait;
			}
		}

		public override void Reset() { waitUntil = -1f; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { None, NextFrame, Seconds, FixedUpdate, EndOfFrame, Routine, Async }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool IsFinished;
		internal WaitKind kind;
		private int yieldFrame;
		private double resumeTime;
		private Coroutine waitRoutine;
		private AsyncOperation waitAsync;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			Root = routine;
			stack.Push(routine);
			string typeName = routine.GetType().Name;
			int a = typeName.IndexOf('<'), b = typeName.IndexOf('>');
			MethodName = a >= 0 && b > a ? typeName.Substring(a + 1, b - a - 1) : typeName;
		}

		internal void Stop()
		{
			if (IsFinished) return;
			IsFinished = true;
			stack.Clear();
			owner.runningCoroutines.Remove(this);
		}

		internal bool Ready(WaitKind phase)
		{
			if (IsFinished) return false;
			switch (kind)
			{
				case WaitKind.NextFrame:
					return phase == WaitKind.NextFrame && Time.frameCount > yieldFrame;
				case WaitKind.Seconds:
					return phase == WaitKind.NextFrame && Time.frameCount > yieldFrame && Time.timeAsDouble >= resumeTime;
				case WaitKind.Routine:
					return phase == WaitKind.NextFrame && Time.frameCount > yieldFrame && (waitRoutine == null || waitRoutine.IsFinished);
				case WaitKind.Async:
					return phase == WaitKind.NextFrame && Time.frameCount > yieldFrame && waitAsync.isDone;
				case WaitKind.FixedUpdate:
					return phase == WaitKind.FixedUpdate;
				case WaitKind.EndOfFrame:
					return phase == WaitKind.EndOfFrame;
			}
			return false;
		}

		internal void Advance()
		{
			while (!IsFinished)
			{
				if (stack.Count == 0)
				{
					Stop();
					return;
				}
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, owner);
					Stop();
					return;
				}
				if (IsFinished) return;
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				yieldFrame = Time.frameCount;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (y is WaitForSeconds wfs)
				{
					kind = WaitKind.Seconds;
					resumeTime = Time.timeAsDouble + wfs.seconds;
				}
				else if (y is WaitForFixedUpdate) kind = WaitKind.FixedUpdate;
				else if (y is WaitForEndOfFrame) kind = WaitKind.EndOfFrame;
				else if (y is Coroutine co)
				{
					kind = WaitKind.Routine;
					waitRoutine = co;
				}
				else if (y is AsyncOperation op)
				{
					kind = WaitKind.Async;
					waitAsync = op;
				}
				else kind = WaitKind.NextFrame;
				return;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private Action<AsyncOperation> completedHandlers;
		internal int createdFrame;

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		/// <summary>
		/// This class's FrameUpdate never reads it; in Unity a scene load with this set to false
		/// stops at progress 0.9 until it is set to true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		internal AsyncOperation()
		{
			createdFrame = Time.frameCount;
			FrameDriver.AddOperation(this);
		}

		// Called by the frame driver at the start of each frame until the operation is done.
		internal virtual void FrameUpdate()
		{
			// Completes on the first frame after the one it was created in, unlike Unity, where an
			// operation finishes when its actual load or work does.
			if (Time.frameCount > createdFrame) Complete();
		}

		internal void Complete()
		{
			if (isDone) return;
			progress = 1f;
			isDone = true;
			Action<AsyncOperation> h = completedHandlers;
			completedHandlers = null;
			if (h == null) return;
			try
			{
				h(this);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
