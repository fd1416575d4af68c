/*
 * A thrown knife target that dies when hit by anything without the Fire damage flag. On death it
 * plays the parry sound, stops its projectile movement, and becomes a physics body knocked back
 * against the hit normal with spin. It despawns after despawnDelay.
 */
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
	public class ThrowKnife : TargetObject
	{
		[SerializeField]
		GameObject deadCol = default;
		[SerializeField]
		float despawnDelay = default;
		[SerializeField]
		float deadVelocity = default;
		[SerializeField]
		float deadTorque = default;
		[SerializeField]
		AudioClip parryClip = default;
		EnemyProjectile ep;

		protected override void Awake()
		{
			base.Awake();
			this.ep = GetComponent<EnemyProjectile>();
		}

		protected override void OnSpawned(SpawnPool pool)
		{
			base.OnSpawned(pool);
			this.deadCol.SetActive(false);
			// Kept kinematic while flying; OnDead hands it to physics.
			this.rigidbody3d.isKinematic = true;
		}

		protected override void OnHit(HitInfo hitInfo)
		{
			base.OnHit(hitInfo);

			if (!this.HasDamageSourceFlag(DamageSourceFlags.Fire))
			{
				this.Kill();
			}
		}

		protected override void OnDead()
		{
			// base.OnDead is delayed, so the knife stays in the scene while it tumbles.
			this.InvokeDelayTime(this.despawnDelay, () =>
			{
				base.OnDead();
			});
			SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(this.parryClip);
			this.ep.DisableMoveAndRay();
			this.deadCol.SetActive(true);
			this.rigidbody3d.isKinematic = false;
			// Knocked back opposite the last hit's normal at deadVelocity, with a spin around the
			// up axis.
			this.rigidbody3d.velocity = -this.LastHitInfo.normal * this.deadVelocity;
			this.rigidbody3d.AddTorque(Vector3.up * this.deadTorque, ForceMode.VelocityChange);
		}

		protected override bool IsEnableNoDamage() => true;
	}
}
