/*
 * Shows a barrier that grows in with a scale tween, plays a particle and sound reaction when hit,
 * and breaks with an effect, a hit stop and a delayed deactivation. The coroutine field holds the
 * current hit reaction, so a new hit replaces the one still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Alvimex
{
    public class Barrier : MonoBehaviour
    {
        [SerializeField] GameObject shield;
        [SerializeField] Transform scaleShield;
        [SerializeField] ParticleSystem colEffectCritical;
        [SerializeField] ParticleSystem colEffect;
        [SerializeField] EffectDefine brakeEffect;
        [SerializeField] EffectDefine barrierSetEffect;
        [SerializeField] AudioClip noDamageClip;
        [SerializeField] float brakeHitStopTime;
        Coroutine coroutine;
        void Awake()
        {
            // The barrier starts at zero scale and grows to one over 0.2 s with an OutBack
            // overshoot. The set effect plays only when that tween completes.
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.2f).SetLink(gameObject).SetEase(Ease.OutBack).onComplete = () =>
            {
                barrierSetEffect.Play(transform.position, Vector3.forward);
            };
        }
        public void OnDamage(bool isDamaged)
        {
            
            if (!isDamaged)
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(noDamageClip);
            }
            // The old handle is passed to StopCoroutineNullOK before it is overwritten, so the
            // field only ever refers to the latest reaction.
            this.StopCoroutineNullOK(coroutine);
            coroutine = StartCoroutine(OnDamageCoroutine(isDamaged));
        }
        IEnumerator OnDamageCoroutine(bool isDamaged)
        {
            if (isDamaged)
            {
                colEffectCritical.Play();
                scaleShield.gameObject.SetActive(false);
                // If a newer hit replaces this coroutine during the wait, the new one still leaves
                // scaleShield active: both branches end with SetActive(true).
                yield return new WaitForSeconds(0.5f);
                scaleShield.gameObject.SetActive(true);
            }
            else
            {
                colEffect.Play();
                scaleShield.gameObject.SetActive(true);
            }
        }
        public void Brake()
        {
            brakeEffect.Play();
            shield.SetActive(false);
            SingletonMonoBehaviour<TimeManager>.Inst.HitStop(brakeHitStopTime);
            // The shield hides at once, but the whole object stays active for one more second,
            // presumably so brakeEffect can finish.
            this.InvokeDelayTime(1, ()=>gameObject.SetActive(false));
        }
    }
}
