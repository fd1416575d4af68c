/*
 * Shows a letter message numbered by the shop-letter read count captured at Awake, and advances
 * the shared count the first time the letter is read.
 */
namespace Alvimex
{
	public class ShopChanLetter : PlayerEvent
	{
		string id = "M_ShopLetter";
		int tmpCount;

		protected override void Awake()
		{
			base.Awake();

			tmpCount = StageStatus.Current.shopLetterReadCount;
		}

		protected override void ExecuteImpl()
		{
			base.ExecuteImpl();

			// この手紙が初めて話しかけられた場合はカウントを進める
			// 被り防止
			if (tmpCount == StageStatus.Current.shopLetterReadCount)
				StageStatus.Current.shopLetterReadCount++;

			fukidashiPoint.ShowParallel(id + tmpCount.ToString(),  Consts.fukidashiDuration, false, Finish);
		}
	}
}
