using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// 目標地点へのジャンプ。Throws the character on a ballistic arc that lands on the target (kept
	/// ClampOffset inside the room), with an optional landing marker and start/land effects.
	/// </summary>
	public class KdCharacterTargetJump : KdCharacterAbility
	{
		[SerializeField] private Transform regionPrefab;
		public EffectDefine startEffect;
		public EffectDefine landEffect;
		public bool showRegion = true;

		private bool isJumping;
		private bool isLeftGround;

		/// <summary>
		/// Distance kept from the room's walls for the landing point.
		/// </summary>
		public float ClampOffset { get; set; } = 1f;

		/// <summary>
		/// The launch velocity of the last jump.
		/// </summary>
		public Vector3 Velocity { get; private set; }

		/// <summary>
		/// The landing marker while it is shown.
		/// </summary>
		public Transform Region { get; private set; }

		public bool IsJumping => isJumping;

		/// <summary>
		/// Jumps to targetPos, leaving the ground at angle degrees. Does nothing in the air.
		/// </summary>
		public void StartJump(Vector3 targetPos, float angle)
		{
			if (controller != null && !controller.Grounded)
			{
				return;
			}
			ForceStartJump(targetPos, angle);
		}

		/// <summary>
		/// Jumps even when not on the ground.
		/// </summary>
		public void ForceStartJump(Vector3 targetPos, float angle)
		{
			if (controller == null)
			{
				controller = GetComponent<TopDownController3D>();
			}
			targetPos = ClampTarget(targetPos);
			Velocity = CalcVelocity(transform.position, targetPos, angle);

			HideRegion();
			if (showRegion && regionPrefab != null)
			{
				Region = Pool.Effects.Spawn(regionPrefab, new Vector3(targetPos.x, 0, targetPos.z), Quaternion.identity);
			}
			if (startEffect != null)
			{
				startEffect.Play(transform.position, Vector3.forward);
			}

			isJumping = true;
			isLeftGround = false;
			controller.Jump(Velocity);
		}

		/// <summary>
		/// Jumps to where a target moving at targetVelocity will be when the jump lands.
		/// </summary>
		public void StartJumpPredict(Vector3 targetPos, Vector3 targetVelocity, float angle)
		{
			var v = CalcVelocity(transform.position, ClampTarget(targetPos), angle);
			var horizontal = new Vector3(v.x, 0, v.z).magnitude;
			var distance = Vector3.Distance(transform.GetXZPosition(), new Vector3(targetPos.x, 0, targetPos.z));
			float flightTime = horizontal > 0 ? distance / horizontal : 0;
			targetVelocity.y = 0;
			StartJump(targetPos + targetVelocity * flightTime, angle);
		}

		public void HideRegion()
		{
			if (Region != null)
			{
				if (Region.gameObject.activeSelf)
				{
					Pool.Effects.Despawn(Region);
				}
				Region = null;
			}
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			if (!isJumping || controller == null)
			{
				return;
			}
			if (!controller.Grounded)
			{
				isLeftGround = true;
			}
			else if (isLeftGround || controller.JustGotGrounded)
			{
				isJumping = false;
				HideRegion();
				if (landEffect != null)
				{
					landEffect.Play(transform.position, Vector3.forward);
				}
			}
		}

		private Vector3 ClampTarget(Vector3 targetPos)
		{
			if (PlayingManager.Exist() && SingletonMonoBehaviour<PlayingManager>.Inst.Room != null)
			{
				return SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPosNoSample(targetPos, ClampOffset);
			}
			return targetPos;
		}

		/// <summary>
		/// The launch velocity for a throw at angle degrees under the controller's gravity that
		/// passes through to.
		/// </summary>
		private Vector3 CalcVelocity(Vector3 from, Vector3 to, float angle)
		{
			float g = controller != null ? controller.Gravity : -Physics.gravity.y;
			var flat = new Vector3(to.x - from.x, 0, to.z - from.z);
			float d = flat.magnitude;
			float h = to.y - from.y;
			float rad = angle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(rad);
			float denom = 2f * cos * cos * (d * Mathf.Tan(rad) - h);
			float speed = denom > 0 ? Mathf.Sqrt(g * d * d / denom) : Mathf.Sqrt(g * Mathf.Max(d, 0.01f));
			var dir = d > 0 ? flat / d : Vector3.zero;
			return dir * (speed * cos) + Vector3.up * (speed * Mathf.Sin(rad));
		}
	}
}
