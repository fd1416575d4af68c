/*
 * Base class for menus that fade in and out and can be closed with cancel. Awake gathers the
 * menu's selectables after MakeContent and links them into a vertical loop. Activate picks the
 * selected item, registers the canvas group with InputManager and starts FadeIn. FadeIn can
 * capture a blurred background and switch on a UI camera before it fades in and enables
 * interaction. Cancel input or a direct call goes through Deactivate to OnDeactivateComplete,
 * which undoes those steps in order, runs DeactivateAction and then hides the object or only its
 * canvas.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alvimex {
	[RequireComponent(typeof(CanvasGroup))]
	public class SelectableMenu : MonoBehaviour {
		[SerializeField]
		protected bool disableCancel;
		[SerializeField]
		protected bool needFadeInOut;
		[SerializeField]
		private DeactivateType deactivateType;
		[SerializeField]
		protected Transform menuContent;
		[SerializeField]
		private bool useBlurBackground;
		[SerializeField]
		private bool useUICamera;

		/// <summary>
		/// Read once in Awake, so a subclass that changes it must do so before the base Awake runs.
		/// </summary>
		protected bool excludeNotInteract = true;
		protected BlurBackground blurBackground;
		protected Canvas canvas;
		protected CanvasGroup canvasGroup;
		protected Selectable[] selects;

		protected GameObject tmpSelected;
		protected bool isCalledDeactivate;

		public UnityAction DeactivateAction { get; set; }

		protected virtual void Awake() {
			canvas = GetComponent<Canvas>();
			canvasGroup = GetComponent<CanvasGroup>();
			// Runs before the selectables are collected, so children that MakeContent creates are
			// part of the navigation.
			MakeContent();
			if (menuContent != null) {
				selects = menuContent.GetComponentsInChildren<Selectable>();
			} else {
				selects = GetComponentsInChildren<Selectable>();
			}
			LoopNavigation.SetNavigation(selects, Navigation.Mode.Vertical, excludeNotInteract);
		}

		protected virtual void Update() {
			if (!disableCancel  && InputManager.Inst.IsCancel(canvasGroup)) {
				OnCancel();
				PlayCancelSE();
			}
		}

		protected virtual void MakeContent() { }

		public virtual void Activate() {
			isCalledDeactivate = false;
			// Stays non-interactable and invisible until FadeIn ends, so input cannot reach a
			// half-shown menu.
			canvasGroup.interactable = false;
			canvasGroup.alpha = 0f;
			if (selects != null && selects.Length > 0) {
				// A saved selection is restored once and then cleared; otherwise the first
				// selectable is selected.
				if (tmpSelected != null) {
					InputManager.Inst.SetSelectedGameObject(tmpSelected, true);
					tmpSelected = null;
				} else {
					InputManager.Inst.SetSelectedGameObject(selects[0].gameObject, true);
				}
			}
			InputManager.Inst.ActivateMenu(canvasGroup);
			StartCoroutine(FadeIn());
		}

		private IEnumerator FadeIn() {
			if (useBlurBackground) {
				// The blur object is created once per menu and moved to the first sibling so it
				// draws behind the menu content.
				if (blurBackground == null) {
					blurBackground = Instantiate(AssetManager.Get<GameObject>("BlurBackground"), transform).GetComponent<BlurBackground>();
					blurBackground.transform.SetAsFirstSibling();
				}
				CameraManager.Inst.Capture();
				// The blur is shown only after the camera capture finishes, which can take one
				// frame or more.
				yield return new WaitUntil(() => CameraManager.Inst.IsCaptured);
				blurBackground.Show();
				OnShowBlurBackground();
			}
			if (useUICamera) {
				canvas.worldCamera = CameraManager.Inst.EnableUICamera(true).cam;
			}
			if (needFadeInOut) {
				float tmpTime = 0f;
				while (tmpTime < GetFadeDuration()) {
					// Uses unscaled time so the fade still runs when Time.timeScale is zero.
					tmpTime += Time.unscaledDeltaTime;
					canvasGroup.alpha = Mathf.Lerp(0f, 1f, tmpTime / GetFadeDuration());
					yield return null;
				}
			}
			canvasGroup.alpha = 1f;
			canvasGroup.interactable = true;
		}

		protected virtual void OnShowBlurBackground() { }

		protected virtual void PlayCancelSE() {
			UISE.Cancel();
		}

		protected virtual void OnCancel() {
			Deactivate();
		}

		public virtual void Deactivate() {
			// Repeated calls during one fade-out do nothing; Activate clears this flag.
			if (isCalledDeactivate) {
				return;
			}
			isCalledDeactivate = true;
			canvasGroup.interactable = false;
			if (needFadeInOut) {
				// SetUpdate(true) runs the fade on unscaled time, and SetLink ties the tween's
				// life to this GameObject.
				canvasGroup.DOFade(0f, GetFadeDuration()).SetLink(gameObject).SetUpdate(true).OnComplete(OnDeactivateComplete);
			} else {
				OnDeactivateComplete();
			}
		}

		public virtual float GetFadeDuration() {
			return Consts.fadeDuration;
		}

		protected virtual void OnDeactivateComplete() {
			if (useUICamera) {
				CameraManager.Inst.DisableUICamera();
			}
			if (blurBackground != null) {
				blurBackground.Hide();
			}
			InputManager.Inst.DeactivateMenu();
			InputManager.Inst.SetInteractable();
			// DeactivateAction runs before the object or canvas is switched off.
			if (DeactivateAction != null) {
				DeactivateAction();
			}
			if (deactivateType == DeactivateType.DisableGameObject) {
				gameObject.SetActive(false);
			} else {
				canvas.enabled = false;
			}
		}

		private enum DeactivateType {
			DisableGameObject,
			DisableCanvas
		}
	}
}
