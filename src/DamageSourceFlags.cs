using System;

namespace Alvimex
{
	/// <summary>
	/// What a damage source is and how it behaves; tested with HasFlag.
	/// </summary>
	[Flags]
	public enum DamageSourceFlags
	{
		Knife = 1 << 0,
		Melee = 1 << 1,
		Gun = 1 << 2,
		Pulse = 1 << 3,
		Fire = 1 << 4,
		Mine = 1 << 5,
		MineBrakable = 1 << 6,
		Gear = 1 << 7,
		GroundTrap = 1 << 8,
		MorningStar = 1 << 9,
		EnemyAttack = 1 << 10,
		PlayerAutoBullet = 1 << 11,
		/// <summary>Goes through barriers.</summary>
		BarrierPenetrate = 1 << 12,
		/// <summary>Breaks breakable objects.</summary>
		BrakeObject = 1 << 13,
		/// <summary>Is cancelled by shields and reflectors.</summary>
		ShieldAndReflectCancel = 1 << 14,
		/// <summary>Goes through shields and reflectors.</summary>
		ShieldAndReflectPenetrate = 1 << 15,
		/// <summary>Its hits cause no hit-stop.</summary>
		NoHitStop = 1 << 16,
		/// <summary>Its damage numbers are summed into one floating text.</summary>
		DamageInfoSum = 1 << 17,
	}
}
