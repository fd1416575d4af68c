// Stand-in for UnityEngine.SceneManagement: scenes built by registered builders (stand-in only: SceneManager.RegisterScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		private static int nextHandle;
		public readonly int handle = ++nextHandle;
		public string name;
		public bool isLoaded = true;

		public SceneData(string name) { this.name = name; }
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData data;

		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data == null ? null : data.name; } }

		public int handle { get { return data == null ? 0 : data.handle; } }

		/// <summary>
		/// A default Scene with no data gives an empty array here, and an unloaded scene is not
		/// refused. Unity throws an ArgumentException when the scene is not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			if (data == null) return list.ToArray();
			foreach (GameObject go in FrameDriver.LiveGameObjects())
			{
				if (go.transformRef.parentRef == null && go.ownScene == data) list.Add(go);
			}
			return list.ToArray();
		}

		public bool Equals(Scene other) { return data == other.data; }

		public override bool Equals(object obj) { return obj is Scene s && Equals(s); }

		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		private static readonly List<SceneData> loaded = new List<SceneData>();
		private static SceneData active = NewInitialScene();
		private static SceneData building;
		internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");

		private static SceneData NewInitialScene()
		{
			SceneData s = new SceneData("");
			loaded.Add(s);
			return s;
		}

		internal static SceneData SceneForNewObjects { get { return building ?? active; } }

		// Stand-in only: the host says which root objects a scene builds when it activates.
		public static void RegisterScene(string name, Action build)
		{
			builders[name] = build;
		}

		public static Scene GetActiveScene()
		{
			return new Scene(active);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return new LoadSceneOperation(sceneName, mode);
		}

		/// <summary>
		/// Unloads at once here, even the only loaded scene, and then makes a new unnamed scene
		/// active. Unity does the work over frames and will not unload the last loaded scene.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			SceneData target = null;
			foreach (SceneData s in loaded) if (s.name == sceneName) target = s;
			if (target != null) Unload(target);
			return new AsyncOperation();
		}

		private static void Unload(SceneData s)
		{
			foreach (GameObject go in new Scene(s).GetRootGameObjects()) FrameDriver.DestroyNow(go);
			s.isLoaded = false;
			loaded.Remove(s);
			if (active == s) active = loaded.Count > 0 ? loaded[0] : NewInitialScene();
		}

		internal static void Activate(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in FrameDriver.LiveGameObjects())
				{
					if (go.isDestroyed || go.transformRef.parentRef != null || go.ownScene == DontDestroyScene) continue;
					FrameDriver.DestroyNow(go);
				}
				foreach (SceneData s in loaded) s.isLoaded = false;
				loaded.Clear();
			}
			SceneData scene = new SceneData(sceneName);
			loaded.Add(scene);
			if (mode == LoadSceneMode.Single) active = scene;
			Action build;
			if (!builders.TryGetValue(sceneName, out build) || build == null) return;
			SceneData previous = building;
			building = scene;
			FrameDriver.suppressLifecycle++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				FrameDriver.suppressLifecycle--;
				building = previous;
			}
			// Everything built gets Awake/OnEnable together once the scene is complete (also objects the builder
			// moved under DontDestroyOnLoad); objects already running are left as they are.
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in FrameDriver.LiveGameObjects()) if (go.transformRef.parentRef == null) roots.Add(go);
			FrameDriver.ActivateRoots(roots.ToArray());
		}

		internal static void ResetState()
		{
			loaded.Clear();
			building = null;
			active = NewInitialScene();
		}
	}

	internal sealed class LoadSceneOperation : AsyncOperation
	{
		private readonly string sceneName;
		private readonly LoadSceneMode mode;

		public LoadSceneOperation(string sceneName, LoadSceneMode mode)
		{
			this.sceneName = sceneName;
			this.mode = mode;
		}

		internal override void FrameUpdate()
		{
			if (Time.frameCount <= createdFrame) return;
			progress = 0.9f;
			if (!allowSceneActivation) return;
			SceneManager.Activate(sceneName, mode);
			Complete();
		}
	}
}
