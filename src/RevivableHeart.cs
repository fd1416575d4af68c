/*
 * Shows the revivable heart, which listens for the system Revive event. On that event it plays the
 * Spine "Revive" animation with a glow, sound and camera shake, waits for the player's HP to be
 * above zero, then leaves the heart row and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine.UI;

namespace Alvimex
{
    public class RevivableHeart : MonoBehaviour, IObserver<SystemEventData>
    {
        [SerializeField] AudioClip startClip = default;
        [SerializeField] AudioClip brakeClip = default;
        [SerializeField] SkeletonGraphic skGraphic = default;
        [SerializeField] float destroyDelay = default;
        [SerializeField] Image glow = default;

        bool waitRevive = false;

        void Awake()
        {
            // Any Spine event from this graphic's animation state marks the break point that
            // Revive waits for.
            skGraphic.AnimationState.Event += OnEvent;
        }

        IEnumerator Start()
        {
            yield return null;
            // Lets one frame draw the initial pose, then freezes the graphic until a revive
            // starts.
            skGraphic.freeze = true;
        }

        private void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            waitRevive = true;
        }

        IEnumerator Revive()
        {
            skGraphic.freeze = false;
            glow.gameObject.SetActive(true);
            // SetLink ties both tweens to this object, so Destroy cannot leave them running.
            glow.DOFade(0, 0.5f).SetLink(gameObject);
            glow.transform.DOScale(Vector3.one * 30, 0.5f).SetLink(gameObject);
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(startClip);

            skGraphic.AnimationState.SetAnimation(0, "Revive", false);
            yield return new WaitUntil(() => waitRevive);

            SingletonMonoBehaviour<CameraManager>.Inst.Shake(ShakeType.Middle);
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(brakeClip);
            yield return new WaitUntil(() => PlayerStatus.Current.Hp > 0);
            
            // Moves the heart under its grandparent, out of the heart row, so it can finish
            // showing while the row no longer holds it.
            transform.SetParent(transform.parent.parent);
            transform.SetAsLastSibling();
            yield return new WaitForSeconds(destroyDelay);
            Destroy(gameObject);
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType != SystemEventTypes.Revive)
                return;
            StartCoroutine(Revive());
        }

        protected virtual void OnEnable()
        {
            // Listening only while enabled; every enabled instance reacts to a Revive event.
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
    }
}
