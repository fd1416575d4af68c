/*
 * In-game debug menu scene that switches between sub-menus and closes itself. Start waits for
 * assets before showing the general menu. Closing saves when asked or when a change needs it,
 * unloads the scene and restores input and time scale. If a change flagged a reload, it rebuilds
 * the stage.
 */
using Alvimex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Alvimex.KdDebug
{
	public class DebugMenu : MonoBehaviour
	{
		[SerializeField]
		private GameObject generalMenu;
		[SerializeField]
		private GameObject general2Menu;
		[SerializeField]
		private GameObject skillMenu;
		[SerializeField]
		private GameObject gunMenu;
		[SerializeField]
		private CanvasGroup canvasGroup;

		/// <summary>
		/// Set by sub-menus whose changes need the stage reloaded. It also makes closing save even
		/// when the Escape key is used.
		/// </summary>
		public bool IsNeedReload { get; set; }

		private IEnumerator Start()
		{
			AssetManager.Load<RandomEventScriptableObject>("RandomEventScriptableObject");

			// The general menu is shown only after every queued asset, including the random event
			// data loaded just above, is ready.
			yield return new WaitUntil(() => AssetManager.IsAllLoaded());

			generalMenu.SetActive(true);
			InputManager.Inst.ActivateMenu(canvasGroup);
		}

		private void Update()
		{
			if(Keyboard.current.escapeKey.wasPressedThisFrame)
			{
				// Escape closes without a forced save, so it saves only if IsNeedReload is set.
				OnBackClick(false);
			}
		}

		public void OnSaveAndBackClick()
		{
			OnBackClick(true);
		}

		public void OnBackClick(bool forceSave)
		{
			if (forceSave || IsNeedReload) SaveManager.Inst.Save();

			SceneManager.UnloadSceneAsync("DebugMenu");
			// Time scale is reset to 1 so the game runs at normal speed once the menu is gone.
			Time.timeScale = 1;
			InputManager.Inst.EnablePlayerInput();
			InputManager.Inst.DeactivateMenu();

			if (IsNeedReload)
			{
				// The reload runs after the menu is torn down and input is restored, so the stage
				// restarts with normal controls.
				ReloadStageStatus();
			}
		}

		private void ReloadStageStatus()
		{
			// Picks where the reload lands: the last-boss road if the next stage is the final
			// boss, otherwise the midpoint stage type. The transition reload then runs with a 0.5
			// delay argument.
			if (StageStatus.Current.IsNextLastBoss())
			{
				SingletonMonoBehaviour<GameManager>.Inst.ToLastBossRoad();
			}
			else
			{
				SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.MidPoint;
			}

			TransitionManager.Inst.Reload(0.5f);
		}


		public void OnGeneralMenuClick()
		{
			Hide();
			generalMenu.SetActive(true);
		}
		public void OnGeneral2MenuClick()
		{
			Hide();
			general2Menu.SetActive(true);
		}
		public void OnSkillMenuClick()
		{
			Hide();
			skillMenu.SetActive(true);
		}
		public void OnGunMenuClick()
		{
			Hide();
			gunMenu.SetActive(true);
		}

		/// <summary>
		/// Clears every sub-menu so that each On...MenuClick shows exactly one.
		/// </summary>
		private void Hide()
		{
			generalMenu.SetActive(false);
			general2Menu.SetActive(false);
			skillMenu.SetActive(false);
			gunMenu.SetActive(false);
		}

		/// <summary>
		/// Fades the canvas by alpha and toggles the general, skill and gun menus together.
		/// </summary>
		public void ToggleAll(bool toggle)
		{
			canvasGroup.alpha = toggle ? 1 : 0;

			generalMenu.SetActive(toggle);
			skillMenu.SetActive(toggle);
			gunMenu.SetActive(toggle);
		}
	}
}
