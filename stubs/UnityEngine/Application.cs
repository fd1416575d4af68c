// Stand-in for UnityEngine (engine core): Application. Stand-in only: HasQuit, and setters for persistentDataPath and systemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		private static string persistentPath = Path.Combine(Path.GetTempPath(), "Alvimex", "persistent");

		public static bool isPlaying { get { return true; } }

		// Set once Quit() went through (every wantsToQuit handler agreed); the host ends its loop on it.
		public static bool HasQuit { get; private set; }

		public static event Func<bool> wantsToQuit;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
			set { persistentPath = value; }
		}

		public static string dataPath { get; } = Path.Combine(AppContext.BaseDirectory, "Data");

		public static string version { get; } = "1.0";

		public static int targetFrameRate { get; set; } = -1;

		public static void Quit()
		{
			Func<bool> handlers = wantsToQuit;
			if (handlers != null)
			{
				foreach (Func<bool> h in handlers.GetInvocationList())
				{
					bool ok = true;
					try
					{
						ok = h();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					if (!ok) return;
				}
			}
			HasQuit = true;
		}

		internal static void ResetState()
		{
			HasQuit = false;
		}
	}
}
