/*
 * Shows a boss sign as opened or closed. Show(true) hides the closed sprite and fades the opened
 * sprite's emission from black up to the color its material already had, over fadeDuration.
 * Show(false) only activates the closed sprite.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class MidPointBossSign : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer opened;
        [SerializeField]
        private SpriteRenderer closed;
        [SerializeField]
        private float fadeDuration;

        public void Show(bool isOpened)
        {
            SpriteRenderer sr = isOpened ? opened : closed;
            sr.gameObject.SetActive(true);

            if (isOpened)
            {
                closed.gameObject.SetActive(false);
                StartCoroutine(FadeIn(sr.material));
            }
        }

        IEnumerator FadeIn(Material m)
        {
            float tmpTime = 0;
            // The target color is read before the first write, because the loop overwrites it.
            Color max = m.GetColor(Consts.emissionColorId);
            while (tmpTime <= fadeDuration)
            {
                tmpTime += Time.deltaTime;
                var c = Color.Lerp(Color.black, max, tmpTime / fadeDuration);
                m.SetColor(Consts.emissionColorId, c);
                yield return null;
                // Holds the fade while TimeManager reports a zero time scale, so a pause does not
                // cut it short.
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }
        }
    }
}
