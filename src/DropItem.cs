/*
 * Shared behaviour for spawned coins and items, which are either picked up by touch or bought in a
 * shop. A plain drop calls Consume when something on the player layer touches it. A drop given
 * shop data through SetShopItem stays still and needs an explicit interaction, and ExecuteImpl
 * then checks CanBuy before taking the price. A failed purchase starts a one-second timer that
 * Update counts down before the drop can be used again. BindRoom and UnBindRoom keep the current
 * room's item list in step, and Despawn returns the object to the pool or deactivates it.
 */
using System;
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    /// <summary>
    /// アイテム、コインを生成したときの共通動作
    /// </summary>
    public class DropItem : PlayerEvent
    {
        /// <summary>
        /// コイン、アイテム獲得時に発生するエフェクトの定義
        /// </summary>
        [SerializeField]
        protected EffectDefine getEffect = null;

        /// <summary>
        /// Coinなら通貨、Itemなら値段
        /// </summary>
        [SerializeField]
        protected PriceCanvas priceCanvasPrefab = null;

        /// <summary>
        /// spawn pool
        /// </summary>
        protected SpawnPool pool;

        protected Rigidbody rb;

        /// <summary>
        /// 所属ルーム
        /// </summary>
        protected RoomBase ownedRoom;

        /// <summary>
        /// Ranges for EjectMoney: x is drawn from -3 to 3 and y from 3 to 5.
        /// </summary>
        readonly float moneyRandSpeed = 3f;
        readonly float moneyYRandSpeed = 4f;

        /// <summary>
        /// Eject always uses the fixed velocity (0, 4, -3).
        /// </summary>
        readonly float ejectZ = -3f;
        readonly float ejectY = 4f;

        [SerializeField]
        protected AudioClip cantGetClip = null;

        /// <summary>
        /// Lockout length in seconds, counted down with Time.deltaTime in Update.
        /// </summary>
        protected readonly float cantGetIntervalDuration = 1f;

        protected bool isPicked = false;
        
        protected float cantGetIntervalTime = 0;

        protected PriceCanvas priceCanvas;

        public ShopData ShopItem { get; protected set; }

        protected override void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        protected virtual void Update()
        {
            // A drop that falls below y = -1 is moved to the room centre, and this check runs
            // again every frame.
            if (transform.position.y < -1)
            {
                OnUnderGround();
            }

            if (cantGetIntervalTime > 0)
            {
                cantGetIntervalTime -= Time.deltaTime;

                // When the timer runs out, for example one second after a NoMoney result, both
                // flags are cleared so the player can try again.
                if (cantGetIntervalTime <= 0)
                {
                    isPicked = IsExecuting = false;
                }
            }
        }

        protected virtual void OnUnderGround()
        {
            transform.position = PlayingManager.Inst.Room.center;
        }

        public virtual void SetShopItem(ShopData shopItem)
        {
            this.ShopItem = shopItem;
            // Kinematic keeps the item in place on display, and needInteract makes
            // OnCollisionOrTrigger ignore touches, so buying has to go through ExecuteImpl.
            rb.isKinematic = true;
            needInteract = true;

            if (shopItem.Price > 0)
            {
                if (priceCanvas == null)
                {
                    // The canvas is created only once and reused on later calls.
                    priceCanvas = Instantiate(priceCanvasPrefab,transform);
                }

                priceCanvas.gameObject.SetActive(true);
                
                //コインの位置によってCanvasのオフセットを変える
                priceCanvas.transform.position += shopItem.priceCanvasPos;
                RefreshPrice();

                interactText = "Buy";
            }
            else
            {
                interactText = "Choose";
            }
        }

        public void RefreshPrice()
        {
            if (priceCanvas == null)
            {
                return;
            }
            
            priceCanvas.SetPrice(ShopItem.Price);

            // A price of zero hides the canvas, so free items show no label.
            if (ShopItem.Price == 0)
            {
                priceCanvas.gameObject.SetActive(false);
            }
        }

        public void BindRoom()
        {
            ownedRoom = PlayingManager.Inst.Room;
            // The item is registered with the room that is current at the time of the call.
            ownedRoom.AddItem(this);
        }

        /// <summary>
        /// Rayとの当たり判定が外れた時
        /// </summary>
        public override void OnUnHit()
        {
            base.OnUnHit();
            HideFukidashi();
        }

        protected virtual void HideFukidashi()
        {
            if (fukidashiPoint != null)
            {
                fukidashiPoint.Hide(true);
            }
        }

        protected virtual void Consume()
        {
        }

        /// <summary>
        /// effectとして入力を受けたときの挙動
        /// </summary>
        protected override void ExecuteImpl()
        {
            if (IsShopItem())
            {
                //お金が十分な状態だけ買える
                var result = ShopItem.CanBuy();

                if (result == CanBuyTypes.Can)
                {
                    Consume();
                    // Consume runs before the money is taken, and the price is passed as a
                    // negative gain.
                    PlayerStatus.Current.GainMoney(-ShopItem.Price);
                    ShopItem.onBuy?.Invoke(ShopItem);
                }
                else if (result == CanBuyTypes.NoMoney)
                {
                    ShopItem.onNoMoney?.Invoke(ShopItem);
                    //買う意志があるので若干表示時間を遅らせる
                    cantGetIntervalTime = cantGetIntervalDuration;

                    SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(cantGetClip);
                }
                else
                {
                    ShopItem.onEnough?.Invoke(ShopItem);
                    //買う意志があるので若干表示時間を遅らせる
                    cantGetIntervalTime = cantGetIntervalDuration;

                    SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(cantGetClip);
                    // Subclass hook, called after the callback and the sound.
                    OnEnough();
                }
            }
            else
            {
                Consume();
            }
        }

        public void EjectMoney()
        {
            rb.velocity = new Vector3(UnityEngine.Random.Range(-moneyRandSpeed, moneyRandSpeed),
                                      UnityEngine.Random.Range(moneyYRandSpeed - 1, moneyYRandSpeed + 1),
                                      UnityEngine.Random.Range(-1f, -moneyRandSpeed));
        }

        public void Eject()
        {
            //画面内に打ち上がる
            rb.velocity = new Vector3(0, ejectY, ejectZ);
        }

        //レアリティに応じて飛び出すエフェクトが変わる
        protected void SetItemEffect(int rare5)
        {
            // rare5 is used directly as an index into itemEffects, and the effect is parented to
            // this drop.
            Instantiate(AssetManager.GetEffects().itemEffects[rare5], this.transform);
        }

        protected bool IsShopItem()
        {
            return (ShopItem != null);
        }

        protected virtual void OnEnough()
        {
        }

        /// <summary>
        /// 取得時の動作
        /// </summary>
        public virtual void Despawn()
        {
          
            // An inactive object returns at once, so calling Despawn more than once has no further
            // effect.
            if (gameObject.activeSelf == false)
            {
                return;
            }

            // The drop leaves the room's list before it is pooled or deactivated, so the room does
            // not keep an inactive object.
            UnBindRoom();
            HideFukidashi();

            if (pool != null)
            {
                pool.Despawn(transform);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void UnBindRoom()
        {
            if (ownedRoom != null)
            {
                ownedRoom.RemoveItem(this);
                ownedRoom = null;
            }
        }

        protected override void OnCollisionOrTrigger(int layer)
        {
            // Shop items are never picked up by touch, and an item already picked is ignored until
            // the flag is reset.
            if (needInteract)
            {
                return;
            }

            if (isPicked)
            {
                return;
            }

            if (layer != LayerMasks.playerLayer)
            {
                return;
            }

            // The flag is set before Consume, so further contacts do not consume the drop again.
            isPicked = true;

            Consume();
        }

    }
}
