using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Loads assets by key in the background and keeps them until Unload. Load only starts the
	/// load; callers wait for IsAllLoaded before Get. Loading the same key again while it is held
	/// does nothing.
	/// </summary>
	public static class AssetManager
	{
		private const string effectsKey = "EffectScriptableObject";

		private static readonly Dictionary<string, ResourceRequest> requests = new Dictionary<string, ResourceRequest>();

		/// <summary>
		/// Loads started since the last time everything was loaded; the Loading screen's share of
		/// each load is counted against this.
		/// </summary>
		private static int batchCount;

		public static void Load<T>(string key) where T : Object
		{
			if (requests.ContainsKey(key))
			{
				return;
			}
			if (GetLoadingCount() == 0)
			{
				batchCount = 0;
			}
			batchCount++;
			requests[key] = Resources.LoadAsync<T>(key);
		}

		/// <summary>
		/// The loaded asset, or null (with an error) when the key was never loaded.
		/// </summary>
		public static T Get<T>(string key) where T : Object
		{
			if (!requests.TryGetValue(key, out var request))
			{
				Debug.LogError("AssetManager: " + key + " is not loaded.");
				return null;
			}
			return request.asset as T;
		}

		/// <summary>
		/// The shared effect table (loaded by the game's common asset load).
		/// </summary>
		public static EffectScriptableObject GetEffects()
		{
			return Get<EffectScriptableObject>(effectsKey);
		}

		public static bool IsAllLoaded()
		{
			return GetLoadingCount() == 0;
		}

		/// <summary>
		/// Number of loads not finished yet.
		/// </summary>
		public static int GetLoadingCount()
		{
			int count = 0;
			foreach (var request in requests.Values)
			{
				if (!request.isDone)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// The part of the current batch that the unfinished loads have done, as a share of the
		/// whole batch (each load counting 1 / batch size); finished loads are not included.
		/// </summary>
		public static float GetPercent()
		{
			if (batchCount == 0)
			{
				return 0f;
			}
			float sum = 0f;
			foreach (var request in requests.Values)
			{
				if (!request.isDone)
				{
					sum += request.progress;
				}
			}
			return sum / batchCount;
		}

		/// <summary>
		/// Forgets the asset, so the next Load of the key loads it again.
		/// </summary>
		public static void Unload(string key)
		{
			requests.Remove(key);
		}
	}
}
