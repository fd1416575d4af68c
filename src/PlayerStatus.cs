using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// プレイヤーのラン中のデータ。GameDataの中に保存されるので、シリアライズ可能なものだけを持つ
	/// </summary>
	[Serializable]
	public class PlayerStatus
	{
		public static PlayerStatus Current => SaveManager.Inst.Game.playerStatus;

		// HP================
		private int hp;
		private int maxHp;
		private int instantHp;
		public int revivableHp;
		private List<int> getHps = new List<int>(20);

		// お金================
		private int money;
		private int shopDiscount;
		public int totalGetMoney;

		// 銃================
		private List<OwnedGun> ownGuns = new List<OwnedGun>(10);
		private GunIds equipedGunId = GunIds.None;
		private List<GunIds> gunHistory = new List<GunIds>(20);
		private List<GunIds> upgradeGuns = new List<GunIds>(5);

		// スキル================
		private List<SkillIds> ownSkills = new List<SkillIds>(20);

		// 能力補正================
		public int criticalPercent;
		public bool isAllCritical;
		public int knifeDamageAdd;
		public float moveSpeedMulti = 1f;
		public float maxAmmoUpRate;
		private int damagePercent = 100;
		public bool enableBossDamageUp;
		public bool enableNormalEnemyDamageUp;
		public bool enablePowerUpUntilDamage;

		// 集計================
		public int totalGunDamage;
		public int totalKnifeDamage;
		public int totalGearDamage;

		public int Hp
		{
			get => hp;
			set => hp = Mathf.Clamp(value, 0, maxHp);
		}

		public int MaxHp
		{
			get => maxHp;
			set
			{
				maxHp = Mathf.Clamp(value, 1, Consts.maxHp);
				// A lowered maximum also cuts the current HP.
				hp = Mathf.Min(hp, maxHp);
			}
		}

		public int InstantHp
		{
			get => instantHp;
			set => instantHp = Mathf.Clamp(value, 0, Consts.maxInstantHp);
		}

		/// <summary>
		/// Chocolates picked up in this run: the HP they gave, or -1..-3 for the bonus chocolates.
		/// </summary>
		public List<int> GetHps => getHps;

		public int Money
		{
			get => money;
			// The gold display has three digits.
			private set => money = Mathf.Clamp(value, 0, 999);
		}

		/// <summary>
		/// Percent taken off shop prices.
		/// </summary>
		public int ShopDiscount
		{
			get => shopDiscount;
			set => shopDiscount = Mathf.Clamp(value, 0, 100);
		}

		/// <summary>
		/// Percent of the damage dealt to enemies; 100 is normal.
		/// </summary>
		public int DamagePercent
		{
			get => damagePercent;
			set => damagePercent = value;
		}

		public List<OwnedGun> OwnGuns => ownGuns;
		public List<SkillIds> OwnSkills => ownSkills;
		public List<GunIds> UpgradeGuns => upgradeGuns;
		public GunIds EquipedGunId => equipedGunId;
		public OwnedGun EquipedGun => GetOwnedGun(equipedGunId);

		/// <summary>
		/// A new run: full default HP, the handgun in hand, then the level bonuses.
		/// </summary>
		public void Init()
		{
			maxHp = SingletonMonoBehaviour<GameManager>.Inst.IsEasy() ? Consts.defaultMaxHpEasy : Consts.defaultMaxHp;
			hp = maxHp;
			instantHp = 0;
			revivableHp = 0;
			money = 0;

			// The start gun is equipped without events: the player does not exist yet.
			ownGuns.Add(new OwnedGun(GunIds.Handgun));
			AddGunHistory(GunIds.Handgun);
			equipedGunId = GunIds.Handgun;

			PlayerExpBonus.GetBonus();
			KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.Init));
		}

		// HP================

		public void AddGetHp(int n)
		{
			getHps.Add(n);
		}

		/// <summary>
		/// n is the change, negative for damage. Instant HP takes the damage first, one point per
		/// point of damage; what is left comes off Hp.
		/// </summary>
		public void HpDamage(int n)
		{
			int damage = -n;
			if (damage <= 0)
			{
				return;
			}
			int fromInstant = Mathf.Min(damage, instantHp);
			InstantHp -= fromInstant;
			damage -= fromInstant;
			Hp -= damage;
		}

		public void HpRecovery(int n)
		{
			Hp += n;
		}

		public void HpFullRecovery()
		{
			hp = maxHp;
		}

		public bool IsHpFull()
		{
			return hp >= maxHp;
		}

		// お金================

		/// <summary>
		/// Negative to pay. Only gains count toward totalGetMoney.
		/// </summary>
		public void GainMoney(int n)
		{
			if (n > 0)
			{
				totalGetMoney = Mathf.Clamp(totalGetMoney + n, 0, 99999);
			}
			Money += n;
		}

		// 銃================

		/// <summary>
		/// Adds the gun (a gun already owned is replaced with a fresh one), records it as found and
		/// in the run's history, and equips it.
		/// </summary>
		public void GainGun(GunIds id, float ammoRate = 1f)
		{
			var gun = new OwnedGun(id, ammoRate);
			int index = ownGuns.FindIndex(g => g.id == id);
			if (index >= 0)
			{
				// The replaced gun leaves the hand first, so its equip effect is not applied twice.
				var player = GetPlayer();
				if (equipedGunId == id && player != null)
				{
					ownGuns[index].OnUnEquip(player);
				}
				ownGuns[index] = gun;
			}
			else
			{
				ownGuns.Add(gun);
			}
			AddGunHistory(id);
			SaveManager.Inst.Game.findGuns[(int)id] = true;

			if (equipedGunId == id)
			{
				equipedGunId = GunIds.None;
			}
			ChangeGun(id);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.GunAdd, id));
		}

		/// <summary>
		/// dir is the direction of the gun display's swap animation: 1 or -1, 0 for none.
		/// </summary>
		public void ChangeGun(GunIds id, int dir = 1)
		{
			var player = GetPlayer();
			var old = EquipedGun;
			if (old != null && player != null)
			{
				old.OnUnEquip(player);
			}

			equipedGunId = id;
			var gun = EquipedGun;
			if (gun != null && player != null)
			{
				gun.OnEquip(player);
			}

			KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.ChangeGun, gun == null ? null : new GunChangeEvent(gun, dir)));
		}

		/// <summary>
		/// Removing the equipped gun equips the first one left, or nothing.
		/// </summary>
		public void RemoveGun(GunIds id)
		{
			var gun = GetOwnedGun(id);
			if (gun == null)
			{
				return;
			}

			if (equipedGunId == id)
			{
				var player = GetPlayer();
				if (player != null)
				{
					gun.OnUnEquip(player);
				}
				equipedGunId = GunIds.None;
				ownGuns.Remove(gun);
				ChangeGun(ownGuns.Count > 0 ? ownGuns[0].id : GunIds.None, 0);
			}
			else
			{
				ownGuns.Remove(gun);
			}
		}

		public bool HasGun(GunIds id)
		{
			return GetOwnedGun(id) != null;
		}

		public bool HasNoGun()
		{
			return ownGuns.Count == 0;
		}

		public OwnedGun GetOwnedGun(GunIds id)
		{
			for (int i = 0; i < ownGuns.Count; i++)
			{
				if (ownGuns[i].id == id)
				{
					return ownGuns[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Upgrades the equipped gun: damage multiplier up by damageAdd, cooldown multiplier down
		/// by cooldownSub, ammo multiplied by ammoMulti.
		/// </summary>
		public void UpgradeGun(float damageAdd, float cooldownSub, float ammoMulti)
		{
			var gun = EquipedGun;
			if (gun == null)
			{
				return;
			}

			gun.damageMulti += damageAdd;
			gun.cooldownMulti -= cooldownSub;
			gun.ammo = Mathf.Clamp(Utils.CeilToInt(gun.ammo * ammoMulti), 0, 999);
			gun.isUpgraded = true;
			if (!upgradeGuns.Contains(gun.id))
			{
				upgradeGuns.Add(gun.id);
			}

			KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.UpgradeGun, gun));
		}

		public bool ContainsGunHistory(GunIds id)
		{
			return gunHistory.Contains(id);
		}

		/// <summary>
		/// Every gun held in this run, in the order they were first picked up.
		/// </summary>
		public List<GunIds> GetGunHistory()
		{
			return gunHistory;
		}

		private void AddGunHistory(GunIds id)
		{
			if (!gunHistory.Contains(id))
			{
				gunHistory.Add(id);
			}
		}

		// スキル================

		public bool HasSkill(SkillIds id)
		{
			return ownSkills.Contains(id);
		}

		/// <summary>
		/// Adds the skill, applies its one-time effect on the status and tells the listeners
		/// (Player resets its abilities on SkillAdd).
		/// </summary>
		public void GainSkill(SkillIds id)
		{
			if (!ownSkills.Contains(id))
			{
				ownSkills.Add(id);
			}
			SaveManager.Inst.Game.findSkills[(int)id] = true;

			var setting = SkillLoader.GetSkillSetting(id);
			switch (id)
			{
			case SkillIds.HpFullRecovery:
				HpFullRecovery();
				break;
			case SkillIds.MaxHpUp:
				MaxHp += (int)setting.fVal1;
				HpRecovery((int)setting.fVal1);
				break;
			case SkillIds.InstantHp:
				InstantHp += (int)setting.fVal1;
				break;
			case SkillIds.Revive:
				revivableHp = (int)setting.fVal1;
				break;
			case SkillIds.ShopDiscount:
				ShopDiscount += (int)setting.fVal1;
				break;
			case SkillIds.Critical:
				criticalPercent += (int)setting.fVal1;
				break;
			case SkillIds.MaxAmmoUp:
				maxAmmoUpRate += setting.fVal1;
				// Every gun held gets the new maximum at once.
				foreach (var gun in ownGuns)
				{
					gun.SetAmmo();
				}
				break;
			case SkillIds.GunCustomize:
				UpgradeGun(setting.fVal1, setting.fVal2, 1f);
				break;
			case SkillIds.PowerUpUntilDamaged:
				enablePowerUpUntilDamage = true;
				break;
			case SkillIds.NormalEnemyDamageUp:
				enableNormalEnemyDamageUp = true;
				break;
			case SkillIds.BossDamageUp:
				enableBossDamageUp = true;
				break;
			case SkillIds.LuckyUp:
				StageStatus.Current.luckUpCount = (int)setting.fVal1;
				SingletonMonoBehaviour<GUIManager>.Inst.ShowLuckyCanvas();
				break;
			}

			KdSubject.Trigger(new SystemEventData(SystemEventTypes.SkillAdd, id));
		}

		/// <summary>
		/// Takes the skill away and undoes the status changes that GainSkill made and that can be
		/// undone.
		/// </summary>
		public void RemoveSkill(SkillIds id)
		{
			if (!ownSkills.Remove(id))
			{
				return;
			}

			var setting = SkillLoader.GetSkillSetting(id);
			switch (id)
			{
			case SkillIds.MaxHpUp:
				MaxHp -= (int)setting.fVal1;
				break;
			case SkillIds.Revive:
				revivableHp = 0;
				break;
			case SkillIds.ShopDiscount:
				ShopDiscount -= (int)setting.fVal1;
				break;
			case SkillIds.Critical:
				criticalPercent -= (int)setting.fVal1;
				break;
			case SkillIds.MaxAmmoUp:
				maxAmmoUpRate -= setting.fVal1;
				break;
			case SkillIds.PowerUpUntilDamaged:
				enablePowerUpUntilDamage = false;
				break;
			case SkillIds.NormalEnemyDamageUp:
				enableNormalEnemyDamageUp = false;
				break;
			case SkillIds.BossDamageUp:
				enableBossDamageUp = false;
				break;
			}

			KdSubject.Trigger(new SystemEventData(SystemEventTypes.SkillRemove, id));
		}

		/// <summary>
		/// VRボス戦: the guns and skills checked in the VR loadout (GameData.useVRGuns/useVRSkills)
		/// are given for the battle.
		/// </summary>
		public void GetVirtualBossBattleItems()
		{
			var game = SaveManager.Inst.Game;
			foreach (var pair in game.useVRGuns)
			{
				if (pair.Value && !HasGun((GunIds)pair.Key))
				{
					GainGun((GunIds)pair.Key);
				}
			}
			foreach (var pair in game.useVRSkills)
			{
				if (pair.Value && !HasSkill((SkillIds)pair.Key))
				{
					GainSkill((SkillIds)pair.Key);
				}
			}
		}

		private static Player GetPlayer()
		{
			return PlayingManager.Exist() ? SingletonMonoBehaviour<PlayingManager>.Inst.Player : null;
		}
	}
}
