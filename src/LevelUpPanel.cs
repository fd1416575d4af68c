/*
 * Plays a timed reveal when the panel is activated. OnActivate resets the skew image and runs
 * ShowAnimation, which hides three canvas groups and blocks UI input, then staggers a flash, the
 * skew image, the canvas fades and an emission pulse on the yellow bar before restoring input and
 * calling OnEndAnimation. All timing uses unscaled time, so the sequence also runs while the
 * game's time scale is zero. The yellow bar owns a private material copy, which OnDeactivate
 * resets to emission 1.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alvimex
{
    public class LevelUpPanel : MonoBehaviour
    {
        [SerializeField] protected Image yellowBar;
        [SerializeField] protected float yellowBarEmissionPower;
        [SerializeField] protected float yellowBarEmissionPowerMax;
        [SerializeField] protected float yellowBarEmissionDuration;
        [SerializeField] protected CanvasGroup accessaryCanvasGroup;
        [SerializeField] protected CanvasGroup contentCanvasGroup;
        [SerializeField] protected CanvasGroup charaCanvasGroup;
        [SerializeField] protected SkewImage skewImage;
        [SerializeField] protected RectTransform startFlashRect;

        public UnityAction OnEndAnimation { get; set; }

        protected void Awake()
        {
            // Copying the material keeps the emission changes below from altering the shared
            // material asset or other images that use it.
            yellowBar.material = new Material(yellowBar.material);
        }

        protected virtual IEnumerator ShowAnimation()
        {
            contentCanvasGroup.alpha = 0;
            accessaryCanvasGroup.alpha = 0;
            charaCanvasGroup.alpha = 0;

            SingletonMonoBehaviour<InputManager>.Inst.ToggleUIInput(false);

            // Started without waiting, so the flash overlaps the first waits.
            StartCoroutine(StartFlash());

            yield return StartCoroutine(Wait(0.1f));
            // SkewImage.Update only runs once the component is enabled, so its opening animation,
            // armed by Init in OnActivate, starts here about 0.1 s in.
            skewImage.enabled = true;

            yield return StartCoroutine(Wait(0.3f));

            StartCoroutine(FadeCanvasGroup(accessaryCanvasGroup, 0.2f));
            StartCoroutine(FadeEmissionPower(yellowBar.material, yellowBarEmissionDuration, yellowBarEmissionPowerMax, yellowBarEmissionPower));

            yield return StartCoroutine(Wait(0.1f));

            StartCoroutine(FadeCanvasGroup(charaCanvasGroup, 0.2f));
            StartCoroutine(FadeCanvasGroup(contentCanvasGroup, 0.2f));

            yield return StartCoroutine(Wait(0.2f));

            SingletonMonoBehaviour<InputManager>.Inst.ToggleUIInput(true);

            // Invoked without a null check, so a handler must be assigned before the sequence
            // reaches this point.
            OnEndAnimation();
        }

        IEnumerator Wait(float t)
        {
            float tmpTime = 0f;
            // Loops until the accumulated time exceeds t, so it lasts at least one frame even for
            // a t of 0 and ends slightly after t.
            while (tmpTime <= t)
            {
                tmpTime += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        IEnumerator StartFlash()
        {
            float tmpTime = 0f;
            while (tmpTime <= 0.2f)
            {
                tmpTime += Time.unscaledDeltaTime;
                // Progress tmpTime / 0.2 runs from 0 to just over 1, and the height is 25 times
                // Utils.Lerp010 of that progress.
                startFlashRect.SetHeight(Utils.Lerp010(tmpTime / 0.2f) * 25f);
                yield return null;
            }
        }

        IEnumerator FadeCanvasGroup(CanvasGroup cg, float duration)
        {
            float tmpTime = 0f;
            while (tmpTime <= duration)
            {
                tmpTime += Time.unscaledDeltaTime;
                // Mathf.Lerp clamps its factor, so the last frame's overshoot past duration still
                // leaves alpha at exactly 1.
                cg.alpha = Mathf.Lerp(0f, 1f, tmpTime / duration);
                yield return null;
            }
        }

        /// <summary>
        /// Runs two phases of duration each: emission rises from 1 to maxValue, then falls to
        /// endValue. With duration 0.2, max 3 and end 1.5, it peaks near 0.2 s and settles at 1.5
        /// after about 0.4 s.
        /// </summary>
        IEnumerator FadeEmissionPower(Material material, float duration, float maxValue, float endValue)
        {
            float tmpTime = 0f;
            while (tmpTime <= duration)
            {
                tmpTime += Time.unscaledDeltaTime;
                material.SetFloat(Consts.emissionPowerId, Mathf.Lerp(1f, maxValue, tmpTime / duration));
                yield return null;
            }

            tmpTime = 0f;
            while (tmpTime <= duration)
            {
                tmpTime += Time.unscaledDeltaTime;
                material.SetFloat(Consts.emissionPowerId, Mathf.Lerp(maxValue, endValue, tmpTime / duration));
                yield return null;
            }
        }

        public void OnActivate()
        {
            // Init arms the skew animation, and disabling the component holds it until
            // ShowAnimation enables it.
            skewImage.Init();
            skewImage.enabled = false;
            StartCoroutine(ShowAnimation());
        }

        public void OnDeactivate()
        {
            yellowBar.material.SetFloat(Consts.emissionPowerId, 1f);
        }
    }
}
