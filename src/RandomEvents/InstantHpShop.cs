/*
 * Select shop with three instant heals. Item i restores i+1 HP at prices[i], so the offers are 1,
 * 2 and 3 HP. Each purchase forces buyClip to play after the base purchase handling runs. The shop
 * hides itself on death.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 即時回復ショップ
    /// </summary>
    public class InstantHpShop : SelectShop
    {
        [SerializeField] private DropInstantHp dropInstantHpPrefab;
        [SerializeField] private AudioClip buyClip;
        
        protected override void MakeShopItems()
        {
            items = new DropItem[3];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = Instantiate(dropInstantHpPrefab, transform);
                items[i].SetShopItem(MakeShopData(prices[i]));
                ((DropInstantHp)items[i]).SetHp(i + 1);
            }
        }

        public override void OnBuy(ShopData item)
        {
            base.OnBuy(item);
            
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(buyClip);
        }

        protected override void OnDead()
        {
            base.OnDead();
            
            gameObject.SetActive(false);
        }
    }
}
