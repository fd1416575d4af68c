using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// ナイフ攻撃。Swings alternate direction while they follow each other within comboInterval; a
	/// press during a swing is kept and swung when it ends. A swing that hits nothing resets the
	/// melee sequence.
	/// </summary>
	public class PlayerMelee : KdCharacterAbility
	{
		[SerializeField] private PlayerMeleeArea meleeAreaPrefab;
		[SerializeField] private float comboInterval = 0.3f;

		private Player player;
		private PlayerMeleeArea currentArea;
		private bool isTurn;
		private bool isReserved;
		private bool isHitInSwing;
		private bool isFirstSwing = true;
		private float lastMeleeEndTime = -999f;

		/// <summary>
		/// Damage added to the knife by skills.
		/// </summary>
		public int DamageAdd { get; set; }

		/// <summary>
		/// Swing speed; 1 is normal.
		/// </summary>
		public float SpeedMulti { get; set; } = 1f;

		protected override void Awake()
		{
			base.Awake();
			player = GetComponent<Player>();
		}

		protected override void HandleInput()
		{
			base.HandleInput();
			if (!AbilityPermitted || !inputManager.Melee.WasPressedThisFrameAndEnabled())
			{
				return;
			}

			if (IsMeleeing())
			{
				isReserved = true;
				return;
			}

			if (character.ConditionState.CurrentState != KdCharacterConditions.Normal)
			{
				return;
			}

			bool isDashSlash = false;
			if (player.Dash.IsDashing())
			{
				// Slashing out of a dash needs the dash slash skill; the dash is shortened.
				if (!PlayerStatus.Current.HasSkill(SkillIds.MeleeDashSlash))
				{
					return;
				}
				player.Dash.DashCancel();
				isDashSlash = true;
			}
			StartMelee(isDashSlash);
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			// A dash or a hit taken cuts the swing.
			if (IsMeleeing() && (player.Dash.IsDashing() && !currentAreaIsDashSlash || character.ConditionState.CurrentState != KdCharacterConditions.Normal))
			{
				CancelMelee();
			}
		}

		private bool currentAreaIsDashSlash => currentArea != null && currentArea.IsDashSlash;

		private void StartMelee(bool isDashSlash)
		{
			var status = PlayerStatus.Current;
			// Follow-up swings within the interval swing back the other way.
			isTurn = Time.time <= lastMeleeEndTime + comboInterval ? !isTurn : false;
			if (!isTurn)
			{
				isFirstSwing = Time.time > lastMeleeEndTime + comboInterval;
			}
			isHitInSwing = false;
			isReserved = false;

			subState.ChangeState(KdSubStates.Meleeing);
			character.animParam.melee = true;
			character.animParam.meleeTurn = isTurn;
			character.animParam.meleeSpeed = SpeedMulti;

			var dir = player.Aim.AimVector;
			dir.y = 0;
			if (dir == Vector3.zero)
			{
				dir = Vector3.back;
			}
			var t = Pool.PlayerAttacks.Spawn(meleeAreaPrefab.transform, player.center.position, Quaternion.LookRotation(dir));
			currentArea = t.GetComponent<PlayerMeleeArea>();
			currentArea.SourceTargetBase = player;
			currentArea.DamageAdd = status.knifeDamageAdd + DamageAdd;
			currentArea.IsDashSlash = isDashSlash;

			bool isCritical = status.isAllCritical || isDashSlash || Random.Range(0, 100) < status.criticalPercent;
			// The first swing of a sequence is critical on enemies with the first attack skill.
			if (!isCritical && isFirstSwing && status.HasSkill(SkillIds.MeleeFirstAttack))
			{
				currentArea.IsEnemyOnlyCritical = true;
				isCritical = true;
			}
			currentArea.IsCritical = isCritical;
			if (isCritical)
			{
				currentArea.DamageMulti *= 2f;
			}
			currentArea.StartPlay(isTurn, SpeedMulti, this);
		}

		private void CancelMelee()
		{
			if (currentArea != null)
			{
				currentArea.StopPlay();
			}
			currentArea = null;
			isReserved = false;
			character.animParam.melee = false;
			subState.ChangeState(KdSubStates.Idle);
			lastMeleeEndTime = Time.time;
		}

		/// <summary>
		/// hitter is null for a parry.
		/// </summary>
		public void OnHit(AttackHitter hitter)
		{
			isHitInSwing = true;
		}

		/// <summary>
		/// From the animation: the swing is over.
		/// </summary>
		public void OnMeleeAnimationEnd()
		{
			if (!IsMeleeing())
			{
				return;
			}
			currentArea = null;
			character.animParam.melee = false;
			subState.ChangeState(KdSubStates.Idle);
			lastMeleeEndTime = Time.time;
			isFirstSwing = false;

			if (!isHitInSwing)
			{
				KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.MeleeSequenceReset));
			}

			if (isReserved && AbilityPermitted && character.ConditionState.CurrentState == KdCharacterConditions.Normal)
			{
				StartMelee(false);
			}
			isReserved = false;
		}

		public bool IsMeleeing()
		{
			return subState.CurrentState == KdSubStates.Meleeing;
		}

		/// <summary>
		/// A dash may start now: not swinging, or the swing has already hit.
		/// </summary>
		public bool IsDashEnabled()
		{
			return !IsMeleeing() || isHitInSwing;
		}

		/// <summary>
		/// A dash pressed during a swing that has not hit yet waits for its direction.
		/// </summary>
		public bool IsDashReserveEnabled()
		{
			return IsMeleeing() && !isHitInSwing;
		}

		public override void ResetAbility()
		{
			base.ResetAbility();
			DamageAdd = 0;
			SpeedMulti = 1f;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (character != null && IsMeleeing())
			{
				CancelMelee();
			}
		}
	}
}
