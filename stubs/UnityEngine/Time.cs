// Stand-in for UnityEngine (engine core): Time, advanced by FrameDriver.Step.
namespace UnityEngine
{
	public static class Time
	{
		private static double timeNow;
		private static double unscaledNow;
		private static double fixedNow;
		private static float frameDelta;
		private static float unscaledDelta;
		private static bool inFixedStep;
		private static float scale = 1f;

		public static float time { get { return (float)timeAsDouble; } }

		public static double timeAsDouble { get { return inFixedStep ? fixedNow : timeNow; } }

		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

		public static float unscaledTime { get { return (float)unscaledNow; } }

		public static double unscaledTimeAsDouble { get { return unscaledNow; } }

		public static float unscaledDeltaTime { get { return unscaledDelta; } }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static double fixedTimeAsDouble { get { return fixedNow; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		/// <summary>
		/// Here this moves only with BeginFrame's dt, so it holds still within a frame. Unity's
		/// value follows the real clock and grows during a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledNow; } }

		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt)
		{
			if (dt < 0f) dt = 0f;
			frameCount++;
			unscaledDelta = dt;
			unscaledNow += dt;
			frameDelta = dt * scale;
			timeNow += frameDelta;
		}

		internal static void BeginFixedStep()
		{
			fixedNow += fixedDeltaTime;
			inFixedStep = true;
		}

		internal static void EndFixedStep()
		{
			inFixedStep = false;
		}

		internal static void SkipFixedTo(double t)
		{
			fixedNow = t;
		}

		internal static void ResetTime()
		{
			timeNow = 0d;
			unscaledNow = 0d;
			fixedNow = 0d;
			frameDelta = 0f;
			unscaledDelta = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
