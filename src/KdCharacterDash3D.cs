/*
 * Performs a dash: a straight run on the ground plane at a fixed speed for a fixed time, with
 * forced invincibility while it lasts. DashStart sets the direction, counts the dash, switches the
 * movement state to Dashing and drives the controller. ProcessAbility keeps pushing that velocity
 * each frame until the dash ends. CanDash limits the dashes in a row, and DashStart does not call
 * it itself.
 */
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// ダッシュ。A dash runs straight for dashDuration at dashSpeed, invincible. Up to
	/// maxSequenceDash dashes can follow each other; the count comes back once dashCooldown has
	/// passed after the last one.
	/// </summary>
	public class KdCharacterDash3D : KdCharacterAbility
	{
		[SerializeField] protected float dashDuration = 0.2f;
		[SerializeField] protected float dashSpeed = 20f;
		[SerializeField] protected float dashCooldown = 0.3f;
		public int maxSequenceDash = 1;

		protected int dashCount;
		private bool isDashing;
		private float dashEndTime;
		private float dashStopTime = -999f;
		private Vector3 dashDir;
		private TargetBase target;

		protected override void Awake()
		{
			base.Awake();
			target = GetComponent<TargetBase>();
		}

		protected override void HandleInput()
		{
			base.HandleInput();
		}

		public bool IsDashing()
		{
			return isDashing;
		}

		public bool CanDash()
		{
			if (!AbilityPermitted || isDashing)
			{
				return false;
			}
			if (character != null && character.ConditionState.CurrentState != KdCharacterConditions.Normal)
			{
				return false;
			}
			return dashCount < maxSequenceDash;
		}

		public virtual void DashStart(Vector3 dir)
		{
			// The direction is flattened to the ground plane, and a zero input normalizes to zero,
			// so the dash then stays in place.
			dir.y = 0;
			dashDir = dir.normalized;
			isDashing = true;
			dashCount++;
			dashEndTime = Time.time + dashDuration;

			if (character != null)
			{
				character.MovementState.ChangeState(KdMovementStates.Dashing);
			}
			if (controller != null)
			{
				controller.SetMovement(dashDir * dashSpeed);
			}
			if (target != null)
			{
				target.SetForceInvincible(true);
			}
		}

		public virtual void DashStop()
		{
			// Makes the calls from ResetAbility and OnDisable do nothing when no dash is running,
			// so they don't force Idle or stop the controller.
			if (!isDashing)
			{
				return;
			}
			isDashing = false;
			dashStopTime = Time.time;
			if (controller != null)
			{
				controller.SetMovement(Vector3.zero);
			}
			if (character != null)
			{
				character.MovementState.ChangeState(KdMovementStates.Idle);
			}
			if (target != null)
			{
				target.SetForceInvincible(false);
			}
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			if (isDashing)
			{
				// A dash is cut by damage or death as well as by its time running out.
				if (Time.time >= dashEndTime || (character != null && character.ConditionState.CurrentState != KdCharacterConditions.Normal))
				{
					DashStop();
				}
				else if (controller != null)
				{
					controller.SetMovement(dashDir * dashSpeed);
				}
			}
			else if (dashCount > 0 && Time.time >= dashStopTime + dashCooldown)
			{
				dashCount = 0;
			}
		}

		public override void ResetAbility()
		{
			base.ResetAbility();
			DashStop();
			// DashStop keeps the count, so the reset clears it here.
			dashCount = 0;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			DashStop();
		}
	}
}
