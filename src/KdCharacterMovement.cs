using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// 歩き。The input (the stick for the player, or SetMovement from scripts and the
	/// pathfinder) becomes the controller's movement, with acceleration and deceleration.
	/// </summary>
	public class KdCharacterMovement : KdCharacterAbility
	{
		[SerializeField] private float walkSpeed = 6f;
		[SerializeField] private float acceleration = 60f;
		[SerializeField] private float deceleration = 60f;
		[SerializeField] private float idleThreshold = 0.05f;

		private Vector2 movementInput;
		private Vector3 currentVelocity;
		private float defaultWalkSpeed;

		public float MovementSpeed { get; set; }
		public float MovementSpeedMultiplier { get; set; } = 1f;

		/// <summary>
		/// While true the player's stick is ignored and only SetMovement moves the character.
		/// </summary>
		public bool ScriptDrivenInput { get; set; }

		protected override void Awake()
		{
			base.Awake();
			defaultWalkSpeed = walkSpeed;
			MovementSpeed = walkSpeed;
		}

		protected override void HandleInput()
		{
			base.HandleInput();
			if (ScriptDrivenInput)
			{
				return;
			}
			movementInput = inputManager.MoveAction.enabled ? inputManager.Movement : Vector2.zero;
		}

		/// <summary>
		/// x is the world x, y the world z; the length is kept (clamped to 1).
		/// </summary>
		public void SetMovement(Vector2 movement)
		{
			movementInput = Vector2.ClampMagnitude(movement, 1f);
		}

		/// <summary>
		/// Stops the input; the character slows down with its deceleration.
		/// </summary>
		public void StopMovement()
		{
			movementInput = Vector2.zero;
		}

		/// <summary>
		/// Stops at once, with no slide.
		/// </summary>
		public void StopMovementNoInertia()
		{
			movementInput = Vector2.zero;
			currentVelocity = Vector3.zero;
			if (controller != null)
			{
				controller.SetMovement(Vector3.zero);
			}
			if (character != null && character.animParam != null)
			{
				character.animParam.walk = false;
			}
		}

		public float GetMaxSpeed()
		{
			return MovementSpeed * MovementSpeedMultiplier;
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			if (controller == null || character == null)
			{
				return;
			}
			// A dash drives the controller itself.
			if (character.MovementState.CurrentState == KdMovementStates.Dashing)
			{
				currentVelocity = Vector3.zero;
				return;
			}

			Vector2 input = movementInput;
			if (!AbilityPermitted || character.ConditionState.CurrentState != KdCharacterConditions.Normal)
			{
				input = Vector2.zero;
			}

			var target = new Vector3(input.x, 0, input.y) * GetMaxSpeed();
			float rate = target.sqrMagnitude > currentVelocity.sqrMagnitude ? acceleration : deceleration;
			currentVelocity = Vector3.MoveTowards(currentVelocity, target, rate * Time.deltaTime);
			controller.SetMovement(currentVelocity);

			bool isWalking = currentVelocity.magnitude > idleThreshold;
			if (character.MovementState.CurrentState != KdMovementStates.Falling)
			{
				character.MovementState.ChangeState(isWalking ? KdMovementStates.Walking : KdMovementStates.Idle);
			}
			if (character.animParam != null)
			{
				character.animParam.walk = isWalking && input != Vector2.zero;
				if (input != Vector2.zero)
				{
					character.animParam.walkDir = new Vector3(input.x, 0, input.y).normalized;
				}
				character.animParam.walkSpeedMulti = MovementSpeedMultiplier;
			}
		}

		/// <summary>
		/// Back to the default speed; a scripted walk under way (ScriptDrivenInput) is left to end.
		/// </summary>
		public override void ResetAbility()
		{
			base.ResetAbility();
			MovementSpeed = defaultWalkSpeed;
			MovementSpeedMultiplier = 1f;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			currentVelocity = Vector3.zero;
		}
	}
}
