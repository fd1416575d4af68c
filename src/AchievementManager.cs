using Steamworks;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Unlocks platform (Steam) achievements. When the platform does not start, IsInited stays
	/// false and unlocking does nothing, so the game runs the same without it.
	/// </summary>
	public class AchievementManager : SingletonMonoBehaviour<AchievementManager>
	{
		private bool isInited;

		/// <summary>
		/// Init runs once at boot and unlocks come from later scenes (bosses, results), so the
		/// manager lives for the whole run.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Starts the platform API; called once at boot (GameManager.Awake).
		/// </summary>
		public void Init()
		{
			if (isInited)
			{
				return;
			}
			isInited = SteamAPI.Init();
			if (!isInited)
			{
				Debug.Log("AchievementManager: Steam is not running; achievements are off.");
			}
		}

		public bool IsInited()
		{
			return isInited;
		}

		public void UnlockAchievement(Achievements achievement)
		{
			if (!isInited)
			{
				return;
			}
			SteamUserStats.SetAchievement(achievement.ToString());
			SteamUserStats.StoreStats();
		}

		/// <summary>
		/// Debug menu: takes every achievement back.
		/// </summary>
		public void ResetAchivement()
		{
			if (!isInited)
			{
				return;
			}
			SteamUserStats.ResetAllStats(true);
			SteamUserStats.StoreStats();
		}
	}
}
