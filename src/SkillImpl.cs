using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// スキルの効果の実装。各フックは持っているスキルごとに呼ばれ、関係のないスキルは何もしない。
	/// One-time effects on the status are in PlayerStatus.GainSkill; skills that one place checks
	/// with HasSkill are handled there.
	/// </summary>
	public static class SkillImpl
	{
		/// <summary>
		/// 弾速アップ中なら、弾や炎の届く距離や速さを伸ばす
		/// </summary>
		public static bool IsBulletVelocityUpMode()
		{
			return PlayerStatus.Current.HasSkill(SkillIds.GunVelocityUp);
		}

		/// <summary>
		/// Whether a drawn skill may drop from a chest or an event. Shop-only skills never drop,
		/// and Revive does not drop while a revive is still held. dropType is not used.
		/// </summary>
		public static bool IsDroppable(PlayerStatus status, SkillSetting setting, DropType dropType)
		{
			if (setting.shopOnly)
			{
				return false;
			}
			if (status.HasSkill(setting.id))
			{
				return false;
			}
			if (setting.id == SkillIds.Revive && status.revivableHp > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Whether the skill can work at the current stage progress: recovery before the boss needs
		/// the dungeon map's boss entrance, which the arena stage does not have.
		/// </summary>
		public static bool IsProgressOk(SkillSetting setting)
		{
			if (setting.id == SkillIds.HpRecoveryBeforeBoss)
			{
				return !StageStatus.Current.IsArena();
			}
			return true;
		}

		/// <summary>
		/// Passive effects, applied again on every Player.ResetAbility after the abilities have been
		/// reset to their defaults.
		/// </summary>
		public static void OnInitPassive(Player player, PlayerStatus status, SkillSetting setting)
		{
			switch (setting.id)
			{
			case SkillIds.DashCountPlus:
				player.Dash.maxSequenceDash += (int)setting.fVal1;
				break;
			case SkillIds.DashHoming:
				player.Dash.HomingBulletCount += (int)setting.fVal1;
				break;
			case SkillIds.WalkSpeedUp:
				player.Movement.MovementSpeedMultiplier += setting.fVal1;
				break;
			case SkillIds.GunShotSpeedUp:
				player.Gun.CooldownMulti -= setting.fVal1;
				break;
			case SkillIds.GunVelocityUp:
				player.Gun.BulletVelocityMulti += setting.fVal1;
				break;
			case SkillIds.MeleePowerUp:
				player.Melee.DamageAdd += (int)setting.fVal1;
				break;
			case SkillIds.MeleeSpeedUp:
				player.Melee.SpeedMulti += setting.fVal1;
				break;
			case SkillIds.PowerUpUntilDamaged:
				player.TogglePowerUpUntilDamagedEffect(status.enablePowerUpUntilDamage);
				break;
			}
		}

		/// <summary>
		/// Runs when the player loses real HP (not instant HP).
		/// </summary>
		public static void OnDamage(Player player, PlayerStatus status, SkillSetting setting)
		{
			switch (setting.id)
			{
			case SkillIds.PowerUpUntilDamaged:
				// The power-up ends with the first damage.
				if (status.enablePowerUpUntilDamage)
				{
					status.enablePowerUpUntilDamage = false;
					player.TogglePowerUpUntilDamagedEffect(false);
				}
				break;
			case SkillIds.DamageCounter:
				// ダメージを受けたら周りに反撃
				Pool.PlayerAttacks.Spawn(AssetManager.GetEffects().damageCounterPrefab, player.center.position, Quaternion.identity);
				break;
			}
		}

		/// <summary>
		/// Runs for every enemy death.
		/// </summary>
		public static void OnKillEnemy(Enemy enemy, SkillSetting setting)
		{
			switch (setting.id)
			{
			case SkillIds.EnemyKillExplode:
				// 倒した敵から、残っている敵へ追尾弾を飛ばす
				var room = SingletonMonoBehaviour<PlayingManager>.Inst.Room;
				if (room == null)
				{
					return;
				}
				var alive = room.GetEnemies(true);
				if (alive == null)
				{
					return;
				}
				var enemies = new List<Enemy>(alive);
				enemies.Remove(enemy);
				if (enemies.Count == 0)
				{
					return;
				}
				int count = Mathf.Max(1, (int)setting.fVal1);
				for (int i = 0; i < count; i++)
				{
					var target = enemies[Random.Range(0, enemies.Count)];
					var bullet = Pool.PlayerAttacks.Spawn(AssetManager.GetEffects().enmeyKillBulletPrefab, enemy.center.position, Quaternion.identity);
					bullet.GetComponent<EnemyKillBullet>().Shot(target);
				}
				break;
			}
		}
	}
}
