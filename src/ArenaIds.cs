namespace Alvimex
{
	/// <summary>
	/// Arena contents: rooms, rewards, positive modifiers and (600 to 614) negative modifiers.
	/// The values index ArenaController.speedTimes. Every id from Live to Love is a negative
	/// modifier arena and shares the "Arena_Normal" title; the negatives are drawn as 600..614.
	/// </summary>
	public enum ArenaIds
	{
		None = 0,
		Normal = 1,
		Boss = 2,
		Shop = 3,
		RandomEvent = 4,

		Skill = 100,
		SkillHigh = 101,
		SkillLow = 102,
		Gun = 110,
		GunHigh = 111,
		GunLow = 112,
		Hp1 = 120,
		Hp2 = 121,
		Money10 = 130,
		Money20 = 131,
		Money30 = 132,

		GunUp = 500,
		KnifeUp = 501,
		MoveUp = 502,
		DashUp = 503,
		NoDamageBonusHp = 510,
		NoDamageBonusMoney = 511,
		SpeedBonusHp = 520,
		SpeedBonusMoney = 521,

		Live = 600,
		DamageHalf = 601,
		GunDown = 602,
		KnifeDown = 603,
		Love = 614,
	}
}
