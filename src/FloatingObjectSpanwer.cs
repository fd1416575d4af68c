using TMPro;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Screen-space parent of the texts that pop up over characters: damage numbers and short
	/// notices over the player. Each text follows its world point and is removed after its show
	/// time. Speech bubbles that belong to nobody (BonusChoco, GunUpgrade) are parented here too.
	/// </summary>
	public class FloatingObjectSpanwer : SingletonMonoBehaviour<FloatingObjectSpanwer>
	{
		[SerializeField] private FloatingText damageTextPrefab;
		[SerializeField] private FloatingText noticeTextPrefab;
		[SerializeField] private float damageShowDuration = 0.6f;
		[SerializeField] private float noticeShowDuration = 1f;
		[SerializeField] private Color damageColor = Color.white;
		[SerializeField] private Color criticalColor = Color.yellow;
		[SerializeField] private Color recoverColor = Color.green;
		[SerializeField] private string fullTextId = "HpFull";
		[SerializeField] private string dashDisabledTextId = "DashDisabled";

		/// <summary>
		/// Shows one damage (or recovery) number at pos. Recoveries are shown with a plus sign.
		/// </summary>
		public void ShowDamage(Transform pos, DamageInfo info)
		{
			var text = Spawn(damageTextPrefab, pos, damageShowDuration);
			if (info.isRecover)
			{
				text.SetText("+" + Mathf.Abs(info.val).ToString());
				SetColor(text, recoverColor);
			}
			else
			{
				text.SetText(info.val.ToString());
				SetColor(text, info.isBlink ? criticalColor : damageColor);
			}
		}

		/// <summary>
		/// "HP is full" over the player, when a heal can't be taken.
		/// </summary>
		public void ShowFullText()
		{
			ShowNotice(fullTextId);
		}

		/// <summary>
		/// Told when a dash is pressed while dashing is not allowed.
		/// </summary>
		public void ShowDashDisabled()
		{
			ShowNotice(dashDisabledTextId);
		}

		private void ShowNotice(string textId)
		{
			var text = Spawn(noticeTextPrefab, PlayingManager.Inst.Player.floatingTextPos, noticeShowDuration);
			text.SetText(LangManager.Inst.GetWord(textId));
		}

		private FloatingText Spawn(FloatingText prefab, Transform target, float duration)
		{
			var text = Instantiate(prefab, transform);
			text.SetTarget(target);
			Destroy(text.gameObject, duration);
			return text;
		}

		private static void SetColor(FloatingText text, Color color)
		{
			text.GetComponentInChildren<TextMeshProUGUI>().color = color;
		}
	}
}
