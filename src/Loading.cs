/*
 * Shows loading progress as a percentage text and a bar scaled along x, polling AssetManager every
 * tenth of a second from a coroutine that Start launches.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Alvimex
{
    public class Loading : MonoBehaviour	
    {
        [SerializeField]
        private LocalizeTextMeshPro percentage;
        [SerializeField]
        private RectTransform bar;

        protected void Start() => StartCoroutine(Load());

		private IEnumerator Load()
		{
			yield return null;
			var all	= AssetManager.GetLoadingCount();
			// With nothing loading, text and bar are left as they are, and the division below
			// never sees zero.
			if (all == 0) yield break;
			var num = 1f / all;

            while (true)
            {
                var proportion = AssetManager.GetPercent();
                // Adds each finished item's equal share to GetPercent: with all = 4, three still
                // loading and GetPercent 0.1, this is 0.1 + 1 × 0.25 = 0.35, shown as "35%".
                proportion += ((all - AssetManager.GetLoadingCount()) * num);
                percentage.text = ((int)(proportion * 100)).ToString() + "%";
                bar.localScale = new Vector3(proportion, 1, 1);
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator ForTest()
        {
            var tmpTime = 0.0f;
            while (tmpTime <= 5)
            {
                // Fills from 0 to 1 over five seconds of frame time.
                var proportion = tmpTime / 5;
                percentage.text = ((int)(proportion * 100)).ToString() + "%";
                bar.localScale = new Vector3(proportion, 1, 1);
                tmpTime += Time.deltaTime;
                yield return null;
            }
        }
    }
}
