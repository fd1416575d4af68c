/*
 * Fires shotNum volleys as a coroutine, after an optional start delay and with a cooldown wait
 * between volleys. Volleys whose index is a multiple of normalBulletNum fire one bullet from
 * normalBulletPrefab with a randomized speed. The other volleys flash the muzzle and fire multiNum
 * default bullets at bulletSpeed. Every bullet is yawed by a curve-shaped random angle, and
 * attackReaction is told when the attack ends.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
	public class EnemyBubbleNormalBulletTrigger : EnemyNormalProbabilityTrigger
	{
		public Transform normalBulletPrefab;
		public int normalBulletNum;
		public float normalBulletSpeed;
		public float speedRandMulti;
		public AudioClip normalBulletClip;

		//弾の発射処理
		protected override IEnumerator Shot()
		{
			//遅延処理
			if (startDelayWait != null)
				yield return startDelayWait;

			for (int i = 0; i < shotNum; i++)
			{
				CalcShotVector();

				// Index 0 always fires the single bullet. With normalBulletNum 3, volleys 0, 3 and
				// 6 fire it and the rest fire the spread, so normalBulletNum must be non-zero.
				if ((i % normalBulletNum) != 0)
				{
					PlayMuzzleFlash();

					for (int j = 0; j < multiNum; j++)
					{
						var bullet = SpawnBullet().GetComponent<EnemyProjectile>();
						bullet.bulletSpeed = bulletSpeed;
						bullet.transform.AddEulerAnglesY(GetRandomAngle());
						bullet.Shot(GetRayOffset());
					}

				}
				else
				{
					SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(normalBulletClip);
					var bullet = SpawnBullet2().GetComponent<EnemyProjectile>();
					// The 1 is promoted to float, so the speed is scaled by a float between 1 and
					// speedRandMulti.
					bullet.bulletSpeed = normalBulletSpeed * Random.Range(1, speedRandMulti);
					bullet.transform.AddEulerAnglesY(GetRandomAngle());
					bullet.Shot(GetRayOffset());
				}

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

		protected Transform SpawnBullet2()
		{
			return Pool.EnemyAttacks.Spawn(normalBulletPrefab, ShotPosition, Quaternion.LookRotation(ShotForward));
		}

		float GetRandomAngle()
		{
			// Picks x uniformly over the curve's time span from 0 to its last key. With angle 40,
			// a curve value of 1 gives degree − angle/2 = 0, straight ahead, while 0 gives −20
			// before the Utils.GetRandomDir() factor.
			float curveStart = 0;
			float curveLast = curve.keys[curve.length - 1].time;
			var x = Random.Range(curveStart, curveLast);
			var degree = angle / 2 * curve.Evaluate(x);
			return Utils.GetRandomDir() * (degree - angle / 2);
		}
	}
}
