using System;
using System.Collections.Generic;
using System.IO;
using Alvimex;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of the tests: a fresh engine state for each test, the save in a folder of the tests'
	/// own, and the Title scene booted as the start does it.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "alvimex-tests-" + Environment.ProcessId);
		protected readonly List<string> Errors = new List<string>();

		static GameTest()
		{
			Directory.CreateDirectory(DataPath);
			Application.persistentDataPath = DataPath;
			Host.Scenes.Register();
			// The save is made once per process, when SaveManager is first reached; the platform
			// check in its path needs an AchievementManager in the scene.
			new GameObject("Achievements").AddComponent<AchievementManager>();
			SaveManager.Inst.Global.initialized = true;
			FrameDriver.Reset();
		}

		protected GameTest()
		{
			FrameDriver.Reset();
			DOTween.KillAll();
			InputSystem.Reset();
			// Assets loaded by an earlier test are forgotten, as in a fresh run of the game.
			((System.Collections.IDictionary)typeof(AssetManager).GetField("requests", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
			Debug.Logged += OnLogged;
		}

		void OnLogged(LogType type, string message)
		{
			if (type == LogType.Exception || type == LogType.Error) Errors.Add(message);
		}

		public virtual void Dispose()
		{
			Debug.Logged -= OnLogged;
			FrameDriver.Reset();
			DOTween.KillAll();
		}

		/// <summary>Loads the Title scene and runs frames until the common assets are loaded.</summary>
		protected void Boot()
		{
			SceneManager.LoadSceneAsync("Title");
			Step(2);
			RunUntil(() => GameManager.Inst.IsCommonAssetLoaded);
		}

		protected static void Step(int frames = 1, float dt = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) FrameDriver.Step(dt);
		}

		protected static void RunUntil(Func<bool> done, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return;
				FrameDriver.Step(1f / 60f);
			}
			Assert.True(done(), "condition not reached in " + maxFrames + " frames");
		}
	}
}
