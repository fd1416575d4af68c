/*
 * Represents one rank row in the level-up list. Set writes the rank label, either a localized
 * explanation or a "????" placeholder, and the open or locked material and text alpha. Animate,
 * run by LevelUpCanvas on rank-up, pulses a private copy of the background material, fades the
 * text, and turns a locked row into an open one halfway through.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
    public class LevelUpInfo : MonoBehaviour {
        [SerializeField]
        private LocalizeTextMeshPro lvText = default;
        [SerializeField]
        private LocalizeTextMeshPro explain = default;
        [SerializeField]
        private Image background = default;
        [SerializeField]
        private float emissionPower = default;
        [SerializeField]
        private float emissionDuration = default;
        [SerializeField]
        private Material enableMaterial = default;
        [SerializeField]
        private Material disableMaterial = default;
        [SerializeField]
        private float disableOpacity = 0.2f;

        private int lv = default;
        private bool isOpen;

        public Mask Mask { get; set; }

        /// <summary>
        /// Can be called again on the same row; Animate does so to unlock it.
        /// </summary>
        public void Set(int lv, bool isOpen) {
            this.lv = lv;
            this.isOpen = isOpen;
            lvText.SetText("Rank {0}", lv);
            if (isOpen) {
                // The localization key is built from the rank; for example, rank 3 uses
                // "Lv3_Explain".
                explain.SetId("Lv" + lv + "_Explain");
            } else {
                explain.text = "????";
            }

            if (isOpen) {
                background.material = enableMaterial;
                lvText.color = explain.color = Color.white;
            } else {
                background.material = disableMaterial;
                lvText.color = explain.color = new Color(1, 1, 1, disableOpacity);
            }
        }

        public IEnumerator Animate() {
            // The material is copied first so emission changes touch only this row and not the
            // shared material.
            background.material = new Material(background.material);

            float tmpTime = 0f;
            var color = lvText.color;
            while (tmpTime <= emissionDuration) {
                tmpTime += Time.unscaledDeltaTime;
                var lerp = Utils.Lerp010(tmpTime / emissionDuration);
                // Text alpha is |Lerp010 - 1|, applied to both labels.
                color.a = Mathf.Abs(lerp-1);
                lvText.color = explain.color = color;
                Mask.enabled = false;
                Mask.enabled = true;
                
                // At the halfway point a locked row switches to open. Set swaps in enableMaterial,
                // so the material is copied again before SetFloat.
                if (!isOpen&&tmpTime>= emissionDuration/2f) {
                    isOpen = true;
                    Set(lv, true);
                    background.material = new Material(background.material);
                }
                
                // Emission is 1 plus Lerp010 times emissionPower.
                background.material.SetFloat(Consts.emissionPowerId, lerp * emissionPower+1);
                yield return null;
            }
        }
    }
}
