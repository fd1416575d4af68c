/*
 * Moves a homing projectile in a stepped path. It travels along x until it passes the room's x
 * limit, then clamps there and turns along z toward the player's side for a randomized distance.
 * It then heads along x toward the opposite side, and the cycle repeats. zDir is fixed once when
 * the shot is fired.
 */
namespace Alvimex
{
	using UnityEngine;

	public class KakukakuHoming : EnemyProjectile
	{
	//==============================================================
	// 定数・変数宣言
	//==============================================================
		/** 描画が途切れるz距離 */
		[SerializeField] private float zDistance = 2f;

		/** 消失時に再生するエフェクト */
		[SerializeField] private EffectDefine despawnEffect;

		/** 描画時にフィールドからはみ出ないようにランダムに動きを変更するときのランダム値 */
		[SerializeField] private float randomZMulti;

		/** xの限界値 */
		float xLimit;

		/** 次のzが表示されるラインと判定するz値 */
		float nextZ;

		/** zの移動方向 */
		int zDir;

	//==============================================================
	// メインルーチン・初期・状態処理
	//==============================================================

		public override void Shot(Vector3 rayOffset)
		{
			xLimit = SingletonMonoBehaviour<PlayingManager>.Inst.Room.maxCorner.x;
			zDir = (int)Mathf.Sign(SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position.z - transform.position.z);
			base.Shot(rayOffset);
		}

		protected override void Update()
		{
			base.Update();

			// Despawning stops the steering, though base movement has already run this frame.
			if(isDespawnCalled)
			{
				return;
			}

			//左右に移動している時
			if(transform.forward.x != 0)
			{
				//フィールドからはみ出していたら、z方向移動に切り替える
				if(Mathf.Abs(transform.position.x) > xLimit)
				{
					transform.SetPositionX(Mathf.Sign(transform.position.x) * xLimit);
					transform.forward = Vector3.forward * zDir;
					// Example: zDistance 2 and randomZMulti 0.25 give a z run of 1.5 to 2.5 units.
					nextZ = transform.position.z + zDistance * Random.Range(1 - randomZMulti, 1 + randomZMulti) * zDir;
					Velocity = transform.forward * bulletSpeed;
				}
			}
			else if(zDir < 0 && transform.position.z < nextZ || zDir > 0 && transform.position.z > nextZ)    //z方向に移動している時　＆　プレイヤーの距離だったら
			{
				//消失地点まで移動したら、軸を左右に戻す
				transform.forward = Vector3.right * -Mathf.Sign(transform.position.x);
				Velocity = transform.forward * bulletSpeed;
			}
		}


		public override void Despawn()
		{
			// The effect plays only on the first despawn.
			if(isDespawnCalled == false)
			{
				despawnEffect.Play(transform.position, Vector3.forward);
			}
			base.Despawn();
		}
	}
}
