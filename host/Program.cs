// The start: does the engine's part (loads the Title scene, runs frames with the stand-in's frame driver).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		/// <summary>
		/// Arguments: [frames] [--data folder]. Runs 60 frames a second of game time and ends after the
		/// given number of frames (default 600) or when the game quits.
		/// </summary>
		public static int Main(string[] args)
		{
			int frames = 600;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
					Application.persistentDataPath = args[++i];
				else if (int.TryParse(args[i], out int n))
					frames = n;
			}

			bool saveExisted = System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "data.save"));
			Scenes.Register();
			SceneManager.LoadSceneAsync("Title");
			for (int i = 0; i < frames && !Application.HasQuit; i++)
				FrameDriver.Step(1f / 60f);

			Scenes.Report(saveExisted);
			return 0;
		}
	}
}
