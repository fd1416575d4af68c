/*
 * Debug panel for shake settings. OnChangeSlider copies the amplitude, frequency, sustain and
 * decay slider values into their text labels with default number formatting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex.KdDebug
{
	public class ShakeChecker : MonoBehaviour
	{
		[SerializeField]
		private Slider ampSlider;
		[SerializeField]
		private Slider freqSlider;
		[SerializeField]
		private Slider sustainSlider;
		[SerializeField]
		private Slider decaySlider;
		[SerializeField]
		private TextMeshProUGUI ampText;
		[SerializeField]
		private TextMeshProUGUI freqText;
		[SerializeField]
		private TextMeshProUGUI sustainText;
		[SerializeField]
		private TextMeshProUGUI decayText;

		public void Shake()
		{
		}

		public void OnChangeSlider()
		{
			ampText.text = ampSlider.value.ToString();
			freqText.text = freqSlider.value.ToString();
			sustainText.text = sustainSlider.value.ToString();
			decayText.text = decaySlider.value.ToString();
		}
	}
}
