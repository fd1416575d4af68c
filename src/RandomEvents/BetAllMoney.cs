/*
 * Clerk event in which every item costs the player's whole current money. Slot 0 is ShopData(5,
 * money). Slots 1–2 hold bet-all skills under the knife-only challenge, or bet-all guns otherwise,
 * and slots 3–4 hold more bet-all skills. Buying once hides every drop item and ends the event,
 * and the greeting is skipped after any purchase.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 所持金を全てベットしてよりよい商品を手に入れるショップ
    /// </summary>
    public class BetAllMoney : RobokoClerk
    {
        protected override void ShowGreetingMessage()
        {
            if (boughtCount >= 1) return;
            
            base.ShowGreetingMessage();
        }

        protected override void MakeShopItemData()
        {
            var money = PlayerStatus.Current.Money;

            shopItems[0] = new ShopData(5, money);
            
            if (Challenge.IsKnifeOnly())
            {
                var skills = SkillLoader.GetBetAllMoneySkills(2);
                for (var i = 0; i < 2; i++)
                {
                    // If the loader returns fewer than two entries, the later slots stay null.
                    if (i >= skills.Length) break;
                    
                    shopItems[1 + i] = new ShopData(skills[i]);
                }
            }
            else
            {
                var guns = GunLoader.GetBetAllMoneyGuns(2);
                for (var i = 0; i < 2; i++)
                {
                    if (i >= guns.Length) break;

                    shopItems[1 + i] = new ShopData(guns[i]);
                }
            }
            
            var skills2 = SkillLoader.GetBetAllMoneySkills(2);
            for (var i = 0; i < 2; i++)
            {
                if (i >= skills2.Length) break;
                    
                shopItems[3 + i] = new ShopData(skills2[i]);
            }
            
            // The null check skips unfilled slots; with 120 money, every listed item costs 120.
            foreach (var shopItem in shopItems)
            {
                shopItem?.OverridePrice(money);
            }
        }

        protected override void OnBuy(ShopData item)
        {
            base.OnBuy(item);
            
            foreach (var dropItem in dropItems)
            {
                if (dropItem != null)
                {
                    dropItem.gameObject.SetActive(false);
                }
            }
            
            FinishRobokoEvent();
        }
    }
}
