// Stand-in for PoolManager (PathologicalGames): PoolManager.Pools, the SpawnPools by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict : IEnumerable<KeyValuePair<string, SpawnPool>>
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		// Stand-in only: makes a pool named `poolName` on a new GameObject that is kept across scene loads.
		public SpawnPool Create(string poolName)
		{
			Prune();
			if (pools.TryGetValue(poolName, out var existing)) return existing;
			var go = new GameObject(poolName + "Pool");
			UnityEngine.Object.DontDestroyOnLoad(go);
			var pool = go.AddComponent<SpawnPool>();
			if (pool.poolName != poolName)
			{
				Remove(pool);
				pool.poolName = poolName;
				Add(pool);
			}
			return pool;
		}

		public bool ContainsKey(string poolName)
		{
			Prune();
			return pools.ContainsKey(poolName);
		}

		public bool TryGetValue(string poolName, out SpawnPool spawnPool)
		{
			Prune();
			return pools.TryGetValue(poolName, out spawnPool);
		}

		internal void Add(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			if (ReferenceEquals(pool, null)) return;
			if (pools.TryGetValue(pool.poolName ?? "", out var p) && ReferenceEquals(p, pool)) pools.Remove(pool.poolName);
		}

		// Pools whose GameObject was destroyed leave the dictionary.
		void Prune()
		{
			List<string> dead = null;
			foreach (var kv in pools)
			{
				if (kv.Value == null) (dead ??= new List<string>()).Add(kv.Key);
			}
			if (dead != null) foreach (var k in dead) pools.Remove(k);
		}

		public IEnumerator<KeyValuePair<string, SpawnPool>> GetEnumerator()
		{
			Prune();
			return pools.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
