/*
 * Clerk event that sells three items at half price. Slot 0 is a 50/50 draw between a 1 HP and a 2
 * HP item. Slot 1 is a random skill under the knife-only challenge, or a random gun otherwise.
 * Slot 2 is another random skill. A slot whose drawn id is None stays empty. Each purchase shows a
 * thanks bubble and ends the event.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// セール商品を売り出すロボコ
    /// </summary>
    public class SaleShop : RobokoClerk
    {
        protected override void Awake()
        {
            shopItemCount = 3;
        
            base.Awake();
        }

        protected override void ShowBuyMessage(ShopData item)
        {
            // The suffix is the current boughtCount, so successive purchases show different lines.
            fukidashiPoint.ShowParallel(thanks + boughtCount, duration: Consts.fukidashiDuration);
            FinishRobokoEvent();
        }

        protected override void ShowGreetingMessage()
        {
            // The greeting is skipped once every slot has been bought.
            if (IsAllBought()) return;

            base.ShowGreetingMessage();
        }

        protected override void MakeShopItemData()
        {
            if (Utils.Lottery(50))
            {
                shopItems[0] = new ShopData(1, hp1Price / 2);
            }
            else
            {
                shopItems[0] = new ShopData(2, hp2Price / 2);
            }

            if (Challenge.IsKnifeOnly())
            {
                var id = SkillLoader.GetDropOrRandomEventSkillId();
                if (id != SkillIds.None)
                {
                    shopItems[1] = new ShopData(id);
                    shopItems[1].OverridePrice(SkillLoader.GetSkillSetting(id).Price / 2);
                }
            }
            else
            {
                var id = GunLoader.GetRandomGunId();
                if (id != GunIds.None)
                {
                    shopItems[1] = new ShopData(id);
                    // Example: a gun priced 200 sells for 100.
                    shopItems[1].OverridePrice(GunLoader.GetGun(id).Price / 2);
                }
            }

            var id2 = SkillLoader.GetDropOrRandomEventSkillId();
            if (id2 != SkillIds.None)
            {
                shopItems[2] = new ShopData(id2);
                shopItems[2].OverridePrice(SkillLoader.GetSkillSetting(id2).Price / 2);
            }
        }
    }
}
