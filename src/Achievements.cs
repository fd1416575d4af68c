namespace Alvimex
{
	/// <summary>
	/// Platform achievements; the name is the achievement's API name. The first values are the
	/// stage bosses in stage order, as in BossFlags (BossRoom unlocks (Achievements)StageNo).
	/// </summary>
	public enum Achievements
	{
		BeatKani,
		BeatThunder,
		BeatAnimal,
		BeatTwins,
		BeatCar,
		SpeedClear,
		ClearEasy,
		ClearNormal,
		ClearHard,
		ChallengeClear,
	}
}
