/*
 * Alternates at every changeDirTime between a random left or right sideways velocity and the
 * initial velocity. With changeDirTime 0.5, it goes sideways at 0.5 s and resumes its initial
 * course at 1.0 s.
 */
namespace Alvimex
{
	using UnityEngine;

	public class KakukakuProjectile : EnemyProjectile
	{
		/** 上下に変更する間隔 */
		[SerializeField] private float changeDirTime;

		bool isHorizontal;
		float tmpDirTime; //方向を切り替えてからの経過時間
		protected override void Update()
		{
			base.Update();

			tmpDirTime += Time.deltaTime;
			//変更する時間を超えたとき、変更する方向を切り替える
			if(tmpDirTime >= changeDirTime)
			{
				tmpDirTime = 0;
				isHorizontal = !isHorizontal;
				if(isHorizontal)
				{
					Velocity = Utils.Lottery01() ? Vector3.right * bulletSpeed : -Vector3.right * bulletSpeed;
				}
				else
				{
					Velocity = initialVelocity;
				}
			}
		}
	}
}
