/*
 * Extends TextMeshProUGUI with localized text and a font chosen by language. In play mode only,
 * Awake takes the font asset for weight and, for B, Eb and Rg weights with a non-default material,
 * the matching shared material from LangManager.Inst.FontSet. It then sets the text from textId
 * before TextMeshPro's own Awake runs.
 */
using TMPro;
using UnityEngine;

namespace Alvimex {
	public class LocalizeTextMeshPro : TextMeshProUGUI {
		/// <summary>
		/// Localization id looked up on Awake when it is not empty; SetId replaces the text but
		/// does not update this field.
		/// </summary>
		public string textId;

		[SerializeField]
		private Weights weight;
		[SerializeField]
		private FontMaterials localizeMaterial;

		protected override void Awake() {
			if (Application.isPlaying) {
				font = LangManager.Inst.FontSet.fontAssets[(int)weight];
				if (weight == Weights.B && localizeMaterial != FontMaterials.Default) {
					// Each material array skips Default, so it is indexed with enum value minus 1.
					fontSharedMaterial = LangManager.Inst.FontSet.bMaterials[(int)localizeMaterial - 1];
				} else if (weight == Weights.Eb && localizeMaterial != FontMaterials.Default) {
					fontSharedMaterial = LangManager.Inst.FontSet.ebMaterials[(int)localizeMaterial - 1];
				} else if (weight == Weights.Rg && localizeMaterial != FontMaterials.Default) {
					fontSharedMaterial = LangManager.Inst.FontSet.rgMaterials[(int)localizeMaterial - 1];
				}
				if (!string.IsNullOrEmpty(textId)) {
					SetId(textId);
				}
			}
			base.Awake();
		}

		public void SetEscapedText(string str) {
			text = LangManager.Inst.ConvertText(str);
		}

		public void SetId(string id) {
			text = LangManager.Inst.GetWord(id);
		}

		/// <summary>
		/// Only shrinks text to fit its box and never enlarges it. A 200-wide box with preferred
		/// width 250 scales to 0.8, and a 300-wide box stays at 1.
		/// </summary>
		public void SetScale() {
			float scale = Mathf.Clamp(rectTransform.sizeDelta.x / preferredWidth, 0f, 1f);
			rectTransform.localScale = new Vector3(scale, scale, scale);
		}

		public static string AddBrackets(string str) {
			return "{" + str + "}";
		}
	}
}
