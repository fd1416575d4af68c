/*
 * Drives a row of images from two counts a subclass supplies: each frame it shows as many images
 * as the maximum and tints the first current ones white, the rest black. Each count is cached, so
 * images change only when its value does.
 */
#nullable disable
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
	public abstract class GaugeBase : MonoBehaviour
	{
        [SerializeField]
        protected Image gaugePrefab;
        /// <summary>
        /// Must be assigned before the first Update runs.
        /// </summary>
        protected Image[] images;
        protected CanvasGroup canvasGroup;
        /// <summary>
        /// -1 differs from any non-negative count, so the first Update refreshes.
        /// </summary>
        protected int tmpCurrent = -1;
        protected int tmpMax = -1;
        protected abstract int GetCurrent();
        protected abstract int GetMax();
        protected virtual void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        protected virtual void Update()
        {
            var max = GetMax();
            if (tmpMax != max)
            {
                tmpMax = max;
                // Max 3 with five images keeps indices 0 to 2 active and hides 3 and 4.
                for (int i = 0; i < images.Length; i++)
                {
                    images[i].gameObject.SetActive(i < tmpMax);
                }
            }

            var current = GetCurrent();
            if (tmpCurrent != current)
            {
                tmpCurrent = current;
                for (int i = 0; i < images.Length; i++)
                {
                    if (i < tmpCurrent)
                    {
                        images[i].color = Color.white;
                    }
                    else
                    {
                        images[i].color = Color.black;
                    }
                }
            }
        }
    }
}
