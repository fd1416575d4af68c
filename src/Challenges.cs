using System;

namespace Alvimex
{
	/// <summary>
	/// Challenge modes as bits. Every member is a single challenge: Challenge.IsAllChallengeClearOverNormal
	/// walks all members, so there is no zero member.
	/// </summary>
	[Flags]
	public enum Challenges
	{
		KnifeOnly = 1 << 0,
		DashDisabled = 1 << 1,
		NoChoco = 1 << 2,
		BossStrong = 1 << 3,
	}
}
