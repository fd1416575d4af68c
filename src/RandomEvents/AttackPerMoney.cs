/*
 * Runs an event in which a spawned dummy target reports damage, escape and death back here, and
 * this object answers with speech bubbles and ends the event. Awake creates the dummy, wires its
 * three callbacks, then shifts the shared parent left by offsetX. The first hit on the dummy sets
 * isStarted; escape or death sets isEventEnd and finishes the event. Once the event has started,
 * disabling this object hides both objects and finishes the event as well.
 */
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
using UnityEngine.UI;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// 指定した価格を消費するたびに、ダメージを受けるクリアランス可能なボス
    /// </summary>
    public class AttackPerMoney : EventRobokoContentBase
    {
        [SerializeField] private float offsetX;
        [SerializeField] private AttackPerMoneyDummy dummyPrefab;

        [SerializeField] private string greeting;
        [SerializeField] private string escape;
        [SerializeField] private string destroy;
        
        [SerializeField] private FukidashiPoint fukidashiPoint;
        [SerializeField] private SkeletonAnimation skAnim;

        private bool isStarted;
        private bool isEventEnd;
        private AttackPerMoneyDummy dummy;
        
        protected override void Awake()
        {
            base.Awake();
            
            // The dummy starts 5 units to the right and is parented to this object's parent, so
            // the offset applied to that parent below moves both together.
            dummy = Instantiate(dummyPrefab, transform.position + Vector3.right * 5, Quaternion.identity, transform.parent);
            dummy.OnDamageAction = OnDummyDamage;
            dummy.OnEscapeAction = OnDummyEscape;
            dummy.OnDeadAction = OnDummyDead;
            
            transform.parent.AddPositionX(-offsetX);
        }

        protected override void OnDamage()
        {
            base.OnDamage();

            // Before the dummy has been hit, hits on this object only show a hint bubble.
            if (!isStarted)
            {
                fukidashiPoint.ShowParallel("M_AttackPerMoneyHitRoboko", duration: Consts.fukidashiDuration);
            }
        }

        void OnDummyDamage()
        {
            if (!isStarted)
            {
                fukidashiPoint.ShowParallel("M_AttackPerMoneyStart", duration: Consts.fukidashiDuration);
                isStarted = true;
            }
        }

        void OnDummyEscape()
        {
            isEventEnd = true;
            
            // 離脱セリフ
            fukidashiPoint.ShowParallel(escape, duration: Consts.fukidashiDuration);
            // イベント終了
            Finish();
        }

        void OnDummyDead()
        {
            isEventEnd = true;
            
            // 撃破セリフ
            fukidashiPoint.ShowParallel(destroy, duration: Consts.fukidashiDuration);
            // イベント終了
            Finish();
        }

        void Finish()
        {
            FinishRobokoEvent();
        }
        
        void OnEnable()
        {
            //　導入セリフ
            MyExtensions.InvokeDelayFrame(this, 1, () => {
                fukidashiPoint.ShowParallel(greeting);
            });
        }
        
        void OnDisable()
        {
            if (isStarted)
            {
                // If neither this object nor the event has ended, the skeleton is reset to a
                // looping idle before hiding.
                if (!isDead && !isEventEnd)
                {
                    skAnim.AnimationState.SetAnimation(0, "SE/Idle", loop: true);
                }
            
                gameObject.SetActive(false);
                dummy.gameObject.SetActive(false);
                
                Finish();
            }
        }
    }
}
