/*
 * Select shop that lists the guns chosen in the inspector. It makes one DropGun per entry in ids,
 * priced from the matching prices entry. ids must hold at most two entries, and prices must have
 * at least as many.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 銃を指定して選ぶタイプのショップ
    /// </summary>
    public class GunSelectShop : SelectShop
    {
        [SerializeField] private DropGun gunPrefab;
        [SerializeField] private GunIds[] ids;

        protected override void MakeShopItems()
        {
            items = new DropItem[2];

            for (int i = 0; i < ids.Length; i++)
            {
                var gun = Instantiate(gunPrefab, transform);
                var data = MakeShopData(prices[i]);
                data.gunId = ids[i];

                gun.SetShopItem(data);
                items[i] = gun;
            }
        }
    }
}
