/*
 * Clerk event that sells three discounted guns. Each slot draws a gun from rarity band 4–5, 6–7 or
 * 8–9, and falls back to any random gun when its band yields none. Each price is the gun's price
 * times saleRate, rounded up. After the base class creates the drop items, each one gets ammoRate.
 * Every purchase shows a thanks bubble and ends the event.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 好みの銃がないガンショップ
    /// </summary>
    public class GunRevive : RobokoClerk
    {
        [SerializeField] private float saleRate;
        [SerializeField] private float ammoRate;

        protected override void Awake()
        {
            // Set before base.Awake runs.
            shopItemCount = 3;
            
            base.Awake();
            
            var eventTarget = transform.parent.GetComponent<EventRobokoTarget>();
            // Hooks death of the parent EventRobokoTarget to this shop.
            eventTarget.DeadCallback += OnDead;
        }

        protected override void ShowGreetingMessage()
        {
            if (IsAllBought()) return;

            base.ShowGreetingMessage();
        }

        protected override void ShowBuyMessage(ShopData item)
        {
            // The suffix alternates: an even boughtCount gives 1 and an odd one gives 2.
            fukidashiPoint.ShowParallel(thanks + (boughtCount % 2 + 1), duration: Consts.fukidashiDuration);
            FinishRobokoEvent();
        }

        protected override void MakeShopItemData()
        {
            var gunIds = new[]
            {
                GetGun(4, 5),
                GetGun(6, 7),
                GetGun(8, 9)
            };

            for (var i = 0; i < gunIds.Length; i++)
            {
                // If the fallback also returns None, the slot stays null and gets no drop item.
                if (gunIds[i] != GunIds.None)
                {
                    shopItems[i] = new ShopData(gunIds[i]);
                    // Example: price 95 with saleRate 0.5 gives 47.5, which rounds up to 48.
                    var saleRated = Utils.CeilToInt(GunLoader.GetGun(gunIds[i]).Price * saleRate);
                    shopItems[i].OverridePrice(saleRated);
                }
            }
        }

        GunIds GetGun(int min, int max)
        {
            var id = GunLoader.GetByRare(min, max);
            if (id == GunIds.None)
            {
                return GunLoader.GetRandomGunId();
            }

            return id;
        }

        protected override void InstantiateShopItems()
        {
            base.InstantiateShopItems();

            for (var i = 0; i < dropItems.Length; i++)
            {
                if (dropItems[i] != null)
                {
                    ((DropGun)dropItems[i]).AmmoRate = ammoRate;
                }
            }
        }
    }
}
