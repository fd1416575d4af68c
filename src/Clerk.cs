/*
 * Runs a shop counter: a subclass fills a fixed array of ShopData slots, Start turns each filled
 * slot into a drop item placed in a row near the clerk, and each slot's buy, enough and no-money
 * callbacks come back here to show a speech bubble. The shopItems and dropItems arrays share
 * indices, so slot i's data and its spawned item stay paired. Unity calls Awake, then OnEnable,
 * then Start, so the first OnEnable refresh finds no items yet. Later re-enables reset every
 * item's price display.
 */
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;

namespace Alvimex
{
	public class Clerk : MonoBehaviour
	{
		[SerializeField] protected SkeletonAnimation skAnim;
		[SerializeField] protected DropHp hpPrefab;
		[SerializeField] protected DropGun gunPrefab;
		[SerializeField] protected DropSkill skillPrefab;
		[SerializeField] protected string greeting;
		[SerializeField] protected string thanks;
		[SerializeField] protected string enough;
		[SerializeField] protected string noMoney;
		[SerializeField] protected FukidashiPoint fukidashiPoint;
		[SerializeField] protected int hp1Price = 10;
		[SerializeField] protected int hp2Price = 25;
		/// <summary>
		/// Sets the size of both arrays; Awake reads it, so a subclass must set it before then.
		/// </summary>
		protected int shopItemCount = 7;
		readonly int zDistance = -4;
		readonly int xDistance = 4;
		public Vector3[] itemPoints;

		protected ShopData[] shopItems;
		protected DropItem[] dropItems;

		protected virtual void Awake()
        {
			shopItems = new ShopData[shopItemCount];
			dropItems = new DropItem[shopItemCount];
        }

		protected virtual void Start()
		{
			MakeShopItemData();
			InstantiateShopItems();
		}

		/// <summary>
		/// Empty hook; subclasses fill shopItems here and leave unsold slots null.
		/// </summary>
		protected virtual void MakeShopItemData()
		{

		}

		protected virtual void InstantiateShopItems()
		{
			// Centres the fallback row on x = 0. With 7 slots and a spacing of 4: -4*7/2 = -14,
			// plus 2 gives -12, so items land at -12, -8, ... 12.
			float baseX = -xDistance * shopItems.Length / 2;
			if (xDistance % 2 == 0)
				baseX += xDistance / 2f;

			for (var i = 0; i < shopItems.Length; i++)
			{
				var data = shopItems[i];
				// Empty slots spawn nothing and leave their dropItems entry null.
				if (data == null) continue;
				data.onBuy = OnBuy;
				data.onEnough = OnEnough;
				data.onNoMoney = OnNoMoney;

				DropItem dropItem = null;
				if (data.hp == 1)
					dropItem = Instantiate(hpPrefab, transform);
				else if (data.hp == 2)
					dropItem = Instantiate(hpPrefab, transform);
				else if (data.hp == 5)
					dropItem = Instantiate(hpPrefab, transform);
				else if (data.gunId != GunIds.None)
					dropItem = Instantiate(gunPrefab, transform);
				else if (data.skillId != SkillIds.None)
					dropItem = Instantiate(skillPrefab, transform);

                // Points set in the scene take priority for their index; only slots past their end
                // use the computed row, 4 units lower in z than the clerk.
                if (itemPoints != null && i < itemPoints.Length)
                    dropItem.transform.position = itemPoints[i];
                else
                    dropItem.transform.position = new Vector3(baseX + (xDistance * i), 0, transform.position.z + zDistance);

                dropItem.SetShopItem(data);

                dropItems[i] = dropItem;
			}
		}

		void OnEnable()
		{
			// 買われた時にNoMoneyに切り替わるので
			// 戻ってきたら買える状態に戻しておく
			RefreshPrice();

			// 表示を少し遅らせる
			this.InvokeDelayFrame(1, () =>
			{
				ShowGreetingMessage();
			});
		}

		void RefreshPrice()
		{
			for (var i = 0; i < dropItems.Length; i++)
			{
				if (dropItems[i] == null) continue;
				dropItems[i].RefreshPrice();
			}
		}
		/// <summary>
		/// Clearing the callbacks stops purchase messages and payment bookkeeping, and a zero price
		/// lets every item be taken.
		/// </summary>
		public void ChangeAllFree()
        {
            foreach (var drop in dropItems)
            {
                if (drop != null)
                {
                    drop.ShopItem.onBuy = null;
                    drop.ShopItem.onEnough = null;
                    drop.ShopItem.onNoMoney = null;
                    drop.ShopItem.OverridePrice(0);
                    drop.RefreshPrice();
                    drop.interactText = "Rob";
                }
            }
        }

		protected virtual void OnBuy(ShopData item)
		{
			ShowBuyMessage(item);

			// NoMoneyに切り替わるので購入不可になる獲物は予め設定を戻しておく
			RefreshPrice();
		}

		protected virtual void ShowGreetingMessage()
		{
			fukidashiPoint.ShowParallel(greeting, Consts.fukidashiDuration);
		}

		protected virtual void ShowBuyMessage(ShopData item)
		{
			fukidashiPoint.ShowParallel(thanks, Consts.fukidashiDuration);
		}

		protected virtual void OnEnough(ShopData item)
		{
			fukidashiPoint.ShowParallel(enough, Consts.fukidashiDuration);
		}

		protected virtual void OnNoMoney(ShopData item)
		{
			fukidashiPoint.ShowParallel(noMoney, Consts.fukidashiDuration);
		}
	}
}
