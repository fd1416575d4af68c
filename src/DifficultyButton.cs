/*
 * Sets up one button on the difficulty selection screen and plays its feedback when clicked. Set
 * must run first: it stores the owning canvas and difficulty that OnClick later reports back. Set
 * also fills the icon, localized texts and saved clear record. OnClick hands the choice to the
 * canvas, flashes the inline frame and plays the check-mark animation. OnEnable puts the static
 * check back each time the button is shown again.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	public class DifficultyButton : MonoBehaviour {
		[SerializeField]
		private GameObject clear;
		[SerializeField]
		private LocalizeTextMeshPro title;
		[SerializeField]
		private LocalizeTextMeshPro explain;
		[SerializeField]
		private LocalizeTextMeshPro clearTime;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Image check;
		[SerializeField]
		private Image checkAnim;
		[SerializeField]
		private Sprite[] checkAnimSprites;
		[SerializeField]
		private Sprite[] iconSprites;

		[SerializeField]
		private UISquareInline inline;

		private DifficultyCanvas difficultyCanvas;
		private Difficulty difficulty;

		public void Set(DifficultyCanvas canvas, Difficulty difficulty) {
			this.difficultyCanvas = canvas;
			this.difficulty = difficulty;
			// The enum's integer value indexes iconSprites, clearTimes and clearNums, so all three
			// must follow the Difficulty enum order.
			int intDiff = (int)difficulty;
			icon.sprite = iconSprites[intDiff];
			// The enum name is the localization id, and the same name plus "_Explain" is the id
			// for the description.
			string id = difficulty.ToString();
			title.SetId(id);
			if (difficulty != Difficulty.Normal) {
				title.rectTransform.SetAnchoredPositionY(-62);
			}
			explain.SetId(id + "_Explain");
			// A clear time above zero counts as cleared; clear is only ever switched on here,
			// never off.
			if (SaveManager.Inst.Game.clearTimes[intDiff] > 0) {
				clear.SetActive(true);
				clearTime.text = "CLEAR " + SaveManager.Inst.Game.clearNums[intDiff] 
										   + "\n" + 
										   Utils.ToTimeString(SaveManager.Inst.Game.clearTimes[intDiff]);
			}
		}

		public void ToggleCurrent(bool toggle) {
			check.gameObject.SetActive(toggle);
		}

		public void OnClick() {
			difficultyCanvas.OnClick(difficulty);
			inline.Emission();
			StartCoroutine(CheckAnimation());
		}

		private IEnumerator CheckAnimation() {
			checkAnim.enabled = true;
			check.enabled = false;
			// Each step lasts 0.01666 seconds of real time, about one sprite per 60 Hz frame, and
			// it still runs while Time.timeScale is zero.
			var wait = new WaitForSecondsRealtime(0.01666f);
			// The last sprite stays on screen after the loop ends.
			for (int i = 0; i < checkAnimSprites.Length; i++) {
				checkAnim.sprite = checkAnimSprites[i];
				yield return wait;
			}
		}

		private void OnEnable() {
			check.enabled = true;
			checkAnim.enabled = false;
		}
	}
}
