/*
 * Specialises the clerk for the shop: it fills the seven slots with one HP item, three guns and
 * three skills, varies its speech bubbles with numbered message variants, and records what the
 * player pays. When the stage records this clerk as dead, Start skips stocking, so no items
 * appear.
 */
using System;
using UnityEngine;

namespace Alvimex
{
	public class ShopChan : Clerk
	{
		[SerializeField] string robbedGreeting;
		[SerializeField] AudioClip buyClip = null;
		[SerializeField] GameObject shopDiscountGear = null;
		/// <summary>
		/// When set, the greeting runs only on the first enable.
		/// </summary>
		[SerializeField] public bool isGreetingOnce = false;
		bool isGreeted;

		protected override void Start()
		{
			if (StageStatus.Current.isShopChanDead) return;
			base.Start();
		}

		/// <summary>
		/// Slot 0 holds HP, slots 1 to 3 hold guns and slots 4 to 6 hold skills; in knife-only
		/// challenges, slots 1 to 3 are overwritten with a second draw of skills. A None id leaves
		/// its slot empty.
		/// </summary>
		protected override void MakeShopItemData()
		{
			// Hp
			if (Utils.Lottery(50))
				shopItems[0] = new ShopData(1, hp1Price);
			else
				shopItems[0] = new ShopData(2, hp2Price);

			shopItems[0].priceCanvasPos = new Vector3(0, -0.26f, -0.26f);
			shopItems[0].enableDiscount = true;

			// Gun
			var guns = GunLoader.GetShopItems();
			for (var i = 0; i < 3; i++)
			{
				var id = guns[i];
				if (id != GunIds.None)
					shopItems[i + 1] = new ShopData(id);
			}

			// Skill
			var skillIds = SkillLoader.GetShopItems();
			for (var i = 0; i < 3; i++)
			{
				var id = skillIds[i];
				if (id != SkillIds.None)
					shopItems[i + 4] = new ShopData(id);
			}

            // knife only pup
            if (Challenge.IsKnifeOnly())
            {
                skillIds = SkillLoader.GetShopItems();
                for (var i = 0; i < 3; i++)
                {
                    var id = skillIds[i];
                    if (id != SkillIds.None)
                        shopItems[i + 1] = new ShopData(id);
                }
            }

            // Starts at 1 because slot 0 already has its own price position and discount.
            for (var i = 1; i < shopItemCount; i++)
			{
				if (shopItems[i] != null)
				{
					shopItems[i].enableDiscount = true;
					shopItems[i].priceCanvasPos = new Vector3(0, 0, -0.762f);
				}
			}
		}

		// 表示オーバーライド
		protected override void ShowGreetingMessage()
		{
			// Branches are checked in order: the discount gear wins, a repeat visit gets the plain
			// greeting, a robbed greeting follows once after a previous clerk died, and otherwise
			// the greeting is numbered by stage progress.
			if (isGreetingOnce && isGreeted) return;

			string msg = null;

			if (PlayerStatus.Current.HasSkill(SkillIds.ShopDiscount))
			{
				msg = "M_ShopDiscount";
				shopDiscountGear.SetActive(true);
			}
			// 一回挨拶する予定だったけど犠牲になった場合
			else if (isGreeted)
			{
				msg = greeting;
			}
			// 前のシマにいた
			else if (StageStatus.Current.isPreviousShopChanDead)
			{
				msg = robbedGreeting + UnityEngine.Random.Range(0, 3).ToString();
				// Cleared so the robbed greeting appears only once.
				StageStatus.Current.isPreviousShopChanDead = false;
			}
			// 無事到着した場合
			else
			{
				msg = greeting + StageStatus.Current.stageProgress.ToString();
			}

			fukidashiPoint.ShowParallel(msg, Consts.fukidashiDuration);
			isGreeted = true;
		}

		protected override void OnBuy(ShopData item)
		{
			SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(buyClip);
			// Price is read at purchase time, so any discount is included in the total.
			StageStatus.Current.shopchanPayMoney += item.Price;
			base.OnBuy(item);
		}

		protected override void ShowBuyMessage(ShopData item)
		{
			var msg = thanks;
			if (Utils.Lottery01())
				msg += "0";
            else
                msg += "1";

			fukidashiPoint.ShowParallel(msg, Consts.fukidashiDuration);
		}

		protected override void OnEnough(ShopData item)
		{
			// The gun-customize gear always uses variant 0 of the enough message; other items pick
			// 0 or 1.
			if (item.skillId == SkillIds.GunCustomize)
            {
				fukidashiPoint.ShowParallel(enough + "0", Consts.fukidashiDuration);
				return;
			}

			fukidashiPoint.ShowParallel(enough + UnityEngine.Random.Range(0, 2).ToString(), Consts.fukidashiDuration);
		}

		protected override void OnNoMoney(ShopData item)
		{
			fukidashiPoint.ShowParallel(noMoney + UnityEngine.Random.Range(0, 3).ToString(), Consts.fukidashiDuration);
		}

		public void OnDead()
		{
			shopDiscountGear.SetActive(false);
			// Disabling the component keeps OnEnable from greeting or refreshing prices again.
			this.enabled = false;
		}
	}
}
