/*
 * Makes the shop clerk damageable: each hit shows a numbered hurt message and blinks for the
 * invincibility window, and the maxHit-th hit kills the clerk, frees all stock and records the
 * death in the stage status. On later loads, that flag makes Awake leave a letter in the clerk's
 * place and deactivate the clerk. Breaking any listed breakable object triggers one complaint
 * while the clerk is alive.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;

namespace Alvimex
{
    public class ShopChanTarget : TargetBase
    {
        [SerializeField] SkeletonAnimation skAnim;
        [SerializeField] GameObject headDir;
        [SerializeField] string damageMessageId;
        [SerializeField] int maxHit;
        [SerializeField] float invincibleDuration;
        [SerializeField] Transform letterPrefab;
        [SerializeField] FukidashiPoint fukidashiPoint;
        [SerializeField] SpineCharacterEffect charaEffect;
        [SerializeField] BrakableObject[] brakableObjects;
        ShopChan shopChan;
        int hitCount;
        bool isBraked;

        protected override void Awake()
        {
            base.Awake();

            if (StageStatus.Current.isShopChanDead)
            {
                // The letter is parented to the clerk's parent, so it stays active after this
                // object is deactivated.
                Instantiate(letterPrefab, transform.position, Quaternion.identity, transform.parent);
                gameObject.SetActive(false);
            }
            else
            {
                shopChan = GetComponent<ShopChan>();

                if (brakableObjects != null)
                {
                    foreach (var brake in brakableObjects)
                        brake.BrakeCallback = OnBrakeObject;
                }
            }
        }

        void OnBrakeObject()
        {
            // isBraked limits the complaint to the first broken object.
            if (IsDead() || isBraked) return;
            isBraked = true;
            fukidashiPoint.ShowParallel("M_ShopBrakeObject" + UnityEngine.Random.Range(0, 2).ToString(), Consts.fukidashiDuration);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);
            if (!IsDead()) StartCoroutine(DamageCoroutine());
            invincibleTimer = invincibleDuration;

            // The message index uses the count from before this hit: with maxHit 3, hits show
            // variants 0, 1 and 2, and the third hit kills.
            var message = damageMessageId + hitCount.ToString();

            hitCount++;
            if (hitCount == maxHit)
            {
                Kill();
                shopChan.ChangeAllFree();
            }

            // Faces the side the hit came from.
            skAnim.skeleton.ScaleX = LastHitInfo.pos.x > transform.position.x ? 1 : -1;
            fukidashiPoint.ShowParallel(message, Consts.fukidashiDuration);
        }

        public override void Kill()
        {
            base.Kill();

            headDir.transform.localPosition = Vector3.zero;
            headDir.SetActive(false);

            // Slides the body 3 units along z, away from the hit, over 0.66 seconds.
            var offZ = LastHitInfo.pos.z > transform.position.z ? -1 : 1;
            skAnim.transform.DOMoveZ(transform.position.z + (offZ * 3), 0.66f).SetEase(Ease.Linear).SetLink(gameObject);
            skAnim.skeleton.ScaleX = LastHitInfo.pos.x > transform.position.x ? 1 : -1;
            skAnim.AnimationState.SetAnimation(0, "Dead", false);

            // ShopChan.Start and this Awake check this flag, so later loads skip stocking and
            // spawn the letter instead.
            StageStatus.Current.isShopChanDead = true;
            GetComponent<Collider>().enabled = false;
            shopChan.OnDead();
            rigidbody3d.detectCollisions = false;

            if (SingletonMonoBehaviour<PlayingManager>.Inst.Room is ShopRoom)
                ((ShopRoom)SingletonMonoBehaviour<PlayingManager>.Inst.Room).HideSignEmission();

            KdSubject.Trigger(new SystemEventData(SystemEventTypes.MapRefresh));
        }

        IEnumerator DamageCoroutine()
        {
            charaEffect.ToggleBlink(true);
            // Waits the same duration as the invincibility timer, so the blink ends with it.
            yield return new WaitForSeconds(invincibleDuration);
            charaEffect.ToggleBlink(false);
        }

        void OnEnable()
        {
            // Re-enabling restarts the hit count and clears invincibility; a dead clerk keeps its
            // skeleton hidden.
            hitCount = 0;
            invincibleTimer = 0;
            charaEffect.ToggleBlink(false);

            if (IsDead()) skAnim.gameObject.SetActive(false);
        }
    }
}
