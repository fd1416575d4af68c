/*
 * Select shop with three fixed offers: a 1 HP drop, the LuckyUp skill and a money item, priced by
 * prices[0] through prices[2]. After a purchase, the thanks bubble picks its line by whether the
 * bought item carries a skill id.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class LuckUpShop : SelectShop
    {
        [SerializeField] private DropHp dropHpPrefab;
        [SerializeField] private DropSkill luckUpPrefab;
        [SerializeField] private Money10Select moneyPrefab;

        protected override void MakeShopItems()
        {
            items = new DropItem[3];

            items[0] = Instantiate(dropHpPrefab, transform);
            items[1] = Instantiate(luckUpPrefab, transform);
            items[2] = Instantiate(moneyPrefab, transform);
            
            // Each offer gets its own MakeShopData call, and only the HP and skill fields are set
            // here.
            var data = MakeShopData(prices[0]);
            data.hp = 1;
            items[0].SetShopItem(data);
            data = MakeShopData(prices[1]);
            data.skillId = SkillIds.LuckyUp;
            items[1].SetShopItem(data);
            data = MakeShopData(prices[2]);
            items[2].SetShopItem(data);
        }

        protected override void ShowThanksMessage(ShopData item)
        {
            // Only the LuckyUp item sets skillId, so the HP and money items take this branch while
            // their skillId stays None.
            if (item.skillId == SkillIds.None)
            {
                fukidashiPoint.ShowParallel(thanks + "1", duration: Consts.fukidashiDuration);
            }
            else
            {
                fukidashiPoint.ShowParallel(thanks + "2", duration: Consts.fukidashiDuration);
            }
        }
    }
}
