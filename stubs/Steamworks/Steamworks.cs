// Stand-in for Steamworks.NET (namespace Steamworks): a Steam client that is not running; nothing initialises and no achievement is stored.
using System.Collections.Generic;

namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}
	}

	public static class SteamAPI
	{
		public static bool Init()
		{
			return false;
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(0);
		}
	}

	public static class SteamUserStats
	{
		/// <summary>
		/// The names SetAchievement was asked for, in order; the platform still stores none of them.
		/// </summary>
		public static readonly List<string> AskedAchievements = new List<string>();

		public static bool SetAchievement(string pchName)
		{
			AskedAchievements.Add(pchName);
			return false;
		}

		public static bool StoreStats()
		{
			return false;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			return false;
		}
	}
}
