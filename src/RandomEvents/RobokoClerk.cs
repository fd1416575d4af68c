/*
 * A shop clerk for host events. It places price labels before the base creates the items, plays a
 * sound and counts each purchase, and makes all items free when the parent host dies. IsAllBought
 * and FinishRobokoEvent are protected helpers for ending the event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
    public class RobokoClerk : Clerk
    {
        [SerializeField]
        AudioClip buyClip;

        protected int boughtCount = 0;

        protected override void Awake()
        {
            base.Awake();
            // Expects an EventRobokoTarget on the parent.
            EventRobokoTarget target = transform.parent.GetComponent<EventRobokoTarget>();
            target.DeadCallback += OnDead;
        }

        protected virtual void OnDead()
        {
            ChangeAllFree();
        }

        protected override void InstantiateShopItems()
        {
            foreach (var item in shopItems)
            {
                if (item != null)
                    item.priceCanvasPos = new Vector3(0f, 0f, -0.762f);
            }
            base.InstantiateShopItems();
        }

        protected override void ShowGreetingMessage()
        {
            fukidashiPoint.ShowParallel(greeting);
        }

        protected override void OnBuy(ShopData item)
        {
            SoundManager.Inst.PlaySEForce(buyClip);
            boughtCount++;
            base.OnBuy(item);
        }

        protected bool IsAllBought()
        {
            // True when no non-null drop item is still active, which includes an empty list.
            foreach (var item in dropItems)
            {
                if (item != null && item.gameObject.activeSelf)
                    return false;
            }
            return true;
        }

        protected void FinishRobokoEvent()
        {
            transform.parent.GetComponent<EventRoboko>().FinishRobokoEvent();
        }
    }
}
