/*
 * Describes one shop slot (an HP item, gun or skill) with its base price, optional percentage
 * discount, bubble callbacks and price label position, and decides whether the player can buy it.
 */
using Alvimex;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
	public class ShopData
	{
		public int hp;
		public SkillIds skillId;
		public GunIds gunId;
		public UnityAction<ShopData> onBuy;
		public UnityAction<ShopData> onNoMoney;
		public UnityAction<ShopData> onEnough;
		public bool enableDiscount;
		int price;
		public int Price
		{
			get
			{
				var p = price;

				// The discount is a percentage, rounded up: price 10 at 15% gives 10*85/100 = 8.5,
				// charged as 9.
				if (enableDiscount && PlayerStatus.Current.ShopDiscount > 0)
					p = Utils.CeilToInt(p * (100 - PlayerStatus.Current.ShopDiscount) / 100f);

				return p;
			}
		}

		public Vector3 priceCanvasPos = Vector3.zero;

		public ShopData(int price = 0)
		{
			this.price = price;
		}

		/// <summary>
		/// A call with a single int picks the price-only constructor, so an HP item needs both
		/// arguments.
		/// </summary>
		public ShopData(int hp, int price = 0)
		{
			this.hp = hp;
			this.price = price;
		}

		public ShopData(GunIds id)
		{
			gunId = id;
			price = GunLoader.GetGun(gunId).Price;
		}

		public ShopData(SkillIds id)
		{
			skillId = id;
			price = SkillLoader.GetSkillSetting(skillId).Price;
		}

		public void OverridePrice(int price)
		{
			this.price = price;
		}

		public CanBuyTypes CanBuy()
		{
			var status = PlayerStatus.Current;
			// Money is checked first, so an unaffordable item reports NoMoney even when HP is
			// full.
			if (Price > status.Money)
			{
				return CanBuyTypes.NoMoney;
			}

			if (hp > 0 && status.IsHpFull())
			{
				return CanBuyTypes.Enough;
			}

			if (skillId == SkillIds.GunCustomize)
			{
				if (status.EquipedGun == null || status.EquipedGun.IsEmpty())
					return CanBuyTypes.Enough;
			}

			return CanBuyTypes.Can;
		}
	}
}
