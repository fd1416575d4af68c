/*
 * Gives UI code one-call helpers for its sound effects, each passing a fixed clip name to
 * SoundManager.Inst. SelectForSlider plays the same select clip as Select, but through
 * PlaySENotOverlap instead of PlayPreloadSE.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	public static class UISE {
		public static void Submit() {
			SoundManager.Inst.PlayPreloadSE("SubmitButton");
		}

		public static void Submit2() {
			SoundManager.Inst.PlayPreloadSE("SubmitButton2");
		}

		public static void Select() {
			SoundManager.Inst.PlayPreloadSE("SelectButton");
		}

		public static void SelectForSlider() {
			SoundManager.Inst.PlaySENotOverlap("SelectButton");
		}

		public static void Cancel() {
			SoundManager.Inst.PlayPreloadSE("CancelButton");
		}

		public static void DisableSubmit() {
			SoundManager.Inst.PlayPreloadSE("DisableButton");
		}

		public static void Confirm() {
			SoundManager.Inst.PlayPreloadSE("Confirm");
		}
	}
}
