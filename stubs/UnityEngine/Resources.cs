// Stand-in for UnityEngine (engine core): Resources. Stand-in only: Register and CreatePrefab; unknown keys give a blank placeholder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		// Stand-in only: what Load/LoadAsync return for this key.
		public static void Register(string key, Object asset)
		{
			registry[key] = asset;
		}

		// Stand-in only: a GameObject that is an asset (no lifecycle, not found by Find*, kept across scene loads).
		// Components added to it, or to children parented under it, get no Awake/OnEnable; Instantiate gives a live copy.
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.isAssetRoot = true;
			if (components != null)
			{
				foreach (Type t in components) go.AddComponent(t);
			}
			return go;
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (registry.TryGetValue(path, out asset) && asset)
			{
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					Component c = go.GetComponent(systemTypeInstance);
					if (c != null) return c;
				}
			}
			return Placeholder(path, systemTypeInstance);
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Load(path, type));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		private static Object Placeholder(string path, Type type)
		{
			string key = type.FullName + "|" + path;
			Object existing;
			if (placeholders.TryGetValue(key, out existing) && existing) return existing;
			string name = path;
			int slash = name.LastIndexOf('/');
			if (slash >= 0) name = name.Substring(slash + 1);
			Object made;
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				made = CreatePrefab(name);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = CreatePrefab(name);
				made = go.AddComponent(type);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				made = ScriptableObject.CreateInstance(type);
				made.name = name;
			}
			else
			{
				try
				{
					made = (Object)Activator.CreateInstance(type, true);
				}
				catch (MissingMethodException)
				{
					made = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
					made.NewInstanceId();
				}
				made.name = name;
			}
			placeholders[key] = made;
			return made;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		private readonly Object loaded;

		internal ResourceRequest(Object asset) { loaded = asset; }

		public Object asset { get { return loaded; } }
	}
}
