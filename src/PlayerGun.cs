/*
 * Fires the equipped gun through a GunTrigger component, kept one per gun id under gunPoint, and
 * switches guns with GunChangeL/R. HandleInput decides each frame whether to start a shot. Shot
 * then fills the current trigger with damage, speed and skill flags, starts it, spends one round
 * and sets the next allowed time from GetCoolTime. isShooting stays true from Shot until the
 * trigger reports IsShotEnd, the gun is put away, the trigger changes or the component is
 * disabled. While it is true, no new shot starts. A ChangeGun player event, heard between OnEnable
 * and OnDisable, makes SetTrigger swap the active trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// プレイヤーの射撃。Fires the equipped gun's trigger from gunPoint while the gun is held (the
	/// equip constraint is on), with the gun's cooldown and ammo, and switches guns with
	/// GunChangeL/R.
	/// </summary>
	public class PlayerGun : KdCharacterAbility, IObserver<PlayerEventData>
	{
		public Transform gunPoint;
		[SerializeField] private GameObject gunModel;
		[SerializeField] private float changeTargetCooldown = 0.15f;

		/// <summary>
		/// Triggers already created, by gun id. A trigger is reused when its gun is equipped again,
		/// and only the current one stays active.
		/// </summary>
		private readonly Dictionary<GunIds, GunTrigger> triggers = new Dictionary<GunIds, GunTrigger>(10);
		private GunTrigger currentTrigger;
		private bool isEquipGunConstraint = true;
		private bool isShooting;
		/// <summary>
		/// Time.time from which the next shot may start. Shot sets it from GetCoolTime.
		/// </summary>
		private float nextShotTime;
		private float changeTargetEndTime;

		public float CooldownMulti { get; set; } = 1f;
		public float BulletVelocityMulti { get; set; } = 1f;

		/// <summary>
		/// While true, ToggleEquipGunConstraint is ignored (attacks are disabled).
		/// </summary>
		public bool IsLockGunConstraint { get; set; }

		/// <summary>
		/// Called after every shot (the gun display plays its fire animation).
		/// </summary>
		public Action OnShot { get; set; }

		/// <summary>
		/// Holds the gun (true) or puts it away for melee, damage and the like (false).
		/// </summary>
		public void ToggleEquipGunConstraint(bool toggle)
		{
			if (IsLockGunConstraint)
			{
				return;
			}
			isEquipGunConstraint = toggle;
			// Putting the gun away cuts off a shot still running, so the trigger gets OnShotExit.
			if (!toggle)
			{
				EndShot();
			}
			if (gunModel != null)
			{
				gunModel.SetActive(toggle && PlayerStatus.Current.EquipedGun != null);
			}
		}

		/// <summary>
		/// The cooldown of the equipped gun with every multiplier applied.
		/// </summary>
		public float GetCoolTime()
		{
			var gun = PlayerStatus.Current.EquipedGun;
			if (gun == null)
			{
				return 0;
			}
			float triggerMulti = currentTrigger != null ? currentTrigger.CooldownMulti() : 1f;
			// For example, cooldown 0.5, CooldownMulti 1, gun.cooldownMulti 0.8 and a trigger
			// multiplier of 1 give 0.4 seconds.
			return gun.Data.cooldown * CooldownMulti * gun.cooldownMulti * triggerMulti;
		}

		/// <summary>
		/// A short pause in shooting after the aim switches target, so no shot goes to the old
		/// direction.
		/// </summary>
		public void SetChangeTargetCooldown()
		{
			changeTargetEndTime = Time.time + changeTargetCooldown;
		}

		public bool CanOpenGunSelector()
		{
			return AbilityPermitted && !IsLockGunConstraint;
		}

		protected override void Initialization()
		{
			base.Initialization();
			SetTrigger(PlayerStatus.Current.EquipedGunId);
		}

		protected override void HandleInput()
		{
			base.HandleInput();
			var status = PlayerStatus.Current;
			if (status == null)
			{
				return;
			}

			// Switching needs two or more owned guns. L wins when both are pressed in the same
			// frame.
			if (AbilityPermitted && status.OwnGuns.Count > 1)
			{
				if (inputManager.GunChangeL.WasPressedThisFrameAndEnabled())
				{
					ChangeGunByDir(-1);
				}
				else if (inputManager.GunChangeR.WasPressedThisFrameAndEnabled())
				{
					ChangeGunByDir(1);
				}
			}

			var gun = status.EquipedGun;
			if (gun == null || currentTrigger == null)
			{
				return;
			}

			bool pressing = inputManager.Fire.IsPressedAndEnabled();
			// A running shot only receives the held button and ends when the trigger says so. No
			// new shot starts before that.
			if (isShooting)
			{
				if (pressing)
				{
					currentTrigger.OnButtonPressing();
				}
				if (currentTrigger.IsShotEnd())
				{
					EndShot();
				}
				return;
			}

			// The trigger's release-to-fire setting is checked first. Otherwise an auto gun fires
			// on every frame the button is held, with CanShot's cooldown spacing the shots, and
			// other guns fire once per press.
			bool fire;
			if (currentTrigger.isButtonReleasedShot)
			{
				fire = inputManager.Fire.WasReleasedThisFrameAndEnabled();
			}
			else if (gun.Data.isAutoShot)
			{
				fire = pressing;
			}
			else
			{
				fire = inputManager.Fire.WasPressedThisFrameAndEnabled();
			}

			if (fire && CanShot(gun))
			{
				Shot(gun);
			}
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			// Shot sets the fire flag, and it is cleared here once the shot has ended.
			if (character != null && character.animParam != null && character.animParam.fire && !isShooting)
			{
				character.animParam.fire = false;
			}
		}

		private bool CanShot(OwnedGun gun)
		{
			return AbilityPermitted
				&& isEquipGunConstraint
				&& !IsLockGunConstraint
				&& !gun.IsEmpty()
				&& Time.time >= nextShotTime
				&& Time.time >= changeTargetEndTime
				&& character.ConditionState.CurrentState == KdCharacterConditions.Normal
				&& subState.CurrentState != KdSubStates.Meleeing;
		}

		private void Shot(OwnedGun gun)
		{
			var status = PlayerStatus.Current;
			var data = gun.Data;

			float damageMulti = gun.damageMulti;
			if (status.HasSkill(SkillIds.GunPowerUp))
			{
				damageMulti *= 1f + SkillLoader.GetSkillSetting(SkillIds.GunPowerUp).fVal1;
			}
			if (status.enablePowerUpUntilDamage)
			{
				damageMulti *= 1f + SkillLoader.GetSkillSetting(SkillIds.PowerUpUntilDamaged).fVal1;
			}
			// Random.Range with ints gives 0 to 99, so a criticalPercent of 30 makes 30 of the 100
			// values critical. isAllCritical skips the roll.
			bool isCritical = status.isAllCritical || UnityEngine.Random.Range(0, 100) < status.criticalPercent;
			if (isCritical)
			{
				// The multipliers stack: gun 1 with GunPowerUp fVal1 0.2 gives 1.2, and a critical
				// makes it 2.4.
				damageMulti *= 2f;
			}

			// The trigger's fields are refilled before every Shot, so changes to the gun's data or
			// the skills apply from the next shot.
			currentTrigger.BaseDamage = data.damage;
			currentTrigger.Velocity = data.speed * BulletVelocityMulti;
			currentTrigger.HitForce = data.hitForce;
			currentTrigger.ReflectEnabled = status.HasSkill(SkillIds.GunReflect);
			currentTrigger.PenetrateEnabled = status.HasSkill(SkillIds.GunPenetrate);
			currentTrigger.DamageMulti = damageMulti;
			currentTrigger.IsCritical = isCritical;
			currentTrigger.Shot();
			isShooting = true;

			gun.OnShot(1);
			nextShotTime = Time.time + GetCoolTime();

			if (data.shotClip != null)
			{
				SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(data.shotClip);
			}
			if (data.muzzleFlashPrefab != null)
			{
				Pool.Effects.Spawn(data.muzzleFlashPrefab, gunPoint.position, gunPoint.rotation);
			}
			SingletonMonoBehaviour<CameraManager>.Inst.GunShake(data.shake);
			character.animParam.fire = true;
			OnShot?.Invoke();
		}

		private void EndShot()
		{
			// This guard makes OnShotExit reach the trigger once per shot, since toggling, trigger
			// changes and OnDisable all call this method.
			if (!isShooting)
			{
				return;
			}
			isShooting = false;
			if (currentTrigger != null)
			{
				currentTrigger.OnShotExit();
			}
		}

		/// <summary>
		/// The next (dir 1) or previous (dir -1) owned gun, wrapping around.
		/// </summary>
		private void ChangeGunByDir(int dir)
		{
			var status = PlayerStatus.Current;
			var guns = status.OwnGuns;
			int index = guns.IndexOf(status.EquipedGun);
			// Adding Count keeps C#'s negative remainder in range. Index 0, dir -1 and 3 guns give
			// ((-1 % 3) + 3) % 3 = 2, the last gun.
			int next = ((index + dir) % guns.Count + guns.Count) % guns.Count;
			status.ChangeGun(guns[next].id, dir);
		}

		/// <summary>
		/// Makes the trigger of the gun current, creating it under gunPoint the first time.
		/// </summary>
		private void SetTrigger(GunIds id)
		{
			EndShot();
			if (currentTrigger != null)
			{
				currentTrigger.gameObject.SetActive(false);
			}
			// This is cleared before the lookup, so an id of None or a gun without a trigger
			// prefab leaves no trigger, and HandleInput then stops before firing.
			currentTrigger = null;
			if (id == GunIds.None)
			{
				if (gunModel != null)
				{
					gunModel.SetActive(false);
				}
				return;
			}

			if (!triggers.TryGetValue(id, out var trigger) || trigger == null)
			{
				var prefab = GunLoader.GetGun(id).gunTrigger;
				if (prefab == null)
				{
					return;
				}
				trigger = Instantiate(prefab, gunPoint);
				// The local pose is zeroed so the trigger fires from gunPoint's position and
				// direction.
				trigger.transform.localPosition = Vector3.zero;
				trigger.transform.localRotation = Quaternion.identity;
				triggers[id] = trigger;
			}
			trigger.gameObject.SetActive(true);
			currentTrigger = trigger;
			if (gunModel != null)
			{
				gunModel.SetActive(isEquipGunConstraint);
			}
		}

		public override void ResetAbility()
		{
			base.ResetAbility();
			// Only the multipliers are reset here. The created triggers and the current gun stay
			// as they are.
			CooldownMulti = 1f;
			BulletVelocityMulti = 1f;
		}

		public void OnTrigger(PlayerEventData eventData)
		{
			if (eventData.eventType == PlayerEventTypes.ChangeGun)
			{
				SetTrigger(PlayerStatus.Current.EquipedGunId);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			KdSubject.AddListener<PlayerEventData>(this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			KdSubject.RemoveListener<PlayerEventData>(this);
			// A shot still running when the component is disabled is ended, so its trigger gets
			// OnShotExit.
			EndShot();
		}
	}
}
