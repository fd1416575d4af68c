/*
 * Base class for player events. When a player-layer collider touches the object and needInteract
 * is false, Execute runs automatically; otherwise Execute must be called from elsewhere. Execute
 * marks the event running, locks player input unless isParallel is set, notifies eventReceiver and
 * calls the subclass's ExecuteImpl. Finish undoes these steps, so a subclass must call it when
 * done, or the event stays running and input stays locked. With isExecuteOnce set, Finish also
 * blocks any further run.
 */
using MonsterLove.StateMachine;
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    /// <summary>
    /// プレイヤーイベント基底
    /// </summary>
    public class PlayerEvent : MonoBehaviour
    {
        public bool IsExecuting { get; protected set; }

        public bool needInteract = true;
        public string interactText;
        public bool isParallel;
        public bool isExecuteOnce;
        public FukidashiPoint fukidashiPoint;
        public SkeletonAnimation skAnimation;
        public GameObject eventReceiver;

        protected bool blockExecuting;
        protected virtual void Awake()
        {
        }

        public virtual void OnHit() { }
        public virtual void OnUnHit() { }

        /// <summary>
        /// 実行処理/子で実装する
        /// </summary>
        protected virtual void ExecuteImpl() { }

        private void OnCollisionEnter(Collision collision)
        {
            OnCollisionOrTrigger(collision.gameObject.layer);
        }

        private void OnTriggerEnter(Collider other)
        {
            OnCollisionOrTrigger(other.gameObject.layer);
        }

        /// <summary>
        /// 接触時.
        /// </summary>
        /// <param name="layer">Layer.</param>
        protected virtual void OnCollisionOrTrigger(int layer)
        {
            if (!LayerMasks.IsPlayerLayer(layer)) { return; }

            // 自動実行の場合の処理
            if (!needInteract)
            {
                Execute();
            }
        }

        /// <summary>
        /// イベント実行.
        /// </summary>
        public void Execute()
        {
            if (!CanExecute()) return;

            IsExecuting = true;
            if (!isParallel) SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            // SendMessage uses its default options, so the receiver needs an OnPlayerEvent method
            // or Unity logs an error.
            if (eventReceiver != null) eventReceiver.SendMessage("OnPlayerEvent", this); // イベント検知用送信
            ExecuteImpl();
        }

         /// <summary>
        /// 実行可能かどうか
        /// </summary>
        /// <returns></returns>
        public bool CanExecute()
        {
            // Returns false while the event is running, and permanently after a once-only event
            // has finished, because nothing here clears blockExecuting.
            return !IsExecuting && !blockExecuting;
        }

        /// <summary>
        /// 終了処理.
        /// </summary>
        protected virtual void Finish()
        {
            if (!isParallel) SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
            IsExecuting = false;

            if (isExecuteOnce)
            {
                blockExecuting = true;
            }
        }
    }
}
