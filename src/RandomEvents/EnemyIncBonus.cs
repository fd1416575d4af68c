/*
 * Select shop with two EnemyIncDec items, one set with true and one with false, both sharing
 * gunPoint and priced at zero.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class EnemyIncBonus : SelectShop
    {
        [SerializeField] private EnemyIncDec enemyIncDecPrefab;
        [SerializeField] private Transform gunPoint;

        protected override void MakeShopItems()
        {
            base.MakeShopItems();
            
            // This replaces whatever items the base setup made with this two-slot array.
            items = new DropItem[2];

            var inc = Instantiate(enemyIncDecPrefab, transform);
            inc.SetIncDec(true, gunPoint);
            inc.SetShopItem(MakeShopData(0));
            items[0] = inc;
            
            var dec = Instantiate(enemyIncDecPrefab, transform);
            dec.SetIncDec(false, gunPoint);
            dec.SetShopItem(MakeShopData(0));
            items[1] = dec;
        }

        protected override void OnDead()
        {
            base.OnDead();
            // The shop object hides itself when it dies.
            gameObject.SetActive(false);
        }
    }
}
