/*
 * Select shop with two gun upgrades. Upgrade i costs prices[i] and gets the GunUpgradeType whose
 * value is i, so enum values 0 and 1 define the two offers. The shop hides itself when it dies.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 銃を指定して、アップグレードを買うショップ
    /// </summary>
    public class GunUpgradeShop : SelectShop
    {
        [SerializeField] private GunUpgrade gunUpgradePrefab;

        protected override void OnDead()
        {
            base.OnDead();
            
            gameObject.SetActive(false);
        }

        protected override void MakeShopItems()
        {
            items = new DropItem[2];

            for (int i = 0; i < 2; i++)
            {
                var gunUpgrade = Instantiate(gunUpgradePrefab, transform);
                var data = MakeShopData(prices[i]);

                gunUpgrade.SetShopItem(data);
                gunUpgrade.SetType((GunUpgradeType) i);
                items[i] = gunUpgrade;
            }
        }
    }
}
