/*
 * Debug button that views and toggles one boss's meet and beat bits in the save's boss play data.
 * SetFlag picks the bit and label and paints each text red if its bit is already set. OnMeat and
 * OnWin then flip that bit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex.KdDebug
{
	public class BossPlayDataDebugButton : MonoBehaviour
	{
		[SerializeField]
		private Text meat;
		[SerializeField]
		private Text win;
		[SerializeField]
		private Text label;

		/// <summary>
		/// Single-bit mask into BossFlags chosen by SetFlag; OnMeat and OnWin use it, so SetFlag
		/// must run first.
		/// </summary>
		private int flag;

		public void SetFlag(int index)
		{
			// Indices 0 to 10 map straight to bits 0 to 10. The label key is built from index/2
			// plus "Adv" for odd indices, so index 3 gives bit 8 and "Boss1Adv_Name".
			if (index <= 10)
			{
				flag = 1 << index;
				label.text = LangManager.Inst.GetWord("Boss" +
					(index / 2) + (index % 2 == 1 ? "Adv" : "") + "_Name");
			}
			else
			{
				// Indices above 10 skip to bit index+9 and use a fixed name. Index 11 gives bit 20
				// and "Idol", and index 14 gives bit 23 and "Summoner".
				flag = 1 << (index + 9);

				label.text = new string[] { "Idol", "Magician", "Jump", "Summoner" }[index - 11];
			}

			if (SaveManager.Inst.Game.bossPlayData.meet.HasFlag((BossFlags)flag))
			{
				meat.color = Color.red;
			}

			if (SaveManager.Inst.Game.bossPlayData.beat.HasFlag((BossFlags)flag))
			{
				win.color = Color.red;
			}
		}

		public void OnMeat()
		{
			var data = SaveManager.Inst.Game.bossPlayData;
			// XOR flips only this button's bit, leaving the other bosses' flags unchanged.
			data.meet ^= (BossFlags)flag;
			meat.color = Color.red;
		}
		public void OnWin()
		{
			var data = SaveManager.Inst.Game.bossPlayData;
			data.beat ^= (BossFlags)flag;
			win.color = Color.red;
		}
	}
}
