/*
 * A crab boss variant that runs the base attack cycle (machine gun, n-way gun, bubble) alongside a
 * timed side-gate attack. Update counts to a random interval and then calls GateAttack, which
 * opens the right gate for a grenade or the left gate for a vertical missile, in a fixed rotation
 * of one grenade to three missiles. GateOpen fires the gateTriggers entry at the index it is
 * given, and OnAttackEnd closes the gate and lets the timer run again. Anger fires three
 * machine-gun bursts, then a run of missiles with the left gate held open. Health grows with the
 * money paid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Spine;

namespace Alvimex
{
	public class ShopchanCrab : CrabBoss
	{
		[Header("Shopchan"), SerializeField]
		private FukidashiPoint fukidashiPointMecha;
		[Header("Weapon"), SerializeField]
		private EnemyGunTrigger grenadeTrigger;
		[SerializeField]
		private EnemyVerticalMissileTrigger verticalMissileTrigger;
		[SerializeField]
		private float gateMinDuration;
		[SerializeField]
		private float gateMaxDuration;
		[SerializeField]
		private float angerGateDelay;
		[SerializeField]
		private int angerGateCount;
		[SerializeField]
		private EnemyGunTrigger nWayGunTrigger2;

		private float gateNextTime;
		private float gateTmpTime;
		private EnemyGunTrigger[] gateTriggers;
		private bool gateAttackEnabled;
		/// <summary>
		/// Starts true so the first gate attack is not blocked; GateAttack clears it and
		/// OnAttackEnd sets it again.
		/// </summary>
		private bool gateAttackFinished = true;
		/// <summary>
		/// While set, finishing vertical missiles neither closes the left gate nor ends the gate
		/// attack, so Anger's missile run keeps the gate open.
		/// </summary>
		private bool gateLock_L;
		private Coroutine coroutine;
		private int gateTriggerIndex;


		protected override void Awake()
		{
			base.Awake();
			deadAnimName = "DeadShopchan";
			crabMove.enabled = false;
			if (GameManager.Inst.IsVirtualBossBattle()) StageStatus.Current.shopchanPayMoney = 100;
			// Example: a payment of 100, which virtual boss battles force, gives 3000 + 100 * 10 =
			// 4000 HP.
			Hp = maxHp = 3000 + StageStatus.Current.shopchanPayMoney * 10;
			aimSpeed = 3f;
			BossId = "0";
			IsStrong = true;
			isAimPredict = true;
			// Gate rotation: one grenade, then the missile trigger three times in a row.
			gateTriggers = new[] { grenadeTrigger, verticalMissileTrigger, verticalMissileTrigger, verticalMissileTrigger };
			nWayGunTrigger2.attackReaction = this;
			grenadeTrigger.attackReaction = this;
			verticalMissileTrigger.attackReaction = this;

			states = new[]
			{
				EnemyStates.MachineGun,
				EnemyStates.NWayGun,
				EnemyStates.Bubble,
			};
			nextStateList = new List<EnemyStates>(states);
		}


		protected override IEnumerator Init_Enter()
		{
			skAnim.AnimationState.SetAnimation(0, "Idle", true);

			// リプレイ中はやらない
			if (!IsSkipInit())
			{
				yield return new WaitForSeconds(0.5f);
				fukidashiPointMecha.ShowParallel("M_ShopBattle2", 1.5f);
				yield return new WaitForSeconds(1.5f);

				TrackEntry t = skAnim.AnimationState.SetAnimation(0, "Init", false);
				t.TimeScale = 1.5f;
				yield return new WaitUntil(() => t.IsComplete);
				skAnim.AnimationState.SetAnimation(0, "Idle", true);
			}

			// The gate timer is armed only after the intro, so no gate attack can start during it.
			if (isRepeatState)
			{
				fsm.ChangeState(EnemyStates.Repeat);
			}
			else
			{
				NextFsm();
			}
			gateAttackEnabled = true;
			RefreshGateTime();
		}

		private void RefreshGateTime()
		{
			gateTmpTime = 0f;
			// A new interval between gateMinDuration and gateMaxDuration is drawn for each gate
			// attack.
			gateNextTime = UnityEngine.Random.Range(gateMinDuration, gateMaxDuration);
		}

		protected override void Update()
		{
			base.Update();

			if (IsDead()) return;

			// 射撃と射撃の間に行うと気持ち悪いので
			if (!gateAttackEnabled || !gateAttackFinished) return;

			// The timer is frozen while a gate is open, and GateAttack already zeroed it, so the
			// next interval counts from when that gate closes.
			gateTmpTime += Time.deltaTime;
			if (gateTmpTime >= gateNextTime)
			{
				GateAttack();
			}
		}

		protected override IEnumerator MachineGun_Enter()
		{
			// Runs the base routine as a separate coroutine and keeps it so AllClear can stop it;
			// this Enter method itself ends after one frame.
			coroutine = StartCoroutine(base.MachineGun_Enter());
			yield return null;
		}

		protected override IEnumerator NWayGun_Enter()
		{
			nWayGunAim.FadeIn();
			skAnim.AnimationState.SetAnimation(0, "Idle", true);
			skAnim.AnimationState.SetAnimation(7, "EmissionOnGun_L", false);
			nwayGunLight.ManualStart(1, -1f);
			yield return nwayGunWait.DelayWait;
			isNwayGunAimOn = false;
			// A coin flip picks one of the two n-way triggers, and the coroutine waits on whatever
			// that StartShot returns.
			yield return Utils.Lottery01() ? nWayGunTrigger.StartShot() : nWayGunTrigger2.StartShot();
			isNwayGunAimOn = true;
			nWayGunAim.FadeOut();
			yield return nwayGunWait.CooldownWait;
			NextFsm();
		}

		protected override IEnumerator Bubble_Enter()
		{
			coroutine = StartCoroutine(base.Bubble_Enter());
			yield return null;
		}

		private void GateAttack()
		{
			var nextTrigger = gateTriggers[gateTriggerIndex];
			// Example: the index runs 0 (grenade), 1, 2, 3 (missiles), then wraps to 0.
			gateTriggerIndex = (gateTriggerIndex + 1) % gateTriggers.Length;
			if (nextTrigger == grenadeTrigger)
			{
				skAnim.AnimationState.SetAnimation(2, "MiniCrabOpen_R", false);
			}
			else
			{
				skAnim.AnimationState.SetAnimation(3, "MiniCrabOpen_L", false);
			}
			// Blocks Update from starting another gate attack until OnAttackEnd reports that the
			// trigger has finished.
			gateAttackFinished = false;
			RefreshGateTime();
		}

		protected override void GateOpen(int gateIndex)
		{
			gateTriggers[gateIndex].StartShot();
		}


		protected override IEnumerator Anger_Enter()
		{
			AllClear();
			isAnger = true;
			isNwayGunAimOn = true;
			// Stops the timed gate attacks during the anger sequence; they resume at its end.
			gateAttackEnabled = false;
			grenadeTrigger.CancelShooting();
			TrackEntry t = skAnim.AnimationState.SetAnimation(0, "Anger", false);
			yield return new WaitUntil(() => t.IsComplete);
			machineGunAim.FadeIn();
			nWayGunAim.FadeIn();
			skAnim.AnimationState.SetAnimation(0, "Idle", true);
			skAnim.AnimationState.SetAnimation(4, "EmissionOnGun_R1", false);
			skAnim.AnimationState.SetAnimation(5, "EmissionOnGun_R2", false);
			skAnim.AnimationState.SetAnimation(6, "EmissionOnGun_R3", false);
			skAnim.AnimationState.SetAnimation(7, "EmissionOnGun_L", false);
			nwayGunLight.ManualStart(1, -1f);
			yield return doubleGunWait.DelayWait;
			machineGunIndex = 0;
			// Three machine-gun bursts, each turning off one right gun light (R3, then R2, then
			// R1); the second burst also starts the second n-way gun without waiting for it.
			for (int i = 0; i < 3; i++)
			{
				if (i == 0)
				{
					skAnim.AnimationState.SetAnimation(6, "EmissionOffGun_R3", false);
				}
				else if (i == 1)
				{
					skAnim.AnimationState.SetAnimation(5, "EmissionOffGun_R2", false);
					nWayGunTrigger2.StartShot();
				}
				else
				{
					skAnim.AnimationState.SetAnimation(4, "EmissionOffGun_R1", false);
				}
				yield return machineGunTrigger.StartShot();
			}
			machineGunAim.FadeOut();
			nWayGunAim.FadeOut();

			// One WaitForSeconds instance is reused for every missile in the run.
			var delay = new WaitForSeconds(angerGateDelay);
			skAnim.AnimationState.SetAnimation(2, "MiniCrabOpen_R", false);
			// Set before the left gate opens, so missiles ending during the run do not close it.
			gateLock_L = true;
			skAnim.AnimationState.SetAnimation(3, "MiniCrabOpen_L", false);
			// Example: with angerGateCount 3, three missiles fire, each after one angerGateDelay,
			// including the first.
			for (int i = 0; i < angerGateCount; i++)
			{
				yield return delay;
				verticalMissileTrigger.StartShot();
			}

			yield return doubleGunWait.CooldownWait;
			// Released after the cooldown, and the left gate is closed here explicitly because the
			// missile ends were ignored.
			gateLock_L = false;
			skAnim.AnimationState.SetAnimation(3, "MiniCrabClose_L", false);
			gateAttackEnabled = true;
			NextFsm();
		}

		protected override void AllClear()
		{
			base.AllClear();
			grenadeTrigger.CancelShooting();
			verticalMissileTrigger.CancelShooting();
			nWayGunTrigger2.CancelShooting();
			// Also stops the stored base MachineGun or Bubble coroutine started by those Enter
			// overrides.
			this.StopCoroutineNullOK(coroutine);
		}

		protected override void Dead_Enter()
		{
			base.Dead_Enter();
		}

		public override void OnAttack(EnemyGunTrigger trigger)
		{
			base.OnAttack(trigger);
			if (trigger == nWayGunTrigger2)
			{
				skAnim.AnimationState.SetAnimation(1, "Fire_L", false);
			}
		}

		public override void OnAttackEnd(EnemyGunTrigger trigger)
		{
			base.OnAttackEnd(trigger);
			if (trigger == nWayGunTrigger2)
			{
				skAnim.AnimationState.SetAnimation(7, "EmissionOffGun_L", false);
			}
			else if (trigger == grenadeTrigger)
			{
				skAnim.AnimationState.SetAnimation(2, "MiniCrabClose_R", false);
				// A finished grenade closes the right gate and lets the gate timer run again.
				gateAttackFinished = true;
			}
			else if (trigger == verticalMissileTrigger && !gateLock_L)
			{
				skAnim.AnimationState.SetAnimation(3, "MiniCrabClose_L", false);
				gateAttackFinished = true;
			}
		}

		protected override IEnumerator Repeat_Enter()
		{
			// Waits repeatDelay, then re-enters repeatState.
			yield return new WaitForSeconds(repeatDelay);
			fsm.ChangeState(repeatState);
		}
	}
}
