// Stand-in for PoolManager (PathologicalGames): SpawnPool, which reuses despawned instances or instantiates new ones and sends OnSpawned/OnDespawned.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public bool dontDestroyOnLoad;

		// instance -> the prefab it was made from
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
		readonly List<Transform> spawned = new List<Transform>();

		public Transform group
		{
			get { return transform; }
		}

		void Awake()
		{
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "");
			if (!PoolManager.Pools.ContainsKey(poolName)) PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, prefab.position, prefab.rotation, null);
		}

		public Transform Spawn(Transform prefab, Vector3 pos)
		{
			return Spawn(prefab, pos, prefab.rotation, null);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab, pos, rot, null);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			// PoolManager keeps per-prefab PrefabPool objects with preloading, limits and culling;
			// this stub has none of these and makes instances only when no despawned one is left.
			Transform inst = TakeDespawned(prefab);
			if (inst == null)
			{
				inst = Instantiate(prefab, pos, rot, parent != null ? parent : group);
				prefabOf[inst] = prefab;
			}
			else
			{
				inst.SetParent(parent != null ? parent : group, false);
				inst.position = pos;
				inst.rotation = rot;
			}
			spawned.Add(inst);
			inst.gameObject.SetActive(true);
			Broadcast(inst, "OnSpawned", this);
			return inst;
		}

		public GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab.transform, pos, rot, null).gameObject;
		}

		public T Spawn<T>(T prefab, Vector3 pos, Quaternion rot) where T : Component
		{
			return Spawn(prefab.transform, pos, rot, null).GetComponent<T>();
		}

		public void Despawn(Transform instance)
		{
			Despawn(instance, null);
		}

		public void Despawn(Transform instance, Transform parent)
		{
			if (instance == null || !spawned.Contains(instance)) return;
			spawned.Remove(instance);
			Broadcast(instance, "OnDespawned", this);
			instance.gameObject.SetActive(false);
			instance.SetParent(parent != null ? parent : group, false);
			if (prefabOf.TryGetValue(instance, out var prefab))
			{
				if (!despawned.TryGetValue(prefab, out var list))
				{
					list = new List<Transform>();
					despawned[prefab] = list;
				}
				list.Add(instance);
			}
		}

		public void Despawn(Transform instance, float seconds)
		{
			Despawn(instance, seconds, null);
		}

		public void Despawn(Transform instance, float seconds, Transform parent)
		{
			if (instance == null || !spawned.Contains(instance)) return;
			StartCoroutine(DespawnLater(instance, seconds, parent));
		}

		IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
		{
			GameObject go = instance.gameObject;
			yield return new WaitForSeconds(seconds);
			// Skipped when it was despawned (and maybe spawned again) in the meantime.
			if (instance != null && go.activeSelf && spawned.Contains(instance)) Despawn(instance, parent);
		}

		public void DespawnAll()
		{
			foreach (var inst in spawned.ToArray())
			{
				if (inst != null) Despawn(inst);
			}
			spawned.RemoveAll(t => t == null);
		}

		Transform TakeDespawned(Transform prefab)
		{
			if (!despawned.TryGetValue(prefab, out var list)) return null;
			while (list.Count > 0)
			{
				var inst = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
				if (inst != null) return inst;
			}
			return null;
		}

		// Like BroadcastMessage: calls the named method (no argument, or one SpawnPool argument) on
		// each active component of the instance and its children.
		static void Broadcast(Transform instance, string message, SpawnPool pool)
		{
			foreach (var mb in instance.GetComponentsInChildren<MonoBehaviour>())
			{
				if (mb == null) continue;
				var m = FindMessage(mb.GetType(), message);
				if (m == null) continue;
				try
				{
					m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { pool } : null);
				}
				catch (TargetInvocationException e) when (e.InnerException != null)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo FindMessage(Type type, string name)
		{
			if (messageCache.TryGetValue((type, name), out var cached)) return cached;
			MethodInfo found = null;
			for (var t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(SpawnPool))))
					{
						found = m;
						break;
					}
				}
			}
			messageCache[(type, name)] = found;
			return found;
		}
	}
}
