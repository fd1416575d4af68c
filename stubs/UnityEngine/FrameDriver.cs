// Stand-in for UnityEngine (engine core): the player loop. Stand-in only: FrameDriver.Step/Reset/Tick run frames for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class FrameDriver
	{
		// Raised once per frame after Update and the coroutines, before LateUpdate.
		public static event Action Tick;

		private static readonly List<GameObject> gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static bool behavioursDirty;
		private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		private static long sequenceCounter;
		internal static int suppressLifecycle;

		// ---- frame ----
		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			ProcessOperations();
			RunPendingStarts();
			RunFixedUpdates();
			RunPendingStarts();
			CallAll("Update", h => h.Update);
			ResumeCoroutines(Coroutine.WaitKind.NextFrame);
			RaiseTick();
			CallAll("LateUpdate", h => h.LateUpdate);
			ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
			// Deferred destroys run last here, after LateUpdate and the end-of-frame coroutines,
			// whereas Unity carries them out once the Update loop ends and before rendering.
			ProcessDestroys(false);
		}

		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (go.isDestroyed || go.transformRef.parentRef != null || go.isAssetRoot) continue;
				DestroyNow(go);
			}
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.isDestroyed && !go.IsAsset) DestroyNow(go);
			}
			foreach (Coroutine co in coroutines.ToArray()) co.Stop();
			coroutines.Clear();
			pendingStart.Clear();
			// Asset loads still pending finish (an engine load always does); scene loads are dropped.
			foreach (AsyncOperation op in operations) if (op is ResourceRequest) op.Complete();
			operations.Clear();
			pendingDestroy.Clear();
			suppressLifecycle = 0;
			Time.ResetTime();
			SceneManager.ResetState();
			Application.ResetState();
		}

		private static void RaiseTick()
		{
			Action tick = Tick;
			if (tick == null) return;
			foreach (Action a in tick.GetInvocationList())
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		private static void RunFixedUpdates()
		{
			if (Time.fixedDeltaTime <= 0f) return;
			int steps = 0;
			while (Time.fixedTimeAsDouble + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-6)
			{
				// After 50 fixed steps in one frame, the fixed clock jumps to the frame time and
				// the remaining steps are dropped; Unity limits catch-up through
				// Time.maximumDeltaTime instead.
				if (++steps > 50)
				{
					Time.SkipFixedTo(Time.timeAsDouble);
					break;
				}
				Time.BeginFixedStep();
				try
				{
					CallAll("FixedUpdate", h => h.FixedUpdate);
					ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
				}
				finally
				{
					Time.EndFixedStep();
				}
			}
		}

		private static void ProcessOperations()
		{
			foreach (AsyncOperation op in operations.ToArray())
			{
				try
				{
					op.FrameUpdate();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			operations.RemoveAll(o => o.isDone);
		}

		internal static void AddOperation(AsyncOperation op)
		{
			operations.Add(op);
		}

		// ---- registry ----
		internal static void RegisterGameObject(GameObject go)
		{
			gameObjects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.isDestroyed && !go.IsAsset) yield return go;
			}
		}

		internal static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
		{
			foreach (Object o in FindAll(typeof(T), includeInactive)) yield return (T)o;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (GameObject go in LiveGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go))
				{
					yield return go;
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		// ---- lifecycle ----
		private static int OrderOf(MonoBehaviour mb)
		{
			return Hooks.For(mb.GetType()).Order;
		}

		private static void SortByOrder(List<MonoBehaviour> list)
		{
			List<KeyValuePair<int, int>> keys = new List<KeyValuePair<int, int>>();
			MonoBehaviour[] copy = list.ToArray();
			for (int i = 0; i < copy.Length; i++) keys.Add(new KeyValuePair<int, int>(OrderOf(copy[i]), i));
			keys.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : a.Value.CompareTo(b.Value));
			list.Clear();
			foreach (KeyValuePair<int, int> k in keys) list.Add(copy[k.Value]);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			mb.sequence = ++sequenceCounter;
			behaviours.Add(mb);
			behavioursDirty = true;
			if (suppressLifecycle > 0 || c.owner.IsAsset || !c.owner.activeInHierarchy) return;
			AwakeAndEnable(new List<MonoBehaviour> { mb });
		}

		internal static void ActivateHierarchy(GameObject root)
		{
			if (suppressLifecycle > 0) return;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectActive(root, list);
			AwakeAndEnable(list);
		}

		internal static void ActivateRoots(GameObject[] roots)
		{
			if (suppressLifecycle > 0) return;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in roots) if (!go.IsAsset) CollectActive(go, list);
			AwakeAndEnable(list);
		}

		private static void CollectActive(GameObject go, List<MonoBehaviour> list)
		{
			if (!go.active || go.isDestroyed) return;
			foreach (Component c in go.components) if (c is MonoBehaviour mb && !mb.isDestroyed) list.Add(mb);
			foreach (Transform child in go.transformRef.children.ToArray()) CollectActive(child.owner, list);
		}

		private static void AwakeAndEnable(List<MonoBehaviour> list)
		{
			SortByOrder(list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.awakeCalled || mb.isDestroyed || !mb.owner.activeInHierarchy) continue;
				mb.awakeCalled = true;
				CallHook(mb, Hooks.For(mb.GetType()).Awake);
			}
			// Every Awake in the batch has run before any OnEnable here, whereas Unity calls each
			// script's OnEnable straight after that script's own Awake.
			foreach (MonoBehaviour mb in list)
			{
				if (!mb.awakeCalled || mb.enableCalled || mb.isDestroyed || !mb.enabledFlag || !mb.owner.activeInHierarchy) continue;
				Enable(mb);
			}
		}

		private static void Enable(MonoBehaviour mb)
		{
			mb.enableCalled = true;
			CallHook(mb, Hooks.For(mb.GetType()).OnEnable);
			if (!mb.startCalled && !mb.startQueued)
			{
				mb.startQueued = true;
				pendingStart.Add(mb);
			}
		}

		private static void Disable(MonoBehaviour mb)
		{
			mb.enableCalled = false;
			CallHook(mb, Hooks.For(mb.GetType()).OnDisable);
		}

		internal static void DeactivateHierarchy(GameObject root)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectAll(root, list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.owner.activeInHierarchy) continue;
				mb.StopAllCoroutines();
				if (mb.enableCalled && !mb.isDestroyed) Disable(mb);
			}
		}

		private static void CollectAll(GameObject go, List<MonoBehaviour> list)
		{
			foreach (Component c in go.components) if (c is MonoBehaviour mb && !mb.isDestroyed) list.Add(mb);
			foreach (Transform child in go.transformRef.children.ToArray()) CollectAll(child.owner, list);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || suppressLifecycle > 0 || mb.owner.IsAsset || !mb.owner.activeInHierarchy) return;
			if (mb.enabledFlag && !mb.enableCalled)
			{
				if (!mb.awakeCalled)
				{
					mb.awakeCalled = true;
					CallHook(mb, Hooks.For(mb.GetType()).Awake);
					if (!mb.enabledFlag || mb.isDestroyed || !mb.owner.activeInHierarchy) return;
				}
				Enable(mb);
			}
			else if (!mb.enabledFlag && mb.enableCalled)
			{
				Disable(mb);
			}
		}

		// Re-runs activation for a hierarchy that was built with lifecycle suppressed (Instantiate, scene build).
		internal static void FinishBuild(GameObject root)
		{
			if (suppressLifecycle > 0 || root.IsAsset || !root.activeInHierarchy) return;
			ActivateHierarchy(root);
		}

		private static void RunPendingStarts()
		{
			int guard = 0;
			while (pendingStart.Count > 0 && guard++ < 1000)
			{
				List<MonoBehaviour> batch = new List<MonoBehaviour>(pendingStart);
				pendingStart.Clear();
				SortByOrder(batch);
				foreach (MonoBehaviour mb in batch)
				{
					mb.startQueued = false;
					if (mb.startCalled || mb.isDestroyed || !mb.isActiveAndEnabled || mb.owner.IsAsset) continue;
					mb.startCalled = true;
					object result = CallHook(mb, Hooks.For(mb.GetType()).Start);
					if (result is IEnumerator routine) mb.StartCoroutine(routine);
				}
			}
		}

		private static void CallAll(string name, Func<Hooks, MethodInfo> pick)
		{
			if (behavioursDirty)
			{
				behaviours.RemoveAll(b => b.isDestroyed);
				SortByOrder(behaviours);
				behavioursDirty = false;
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				MethodInfo m = pick(Hooks.For(mb.GetType()));
				if (m == null || !mb.startCalled || mb.isDestroyed || !mb.enabledFlag) continue;
				if (!mb.owner.activeInHierarchy || mb.owner.IsAsset) continue;
				CallHook(mb, m);
			}
		}

		private static void ResumeCoroutines(Coroutine.WaitKind phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.Ready(phase)) co.Advance();
			}
			coroutines.RemoveAll(c => c.IsFinished);
		}

		internal static void StartRoutine(Coroutine co)
		{
			coroutines.Add(co);
			co.Advance();
		}

		// ---- calls ----
		internal static object CallHook(Object target, MethodInfo m)
		{
			if (m == null) return null;
			try
			{
				return m.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		internal static bool CallMessage(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo m = Hooks.Find(mb.GetType(), methodName, value == null);
			if (m == null && value == null) m = Hooks.Find(mb.GetType(), methodName, false);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value };
			object result = null;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb);
			}
			if (result is IEnumerator routine && !mb.isDestroyed) mb.StartCoroutine(routine);
			return true;
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t <= 0f)
			{
				if (obj.destroyPending) return;
				obj.destroyPending = true;
				pendingDestroy.Add(new KeyValuePair<Object, double>(obj, -1d));
			}
			else
			{
				pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
			}
		}

		private static void ProcessDestroys(bool all)
		{
			if (pendingDestroy.Count == 0) return;
			List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				if (all || pendingDestroy[i].Value <= Time.timeAsDouble)
				{
					due.Add(pendingDestroy[i]);
					pendingDestroy.RemoveAt(i);
					i--;
				}
			}
			foreach (KeyValuePair<Object, double> d in due)
			{
				if (!d.Key.isDestroyed) DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c) DestroyComponent(c);
			else
			{
				if (obj is ScriptableObject)
				{
					Hooks h = Hooks.For(obj.GetType());
					CallHook(obj, h.OnDisable);
					CallHook(obj, h.OnDestroy);
				}
				obj.isDestroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			GameObject go = c.owner;
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (mb.enableCalled) Disable(mb);
				if (mb.awakeCalled && !mb.destroyHandled)
				{
					mb.destroyHandled = true;
					CallHook(mb, Hooks.For(mb.GetType()).OnDestroy);
				}
				mb.StopAllCoroutines();
			}
			if (go != null) go.components.Remove(c);
			c.isDestroyed = true;
			behavioursDirty = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go.isDestroyed) return;
			bool live = !go.IsAsset;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectAll(go, list);
			if (live)
			{
				foreach (MonoBehaviour mb in list)
				{
					mb.StopAllCoroutines();
					if (mb.enableCalled && !mb.isDestroyed) Disable(mb);
				}
				foreach (MonoBehaviour mb in list)
				{
					if (!mb.awakeCalled || mb.destroyHandled || mb.isDestroyed) continue;
					mb.destroyHandled = true;
					CallHook(mb, Hooks.For(mb.GetType()).OnDestroy);
				}
				foreach (MonoBehaviour mb in list) mb.StopAllCoroutines();
			}
			Transform parent = go.transformRef.parentRef;
			if (parent != null) parent.children.Remove(go.transformRef);
			go.transformRef.parentRef = null;
			MarkDestroyed(go);
			behavioursDirty = true;
		}

		private static void MarkDestroyed(GameObject go)
		{
			go.isDestroyed = true;
			gameObjects.Remove(go);
			foreach (Transform child in go.transformRef.children.ToArray()) MarkDestroyed(child.owner);
			foreach (Component c in go.components) c.isDestroyed = true;
		}

		// ---- reflection cache of the message methods ----
		internal sealed class Hooks
		{
			private static readonly Dictionary<Type, Hooks> cache = new Dictionary<Type, Hooks>();
			private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

			public int Order;
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;

			public static Hooks For(Type t)
			{
				Hooks h;
				if (cache.TryGetValue(t, out h)) return h;
				h = new Hooks();
				DefaultExecutionOrder attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true);
				h.Order = attr == null ? 0 : attr.order;
				h.Awake = Find(t, "Awake", true);
				h.OnEnable = Find(t, "OnEnable", true);
				h.Start = Find(t, "Start", true);
				h.Update = Find(t, "Update", true);
				h.LateUpdate = Find(t, "LateUpdate", true);
				h.FixedUpdate = Find(t, "FixedUpdate", true);
				h.OnDisable = Find(t, "OnDisable", true);
				h.OnDestroy = Find(t, "OnDestroy", true);
				cache[t] = h;
				return h;
			}

			// Most-derived declaration first, like the engine; parameterless only when asked.
			public static MethodInfo Find(Type t, string name, bool parameterless)
			{
				string key = t.AssemblyQualifiedName + "|" + name + "|" + parameterless;
				MethodInfo found;
				if (methodCache.TryGetValue(key, out found)) return found;
				found = null;
				for (Type cur = t; cur != null && cur != typeof(MonoBehaviour) && cur != typeof(ScriptableObject) && cur != typeof(object); cur = cur.BaseType)
				{
					foreach (MethodInfo m in cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						int n = m.GetParameters().Length;
						if (parameterless ? n == 0 : n <= 1)
						{
							found = m;
							break;
						}
					}
					if (found != null) break;
				}
				methodCache[key] = found;
				return found;
			}
		}
	}
}
