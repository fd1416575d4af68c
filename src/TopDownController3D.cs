using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// キャラクターの移動処理。Each frame the movement set by the abilities, the impacts (which fade
	/// with ImpactFalloff), the jump's air velocity and gravity move the object; the floor is the
	/// ground layer under the character, or y = 0 where none is found.
	/// </summary>
	public class TopDownController3D : MonoBehaviour
	{
		[SerializeField] private float gravity = 40f;
		[SerializeField] private float impactFalloff = 5f;
		[SerializeField] private float groundedTolerance = 0.05f;
		[SerializeField] private float sideCheckDistance = 0.1f;

		private CharacterController characterController;
		private Vector3 movement;
		private Vector3 impact;
		private Vector3 airVelocity;
		private float verticalSpeed;

		public float Gravity
		{
			get => gravity;
			set => gravity = value;
		}

		public float ImpactFalloff
		{
			get => impactFalloff;
			set => impactFalloff = value;
		}

		public bool GravityActive { get; set; } = true;
		public bool Grounded { get; private set; }
		public bool JustGotGrounded { get; private set; }

		/// <summary>
		/// Floor gimmicks (conveyors, nav links) leave the character alone while true.
		/// </summary>
		public bool IgnoreFloorGimmick { get; set; }

		/// <summary>
		/// The direction of the movement asked for, normalised; zero when standing.
		/// </summary>
		public Vector3 CurrentDirection { get; private set; }

		/// <summary>
		/// The velocity of the last frame's move.
		/// </summary>
		public Vector3 Velocity { get; private set; }

		protected virtual void Awake()
		{
			characterController = GetComponent<CharacterController>();
			Grounded = transform.position.y <= GetGroundY(transform.position) + groundedTolerance;
		}

		/// <summary>
		/// Horizontal movement velocity, kept until set again.
		/// </summary>
		public void SetMovement(Vector3 velocity)
		{
			velocity.y = 0;
			movement = velocity;
			CurrentDirection = velocity == Vector3.zero ? Vector3.zero : velocity.normalized;
		}

		/// <summary>
		/// A push that fades out with ImpactFalloff.
		/// </summary>
		public void Impact(Vector3 direction, float force)
		{
			direction.y = 0;
			impact += direction.normalized * force;
		}

		/// <summary>
		/// Adds to the push directly (callers pass per-frame amounts).
		/// </summary>
		public void AddForce(Vector3 force)
		{
			force.y = 0;
			impact += force;
		}

		public void ResetImpact()
		{
			impact = Vector3.zero;
		}

		public void CapImpact(float max)
		{
			impact = Vector3.ClampMagnitude(impact, max);
		}

		/// <summary>
		/// Leaves the ground with this velocity; the horizontal part lasts until landing.
		/// </summary>
		public void Jump(Vector3 velocity)
		{
			verticalSpeed = velocity.y;
			airVelocity = new Vector3(velocity.x, 0, velocity.z);
			Grounded = false;
			JustGotGrounded = false;
		}

		/// <summary>
		/// True when something blocks the way the character is moving.
		/// </summary>
		public bool CollidingSides()
		{
			var dir = movement + airVelocity + impact;
			dir.y = 0;
			if (dir == Vector3.zero)
			{
				return false;
			}
			float radius = characterController != null ? characterController.radius : 0.5f;
			var origin = transform.position + Vector3.up * 0.5f;
			return Physics.Raycast(origin, dir.normalized, radius + sideCheckDistance, LayerMasks.obstableMask);
		}

		protected virtual void Update()
		{
			float dt = Time.deltaTime;
			JustGotGrounded = false;
			// A disabled CharacterController does not move, like the engine's.
			if (dt <= 0 || (characterController != null && !characterController.enabled))
			{
				Velocity = Vector3.zero;
				return;
			}

			bool wasGrounded = Grounded;
			if (GravityActive && !Grounded)
			{
				verticalSpeed -= gravity * dt;
			}
			else if (!GravityActive && airVelocity == Vector3.zero)
			{
				verticalSpeed = 0;
			}

			var velocity = movement + impact + airVelocity + Vector3.up * verticalSpeed;
			var pos = transform.position + velocity * dt;

			float groundY = GetGroundY(pos);
			if (GravityActive && verticalSpeed <= 0 && pos.y <= groundY + groundedTolerance)
			{
				if (pos.y < groundY)
				{
					pos.y = groundY;
				}
				verticalSpeed = 0;
				airVelocity = Vector3.zero;
				Grounded = true;
			}
			else
			{
				Grounded = !GravityActive && pos.y <= groundY + groundedTolerance;
			}
			JustGotGrounded = Grounded && !wasGrounded;

			Velocity = (pos - transform.position) / dt;
			transform.position = pos;

			impact = Vector3.Lerp(impact, Vector3.zero, impactFalloff * dt);
			if (impact.sqrMagnitude < 0.0001f)
			{
				impact = Vector3.zero;
			}
		}

		private float GetGroundY(Vector3 pos)
		{
			if (Physics.Raycast(pos + Vector3.up, Vector3.down, out var hit, 50f, LayerMasks.groundMask))
			{
				return hit.point.y;
			}
			return 0f;
		}
	}
}
