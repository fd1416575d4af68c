/*
 * Base for robot shop events that display several DropItem goods in a row and react to buying.
 * Subclasses fill items, and usually shopItems, in MakeShopItems. Their ShopData comes from
 * MakeShopData, which routes buy and no-money callbacks here. Buying one item despawns all of them
 * and ends the event. If the shop owner dies, the remaining goods become free to take.
 */
using Alvimex;
using Alvimex.RandomEvents;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
	public class SelectShop : EventRobokoContentBase
	{
		[SerializeField]
		protected SkeletonAnimation skAnim;
		[SerializeField]
		protected int[] prices;
		[SerializeField]
		protected string greeting;
		[SerializeField]
		protected string thanks;
		[SerializeField]
		protected string noMoney;
		[SerializeField]
		protected FukidashiPoint fukidashiPoint;

		/// <summary>
		/// Spacing between goods on x.
		/// </summary>
		protected readonly int xDistance = 4;
		private readonly int zDistance = 0;
		protected DropItem[] items;
		protected ShopData[] shopItems;
		/// <summary>
		/// Set on purchase or on death; it stops the greeting from showing again when the object is
		/// re-enabled.
		/// </summary>
		protected bool isBought;

		protected override void Awake()
		{
			base.Awake();
			// MakeShopItems must fill items before layout, because the loop below reads
			// items.Length.
			MakeShopItems();


			// Goods are centred on x = 0. With 3 items, x starts at -6 and is shifted +2 to -4,
			// giving -4, 0, 4. With 2 items, it starts at -4 and shifts to -2, giving -2, 2.
			var x = -xDistance * items.Length / 2;
			if (xDistance % 2 == 0)
			{
				x += xDistance / 2;
			}

			for (int i = 0; i < items.Length; i++)
			{
				var item = items[i];
				// Null slots keep their index, so the remaining goods keep their spacing.
				if (item == null) continue;
				item.transform.position = new Vector3(x + xDistance * i, 0, zDistance);
			}
		}

		protected virtual void MakeShopItems()
		{ }

		protected ShopData MakeShopData(int price = 0)
		{
			return new ShopData(price)
			{
				onBuy = OnBuy,
				onNoMoney = OnNoMoney
			};
		}

		protected virtual void OnEnable()
		{
			if (isBought) return;

			// The greeting is delayed one frame after enabling before the bubble is shown.
			this.InvokeDelayFrame(1, () =>
			{
				fukidashiPoint.ShowParallel(greeting);
			});
		}

		public virtual void OnBuy(ShopData item)
		{
			foreach(var shopItem in items)
			{
				// Every displayed item is removed, including the one just bought, so only one
				// purchase is possible.
				if (shopItem != null) shopItem.Despawn();
			}

			ShowThanksMessage(item);

			isBought = true;
			FinishRobokoEvent();
		}

		protected virtual void ShowThanksMessage(ShopData item)
		{
			fukidashiPoint.ShowParallel(thanks, Consts.fukidashiDuration);
		}
		public virtual void OnNoMoney(ShopData item)
		{
			fukidashiPoint.ShowParallel(noMoney, Consts.fukidashiDuration);
		}

		protected override void OnDead()
		{
			base.OnDead();
			isBought = true;

			foreach(var shopItem in items)
			{
				if(shopItem != null)
				{
					// The buy callbacks are removed, the price is zeroed and the prompt changes to
					// "Rob". The goods stay and can be taken for nothing without ending the event
					// through OnBuy.
					shopItem.ShopItem.onBuy = null;
					shopItem.ShopItem.onEnough = null;
					shopItem.ShopItem.onNoMoney = null;
					shopItem.ShopItem.OverridePrice(0);
					shopItem.RefreshPrice();

					shopItem.interactText = "Rob";
				}
			}
		}

	}
}
