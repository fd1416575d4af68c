using System;

namespace Alvimex
{
	/// <summary>
	/// Met/beaten bosses. Stage bosses take bit StageNo * 2, their strong versions the bit after;
	/// mid bosses take bit 20 + MidBossId.
	/// </summary>
	[Flags]
	public enum BossFlags
	{
		Kani = 1 << 0,
		Kani2 = 1 << 1,
		Thunder = 1 << 2,
		Thunder2 = 1 << 3,
		Animal = 1 << 4,
		Animal2 = 1 << 5,
		Twins = 1 << 6,
		Twins2 = 1 << 7,
		Car = 1 << 8,
		Car2 = 1 << 9,
		Last = 1 << 10,

		HighIdol = 1 << 20,
		HighMagician = 1 << 21,
		HighJump = 1 << 22,
		HighSummoner = 1 << 23,
	}
}
