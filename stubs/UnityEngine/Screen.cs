// Stand-in for UnityEngine (display, settings, gizmos): Screen, Resolution, QualitySettings, Cursor, SystemLanguage, Gizmos. They keep the values set on them; gizmos draw nothing.

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		Japanese = 22,
		Korean = 23,
		ChineseSimplified = 40,
		ChineseTraditional = 41
	}

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static FullScreenMode mode = FullScreenMode.FullScreenWindow;

		/// <summary>
		/// Settable in this stub, while Unity's Screen.width and Screen.height are read-only.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;

		// The display's own resolution (the stand-in's is 1920x1080 at 60 Hz); SetResolution does not change it.
		public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		public static bool fullScreen
		{
			get { return mode != FullScreenMode.Windowed; }
			set { mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
		}

		/// <summary>
		/// Width and height change at once here. In Unity the new resolution takes effect later, so
		/// Screen.width and Screen.height keep their old values until then.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		static int level = 2;

		public static string[] names { get; set; } = { "Low", "Medium", "High" };
		public static int vSyncCount { get; set; } = 1;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
