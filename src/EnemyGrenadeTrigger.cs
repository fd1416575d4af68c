/*
 * Lobs num projectiles from shotPoint on fixed-angle parabolas toward the player's XZ position.
 * The target can be kept ahead of the enemy, replaced by FixPos, led by the flight time, jittered
 * by randomPosRange and clamped into the room with a 0.5 margin. An EnemyProjectile gets a region
 * marker at the landing point and its velocity; any other bullet with a Rigidbody just gets the
 * velocity.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
	public class EnemyGrenadeTrigger : EnemyGunTrigger
	{
		public int num;
		public int angle;
		public Transform regionPrefab;
		public bool isPredict;
		public bool isForwardOnly;
		public float randomPosRange;
		public bool useFixPos;
		public Vector3 FixPos { get; set; }

		protected override IEnumerator Shot()
		{
			//遅延処理
			if (startDelayWait != null)
				yield return startDelayWait;

			ShotForward = shotPoint.right;
			ShotPosition = shotPoint.position;
			PlayMuzzleFlash();
			PlayLightEffect();

			for (int i = 0; i < num; i++)
			{
				Transform t = SpawnBullet();
				GravityScale gravityScale = t.GetComponent<GravityScale>();
				Vector3 player = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.GetXZPosition();

				//自分の進行方向制限
				if (isForwardOnly)
				{
					// The target x is clamped so it never lies behind the enemy along its facing,
					// taken from transform.right.x.
					if (transform.right.x > 0)
					{
						player.x = Mathf.Clamp(player.x, transform.position.x, 9999);
					}
					else
					{
						player.x = Mathf.Clamp(player.x, -9999, transform.position.x);
					}
				}

				// FixPos replaces the computed target, but with isPredict set it is still led and
				// jittered below.
				if (useFixPos)
				{
					player = FixPos;
				}

				Vector3 vel;

				// Each bullet needs a GravityScale component, and the scaled gravity is used both
				// for the arc and for the lead. Example: vel.y of 5 with an effective gravity of
				// 10 gives a 1 s flight, so a player moving at (2, 0, 0) is led by 2 along x.
				float gY = Physics.gravity.y * gravityScale.gravityScale;

				//主人公の位置に撃つ
				if (isPredict)
				{
					//仮の角度の時の移動時間を計算で求める
					vel = Utils.GetParabolaVelocityAngleFix(ShotPosition, player, angle, gY);

					//頂点に届くまでのTime->さらに落ちてくるまでのTime
					var upDownTime = 2f * vel.y / (-Physics.gravity.y * gravityScale.gravityScale);

					//主人公の予測位置に補正
					player += SingletonMonoBehaviour<PlayingManager>.Inst.Player.GetVelocity() * upDownTime;

					if (randomPosRange != 0)
					{
						player += Utils.GetInsideUnitCircle() * randomPosRange;
					}

					// The velocity is solved a second time for this led and clamped point, so the
					// arc lands where the player is expected to be.
					player = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPos(player, 0.5f);

					//主人公の予測位置の角度に補正
					vel = Utils.GetParabolaVelocityAngleFix(ShotPosition, player, angle, gY);
				}
				else
				{
					if (randomPosRange != 0)
					{
						player += Utils.GetInsideUnitCircle() * randomPosRange;
					}
					player = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPos(player, 0.5f);
					vel = Utils.GetParabolaVelocityAngleFix(ShotPosition, player, angle, gY);
				}

				if (t.TryGetComponent<EnemyProjectile>(out var pro))
				{
					// The region marker is spawned at the final target point. Velocity is assigned
					// after Shot() on the projectile.
					var obj = Pool.Effects.Spawn(regionPrefab, player, Quaternion.identity);
					pro.CircleRegion = obj;
					pro.Shot();
					pro.Velocity = vel;
				}
				else
				{
					if (t.TryGetComponent<Rigidbody>(out var body))
					{
						body.velocity = vel;
					}
				}

				if (attackReaction != null)
					attackReaction.OnAttack(this);

				//弾発射のクールタイム
				if (coolTimeWait != null)
					yield return coolTimeWait;
			}

			//遅延処理
			if (endDelayWait != null)
				yield return endDelayWait;

			if (attackReaction != null)
				attackReaction.OnAttackEnd(this);
		}
	}
}
