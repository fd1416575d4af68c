/*
 * Player event that charges a fixed price to open a SkillSelectShop. With enough money, it plays
 * buyClip, deducts the price, turns on the shop, marks itself bought and deactivates itself.
 * Without enough money, it shows the noMoney bubble and finishes. The event also hides itself when
 * the parent target dies.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 金を払ってスキルショップを開く
    /// </summary>
    public class SkillSelectByMoney : PlayerEvent
    {
        [SerializeField] private SkillSelectShop skillSelectShop;
        [SerializeField] private AudioClip buyClip;
        [SerializeField] private string greeting;
        [SerializeField] private string noMoney;
        [SerializeField] private int price;
        private bool isBought;

        protected override void Awake()
        {
            base.Awake();
            
            var eventTarget = transform.parent.GetComponent<EventRobokoTarget>();
            eventTarget.DeadCallback += OnDead;
        }

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            
            // Equal money is enough: 50 money at price 50 succeeds and leaves 0.
            if (PlayerStatus.Current.Money >= price)
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(buyClip);
                
                PlayerStatus.Current.GainMoney(-price);
                skillSelectShop.gameObject.SetActive(true);
                // This is set before deactivating, so a later OnEnable skips the greeting.
                isBought = true;
                gameObject.SetActive(false);
            }
            else
            {
                fukidashiPoint.ShowParallel(noMoney, duration: Consts.fukidashiDuration);
                Finish();
            }
        }

        void OnDead()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnEnable()
        {
            // The greeting waits one frame after enabling, and shows only while the shop is still
            // unbought.
            if (!isBought)
            {
                //　導入セリフ
                MyExtensions.InvokeDelayFrame(this, 1, () => {
                    fukidashiPoint.ShowParallel(greeting);
                });
            }
        }
    }
}
