/*
 * A talk event that shows a message numbered by stage progress, and snaps the clerk's animation to
 * Idle without blending when the component is disabled.
 */
using UnityEngine;

namespace Alvimex
{
	public class ShopChanTalk : PlayerEvent
	{
		public string id;

		protected override void ExecuteImpl()
		{
			base.ExecuteImpl();
			fukidashiPoint.ShowParallel(id + StageStatus.Current.stageProgress.ToString(), Consts.fukidashiDuration, false, Finish);
		}

		// R: OnDisableは臨戦態勢になる時なのでここで呼ぶ
		void OnDisable()
		{
			skAnimation.AnimationState.SetAnimation(0, "Idle", true).MixDuration = 0f;
		}
	}
}
