using System;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Scripted light animation: each setting is a colour and an intensity curve played over a
    /// duration; ManualStart plays one of them, cutting off the one running.
    /// </summary>
    public class LightEffect : MonoBehaviour
    {
        [Serializable]
        public class LightSetting
        {
            public Color color = Color.white;
            public float intensity = 1f;
            public AnimationCurve curve = new AnimationCurve();
            public float duration = 0.1f;
        }

        [SerializeField] private Light targetLight;
        [SerializeField] private LightSetting[] settings = new LightSetting[0];

        private Coroutine playCoroutine;

        private void Awake()
        {
            targetLight.enabled = false;
        }

        /// <summary>
        /// duration 0 uses the setting's own duration and switches the light off at the end; a
        /// negative duration plays the setting's duration and then keeps the last value until the
        /// next start.
        /// </summary>
        public void ManualStart(int index = 0, float duration = 0f)
        {
            this.StopCoroutineNullOK(playCoroutine);
            playCoroutine = StartCoroutine(Play(settings[index], duration));
        }

        private IEnumerator Play(LightSetting setting, float duration)
        {
            bool isEndless = duration < 0f;
            float d = duration > 0f ? duration : setting.duration;
            targetLight.color = setting.color;
            targetLight.enabled = true;

            float tmpTime = 0f;
            while (tmpTime < d)
            {
                targetLight.intensity = setting.intensity * setting.curve.Evaluate(tmpTime / d);
                yield return null;
                tmpTime += Time.deltaTime;
            }

            targetLight.intensity = setting.intensity * setting.curve.Evaluate(1f);
            if (!isEndless)
            {
                targetLight.enabled = false;
            }
            playCoroutine = null;
        }
    }
}
