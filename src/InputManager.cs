/*
 * Wraps the Player input actions into named actions and per-frame stick values, tracks whether a
 * gamepad is in use, and keeps two stacks for open UI menus and saved selections. Awake applies
 * saved key overrides, caches the actions and derives dead zones and sensitivity. Update then
 * filters stick input, re-checks the control scheme, and broadcasts a ControllerChange event
 * through KdSubject when the scheme or gamepad changes. SystemEventData events received in
 * OnTrigger push and pop a stack of input-disable requests, so nested menus restore the right
 * actions as each one closes. Menu code calls ActivateMenu and SetSelectedGameObject on open, then
 * DeactivateMenu and SetInteractable on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace Alvimex {
	/// <summary>
	/// 入力系統
	/// </summary>
	[DefaultExecutionOrder(-90)]
	public class InputManager : SingletonMonoBehaviour<InputManager>, IObserver<SystemEventData> {

		#region InputEvents

		/// <summary>
		/// 左スティック
		/// </summary>
		public Vector2 Movement { get; private set; }

		/// <summary>
		/// 右スティック
		/// </summary>
		public Vector2 Aim { get; private set; }

		/// <summary>
		/// ナビゲート
		/// </summary>
		public InputAction Navigate { get; private set; }
		/// <summary>
		/// 移動
		/// </summary>
		public InputAction MoveAction { get; private set; }

		/// <summary>
		/// 射撃
		/// </summary>
		public InputAction AimAction { get; private set; }

		/// <summary>
		/// 発射コンテキスト
		/// </summary>
		public InputAction Fire { get; private set; }

		/// <summary>
		/// 近接攻撃
		/// </summary>
		public InputAction Melee { get; private set; }

		/// <summary>
		/// ダッシュ
		/// </summary>
		public InputAction Dash { get; private set; }

		/// <summary>
		/// ポーズ
		/// </summary>
		public InputAction Pause { get; private set; }

		/// <summary>
		/// スキップ
		/// </summary>
		public InputAction Skip { get; private set; }

		/// <summary>
		/// マップ
		/// </summary>
		public InputAction Map { get; private set; }

		/// <summary>
		/// 武器切り替えコンテキスト
		/// </summary>
		public InputAction GunChange { get; private set; }

		/// <summary>
		/// 武器切り替えアクションLコンテキスト
		/// </summary>
		public InputAction GunChangeL { get; private set; }

		/// <summary>
		/// 武器切り替えアクションRコンテキスト
		/// </summary>
		public InputAction GunChangeR { get; private set; }

		/// <summary>
		/// 近距離エイム
		/// </summary>
		public InputAction AimNear { get; private set; }

		/// <summary>
		/// 近距離エイム固定
		/// </summary>
		public InputAction AimLock { get; private set; }

		/// <summary>
		/// 近距離エイムキャンセル
		/// </summary>
		public InputAction AimCancel { get; private set; }

		/// <summary>
		/// 調べる
		/// </summary>
		public InputAction Interact { get; private set; }

		/// <summary>
		/// UI選択
		/// </summary>
		public InputAction Select { get; private set; }

		/// <summary>
		/// UIキャンセル
		/// </summary>
		public InputAction Cancel { get; private set; }

		/// <summary>
		/// セーブデータ削除
		/// </summary>
		public InputAction DeleteSave { get; private set; }

		/// <summary>
		/// サブUI
		/// </summary>
		public InputAction SubUI { get; private set; }

		public InputAction GunChangeWheel { get; private set; }

		/// <summary>
		/// Also counts as an OK press in IsOK, and a press ends the controller scheme lock in
		/// Update.
		/// </summary>
		public InputAction Click { get; private set; }
		public InputAction Point { get; private set; }
		public InputAction UIWheel { get; private set; }

		/// <summary>
		/// コントローラーを使用しているか
		/// </summary>
		public bool UsingController { get; private set; }

		/// <summary>
		/// Multiplier centred on 1.0, set by RefreshStickValue and moving by 0.1 per saved point
		/// away from Consts.defaultSensitivity; it also sets the left stick's full-tilt point.
		/// </summary>
		public float StickSensitivity { get; private set; }
		#endregion

		/// <summary>
		/// Previously focused UI objects, pushed by SetSelectedGameObject and popped by
		/// DeactivateMenu to give focus back when a menu closes.
		/// </summary>
		private Stack<GameObject> uiSelecteds = new Stack<GameObject>();
		/// <summary>
		/// Open menus; only the top one passes IsTargeted. It is pushed and popped apart from
		/// uiSelecteds, so callers keep the two in step.
		/// </summary>
		private Stack<CanvasGroup> uiActiveMenus = new Stack<CanvasGroup>();

		/// <summary>
		/// プレイヤー関連の入力が有効かどうか
		/// </summary>
		public bool IsAttackEnabled { get; private set; } = true;

		/// <summary>
		/// Used from Awake onward, so it must already reference a PlayerInput when Awake runs.
		/// </summary>
		public PlayerInput playerInput;
		private EventSystem eventSystem;
		private InputSystemUIInputModule inputModule;
		/// <summary>
		/// Gamepad device at the last ControllerChange; compared each frame so that swapping one
		/// pad for another also raises the event.
		/// </summary>
		private InputDevice tmpDevice;
		private GameObject lastSelectObject;
		private InputActionMap playInputMap;

		/// <summary>
		/// Each DisablePlayerInput call pushes its exempt action name, or null for none; the top
		/// entry decides what stays enabled when an inner request is released.
		/// </summary>
		private Stack<string> disableInputs = new Stack<string>(3);

		/// <summary>
		/// Captured in Awake so that ChangeRepeatRate and ChangeRepeatDelay called with -1 can
		/// restore the module's configured values.
		/// </summary>
		private float defaultRepeatRate;
		private float defaultRepeatDelay;

		/// <summary>
		/// Dead zones as 0–1 fractions of stick magnitude, taken from the saved percent values.
		/// </summary>
		private float lDeadZone;
		private float rDeadZone;
		/// <summary>
		/// Left stick magnitude treated as full tilt; see RefreshStickValue.
		/// </summary>
		private float lStickMax;

		/// <summary>
		/// While true, Update skips control-scheme detection and holds UsingController until
		/// unlockSchemeTime passes or a click arrives.
		/// </summary>
		private bool isLockControlScheme;
		private float unlockSchemeTime;

		protected override void Awake() {
			base.Awake();

			eventSystem = GetComponent<EventSystem>();

			inputModule = GetComponent<InputSystemUIInputModule>();

			defaultRepeatRate = inputModule.moveRepeatRate;
			defaultRepeatDelay = inputModule.moveRepeatDelay;

			// キーコンフィグの設定をセッティング
			if (!string.IsNullOrEmpty(SaveManager.Inst.Global.keyConfigJson)) {
				// A malformed saved override string throws here; the saved copy is dropped so
				// later loads skip it, and the default bindings stay in effect.
				try {
					playerInput.actions.LoadBindingOverridesFromJson(SaveManager.Inst.Global.keyConfigJson);
				} catch (Exception) {
					// エラー出たらJSONでexceptionでた・・・
					SaveManager.Inst.Global.keyConfigJson = null;
				}
			}

			// 入力マップを取得しておく
			playInputMap = playerInput.actions.FindActionMap("Player");
			playInputMap.Enable();

			// Update reads MoveAction and AimAction every frame, so they are cached here; the
			// asset indexer throws if an action name is missing.
			LoadInputActions();
			RefreshStickValue();
		}

		/// <summary>
		/// 入力系マップからInputActionを取得する
		/// </summary>
		private void LoadInputActions() {
			MoveAction = playerInput.actions["Move"];
			AimAction = playerInput.actions["Aim"];
			Fire = playerInput.actions["Fire"];
			Melee = playerInput.actions["Melee"];
			Dash = playerInput.actions["Dash"];
			Pause = playerInput.actions["Pause"];
			Skip = playerInput.actions["Skip"];
			Map = playerInput.actions["Map"];
			GunChange = playerInput.actions["GunChange"];
			GunChangeL = playerInput.actions["GunChangeL"];
			GunChangeR = playerInput.actions["GunChangeR"];
			GunChangeWheel = playerInput.actions["GunChangeWheel"];
			AimNear = playerInput.actions["AimNear"];
			AimCancel = playerInput.actions["AimCancel"];
			AimLock = playerInput.actions["AimLock"];
			Interact = playerInput.actions["Interact"];
			Select = playerInput.actions["Select"];
			Cancel = playerInput.actions["Cancel"];
			DeleteSave = playerInput.actions["DeleteSave"];
			SubUI = playerInput.actions["SubUI"];

			Navigate = playerInput.actions["Navigate"];
			Click = playerInput.actions["Click"];
			Point = playerInput.actions["Point"];
			UIWheel = playerInput.actions["Wheel"];


			// 有効化しておく
			Map.Enable();
			GunChange.Enable();
		}

		/// <summary>
		/// スティック関連のデッドゾーンなど変更が起きた時に設定値を見直す
		/// </summary>
		public void RefreshStickValue() {
			// Saved values are percents, so a saved 20 becomes a 0.2 dead zone.
			lDeadZone = SaveManager.Inst.Global.leftStickDeadZone / 100f;
			rDeadZone = SaveManager.Inst.Global.rightStickDeadZone / 100f;

			int sensitivity = SaveManager.Inst.Global.stickSensitivity;
			// Both branches work out to (10 + s - default) / 10: three points above the default
			// gives 1.3, and three below gives 0.7.
			if (sensitivity > Consts.defaultSensitivity) {
				StickSensitivity = (float)(10 + sensitivity - Consts.defaultSensitivity) / 10;
			} else {
				StickSensitivity = (float)(10 - Consts.defaultSensitivity + sensitivity) / 10;
			}

			// Higher sensitivity lowers the full-tilt point, so less deflection reaches full
			// movement: 1.0 gives 0.8, and 1.3 gives about 0.62.
			lStickMax = (1f / StickSensitivity) * 0.8f;
		}

		protected void Update() {
			// Sticks are filtered first, so everything later in the frame reads the processed
			// Movement and Aim.
			ClampDeadZone();

			// While LockScheme is in force, UsingController keeps its gamepad value and no
			// ControllerChange event can fire.
			if (isLockControlScheme) {
				// 2秒以内にコントローラーを操作しなかったらロックを解除する
				if (Time.unscaledTime > unlockSchemeTime || Click.WasPressedThisFrameAndEnabled()) {
					isLockControlScheme = false;
					if (Cursor.lockState == CursorLockMode.Locked) {
						Cursor.lockState = CursorLockMode.None;
					}
				}
			} else {
				// コントローラー使用状況が変更された場合
				var previouse = UsingController;
				// The event fires when the scheme flips, or while staying on gamepad when the
				// first paired device changes; tmpDevice records only gamepad devices.
				UsingController = playerInput.currentControlScheme == Consts.gamepadScheme;
				var device = GetDevice();

				if (previouse != UsingController) {
					if (UsingController) {
						tmpDevice = device;
					}
					KdSubject.Trigger(new SystemEventData(SystemEventTypes.ControllerChange, null));
				} else if (UsingController) {
					if (device != tmpDevice) {
						tmpDevice = device;
						KdSubject.Trigger(new SystemEventData(SystemEventTypes.ControllerChange, null));
					}
				}
			}

			// The pointer shows only with keyboard and mouse, and only while at least one menu is
			// on the stack.
			Cursor.visible = !UsingController && IsShownedUI();
		}

		/// <summary>
		/// デバイスのインバウンド取得
		/// </summary>
		/// <returns></returns>
		public InputDevice GetDevice() {
			// First paired device, or null when none is paired.
			if (playerInput.devices.Count > 0) {
				return playerInput.devices[0];
			}
			return null;
		}

		/// <summary>
		/// 左スティックと右スティックのデッドゾーンを計算する
		/// </summary>
		private void ClampDeadZone() {
			Movement = MoveAction.ReadValue<Vector2>();
			// Example: dead zone 0.2, sensitivity 1.5 so full tilt is about 0.53, raw magnitude
			// 0.4 gives (0.4 - 0.2) / (0.53 - 0.2) ≈ 0.6 along the raw direction, and anything at
			// or past 0.53 clamps to 1. When the dead zone reaches full tilt the ramp has no
			// width, so any input past it becomes full length.
			float mag = Movement.magnitude;

			// デッドゾーンの値より低いならゼロ
			if (mag < lDeadZone) {
				Movement = Vector2.zero;
			} else if (lDeadZone >= lStickMax) {
				// デッドゾーンの限界値より上は満タン
				Movement = Movement.normalized;
			} else {
				// それ以外は線形補完したベクトルを返す
				Movement = Movement.normalized * Mathf.Clamp01((mag - lDeadZone) / (lStickMax - lDeadZone));
			}

			// 右スティックのデッドゾーンも計算する
			Aim = AimAction.ReadValue<Vector2>();
			// The right stick only gets a dead-zone cut with no rescaling, so values above it keep
			// their raw length.
			if (Aim.magnitude < rDeadZone) {
				Aim = Vector2.zero;
			}
		}

		/// <summary>
		/// 入力を有効にする
		/// </summary>
		public void EnablePlayerInput() {
			// A pop on an empty stack is skipped, so an extra call just re-enables everything.
			if (disableInputs.Count > 0) {
				disableInputs.Pop();
			}
			// Example: pause pushes "Pause" and opening the map pushes "Map". Releasing the map
			// pops "Map", disables every Player action except Pause, and enables Pause again,
			// since the earlier pass had disabled it.
			if (disableInputs.Count > 0) {
				string except = disableInputs.Peek();
				TogglePlayerInputExcept(false, except);
				if (!string.IsNullOrEmpty(except)) {
					// FindAction searches the whole asset and returns null for an unknown name, so
					// a bad name is skipped.
					playerInput.actions.FindAction(except)?.Enable();
				}
			} else {
				TogglePlayerInputExcept(true);
				// Enabling every action also turns Fire and Melee back on, so an attack lock still
				// in force is applied again.
				if (!IsAttackEnabled) {
					ToggleAttack(false);
				}
			}
		}

		/// <summary>
		/// 入力を無効にする
		/// </summary>
		/// <param name="except"></param>
		public void DisablePlayerInput(string except = null) {
			// Each disable must later be matched by one EnablePlayerInput call; OnTrigger pairs
			// the Start and End events this way.
			disableInputs.Push(except);
			TogglePlayerInputExcept(false, except);
		}

		/// <summary>
		/// 除外キー以外の入力を使えるようにする
		/// </summary>
		/// <param name="toggle"></param>
		/// <param name="except"></param>
		private void TogglePlayerInputExcept(bool toggle, string except = null) {
			foreach (var input in playInputMap.actions) {
				// The exempt action is left as it is, neither enabled nor disabled.
				if (string.IsNullOrEmpty(except) || input.name != except) {
					if (toggle) {
						input.Enable();
					} else {
						input.Disable();
					}
				}
			}
		}

		/// <summary>
		/// 攻撃系を使えなくする
		/// </summary>
		/// <param name="toggle"></param>
		public void ToggleAttack(bool toggle) {

			// The gun's lock flag is cleared before ToggleEquipGunConstraint and set after it, so
			// that call runs with the flag false in both directions; the gun is touched only when
			// PlayingManager exists.
			if (toggle) {
				if (PlayingManager.Exist()) {
					PlayingManager.Inst.Player.Gun.IsLockGunConstraint = false;
					PlayingManager.Inst.Player.Gun.ToggleEquipGunConstraint(true);
				}
				Fire.Enable();
				Melee.Enable();
			} else {
				if (PlayingManager.Exist()) {
					PlayingManager.Inst.Player.Gun.ToggleEquipGunConstraint(false);
					PlayingManager.Inst.Player.Gun.IsLockGunConstraint = true;
				}
				Fire.Disable();
				Melee.Disable();
			}


			// Remembered so that EnablePlayerInput can disable attacks again after turning the
			// whole map back on.
			IsAttackEnabled = toggle;
		}

		public void LockScheme() {
			// Applies only on gamepad. It locks the cursor and pauses scheme detection for two
			// seconds of unscaled time, so a changed time scale does not stretch it.
			if (UsingController) {
				isLockControlScheme = true;
				Cursor.lockState = CursorLockMode.Locked;
				unlockSchemeTime = Time.unscaledTime + 2f;
			}
		}

		/// <summary>
		/// その箇所をターゲットしているメニューならtrue
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool IsTargeted(CanvasGroup obj) {
			// Only the top of the menu stack counts; an empty stack targets nothing.
			return uiActiveMenus.Count > 0 && uiActiveMenus.Peek() == obj;
		}

		/// <summary>
		/// その箇所がフォーカスされていたらtrue
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool IsFocused(GameObject obj) {
			return obj == eventSystem.currentSelectedGameObject;
		}

		/// <summary>
		/// 視点固定と攻撃キーが同じならtrue
		/// </summary>
		/// <returns></returns>
		public bool IsAimLockAndFireAreSameKey() {
			// Compares only the first binding of each action, using effective paths so that
			// overrides are included.
			return AimLock.bindings[0].effectivePath == Fire.bindings[0].effectivePath;
		}

		public bool IsOK() {
			// True only on the frame of the press, and only if the action is enabled.
			return Select.WasPressedThisFrameAndEnabled() || Click.WasPressedThisFrameAndEnabled();
		}

		public bool IsCancel() {
			return Cancel.WasPressedThisFrameAndEnabled();
		}

		/// <summary>
		/// OKボタンを押したかどうか
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool IsOK(CanvasGroup target) {
			// A null target is logged but does not return early; the checks below still decide the
			// result.
			if (target == null) {
				Debug.LogError("IsOK canvas group is null");
			}
			// Needs the event system enabled, the group on top of the menu stack and interactable,
			// and then a Select or Click press.
			return IsUIInputEnabled() && IsTargeted(target) && 
				target.interactable && IsOK();
		}

		/// <summary>
		/// キャンセルボタンを押したかどうか
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool IsCancel(CanvasGroup target) {
			if (target == null) {
				Debug.LogError("IsCancled canvas group is null");
			}
			return IsGroupInteractable(target) && IsCancel();
		}

		/// <summary>
		/// The same menu focus test as IsOK and IsCancel, but without reading a button.
		/// </summary>
		public bool IsGroupInteractable(CanvasGroup target) {
			return IsUIInputEnabled() && IsTargeted(target) && target.interactable;
		}

		/// <summary>
		/// UI入力が有効か
		/// </summary>
		/// <returns></returns>
		public bool IsUIInputEnabled() {
			return eventSystem.enabled;
		}

		/// <summary>
		/// UIの入力を操作する
		/// </summary>
		/// <param name="toggle"></param>
		public void ToggleUIInput(bool toggle) {
			// The event system and the UI input module are switched together; IsUIInputEnabled
			// reads only the event system.
			eventSystem.enabled = inputModule.enabled = toggle;
		}

		/// <summary>
		/// UIがアクティブならスタックに積む
		/// </summary>
		/// <param name="obj"></param>
		public void ActivateMenu(CanvasGroup obj) {
			if(obj == null) {
				Debug.LogError("activate menu canvas group is null");
			}
			// Only the new top stays interactable; the covered menu is made non-interactable here
			// and must be restored by SetInteractable after DeactivateMenu.
			if (uiActiveMenus.Count > 0) {
				uiActiveMenus.Peek().interactable = false;
			}
			uiActiveMenus.Push(obj);
		}

		/// <summary>
		/// 現在UIで選択しているオブジェクトを設定する
		/// </summary>
		/// <param name="obj"></param>
		public void SetSelectedGameObject(GameObject focused, bool needSave = true) {
			if(focused == null) {
				Debug.LogError("selected game object is null");
			}
			// With needSave, the current focus is pushed so DeactivateMenu can return to it; pass
			// false when moving focus inside one menu.
			if (needSave && eventSystem.currentSelectedGameObject != null) {
				uiSelecteds.Push(eventSystem.currentSelectedGameObject);
			}
			eventSystem.SetSelectedGameObject(focused);
			lastSelectObject = focused;
		}

		/// <summary>
		/// UIメニューを非アクティブにする処理
		/// </summary>
		public void DeactivateMenu() {
			// 選択先がなければ空にする
			if (uiSelecteds.Count == 0) {
				// Restores the focus saved by SetSelectedGameObject, or clears focus when none is
				// saved. The menu pop below throws InvalidOperationException on an empty stack, so
				// each call needs a matching ActivateMenu.
				eventSystem.SetSelectedGameObject(null);
				lastSelectObject = null;
			} else {
				// 選択先があったらポップして選択する
				lastSelectObject = uiSelecteds.Pop();
				eventSystem.SetSelectedGameObject(lastSelectObject);
			}
			// UIメニューをポップして
			uiActiveMenus.Pop();
		}

		/// <summary>
		/// Call after DeactivateMenu to make the newly exposed top menu interactable again.
		/// </summary>
		public void SetInteractable() {
			if(uiActiveMenus.Count > 0) {
				uiActiveMenus.Peek().interactable = true;
			}
		}

		/// <summary>
		/// UIスタックをクリアする
		/// </summary>
		public void ClearUIStack() {
			// Clears both stacks without touching the current selection or any group's
			// interactable flag.
			uiSelecteds.Clear();
			uiActiveMenus.Clear();
		}

		/// <summary>
		/// 現在選択しているゲームオブジェクトを取得する
		/// </summary>
		/// <returns></returns>
		public GameObject GetSelectedGameObject() {
			return eventSystem.currentSelectedGameObject;
		}

		/// <summary>
		/// UIがアクティブならtrue
		/// </summary>
		/// <returns></returns>
		public bool IsShownedUI() {
			return uiActiveMenus.Count > 0;
		}

		/// <summary>
		/// エンターとキャンセルの設定をする
		/// </summary>
		public void SetEnterCancel(EnterCancelTypes type) {
			// Overrides binding index 1 of Select and Cancel: XInput puts Select on the south
			// button and Cancel on the east, and any other type swaps them.
			string o = "<Gamepad>/buttonSouth";
			string x = "<Gamepad>/buttonEast";

			if(type == EnterCancelTypes.XInput) {
				playerInput.actions["Select"].ApplyBindingOverride(1, o);
				playerInput.actions["Cancel"].ApplyBindingOverride(1, x);
			} else {
				playerInput.actions["Select"].ApplyBindingOverride(1, x);
				playerInput.actions["Cancel"].ApplyBindingOverride(1, o);
			}
		}

		/// <summary>
		/// UIISの繰り返し間隔を変更する
		/// </summary>
		/// <param name="rate"></param>
		public void ChangeRepeatRate(float rate = -1f) {
			// -1 restores the value captured in Awake; any other value is used as given.
			if(rate == -1f) {
				inputModule.moveRepeatRate = defaultRepeatRate;
			} else {
				inputModule.moveRepeatRate = rate;
			}
		}

		public void ChangeRepeatDelay(float delay = -1f) {
			if (delay == -1f) {
				inputModule.moveRepeatDelay = defaultRepeatDelay;
			} else {
				inputModule.moveRepeatDelay = delay;
			}
		}

		/// <summary>
		/// Confined keeps the pointer inside the game window, and false releases it.
		/// </summary>
		public void ToggleCursorConfined(bool toggle) {
			if (toggle) {
				Cursor.lockState = CursorLockMode.Confined;
			} else {
				Cursor.lockState = CursorLockMode.None;
			}
		}

		public void OnTrigger(SystemEventData eventData) {
			switch (eventData.eventType) {
				// Each menu Start event disables the Player actions except the one that opened the
				// menu, so the same button can still act; nameof gives the action name, e.g.
				// "Pause".
				case SystemEventTypes.PauseStart:
					DisablePlayerInput(nameof(Pause));
					ToggleCursorConfined(false);
					break;
				case SystemEventTypes.GunChangeMenuStart:
					DisablePlayerInput(nameof(GunChange));
					break;
				case SystemEventTypes.MapExpandStart:
					DisablePlayerInput(nameof(Map));
					break;
				// End events pop one disable request; the cursor is confined again only when
				// resuming from pause.
				case SystemEventTypes.PauseEnd:
					EnablePlayerInput();
					ToggleCursorConfined(true);
					break;
				case SystemEventTypes.GunChangeMenuEnd:
				case SystemEventTypes.MapExpandEnd:
					EnablePlayerInput();
					break;
				// Clearing first drops unmatched disable requests, so EnablePlayerInput finds an
				// empty stack and enables every Player action.
				case SystemEventTypes.PlayStart:
					disableInputs.Clear();
					EnablePlayerInput();
					ToggleAttack(true);
					ToggleCursorConfined(true);
					break;
				// A null exemption disables every Player action, and no End event here releases
				// it.
				case SystemEventTypes.PlayerDead:
					DisablePlayerInput();
					break;
				case SystemEventTypes.TitleStart:
					disableInputs.Clear();
					EnablePlayerInput();
					ToggleCursorConfined(false);
					break;

			}
		}


		/// <summary>
		/// Receives SystemEventData broadcasts only while enabled, so OnTrigger is never called on
		/// a disabled manager.
		/// </summary>
		protected virtual void OnEnable() {
			KdSubject.AddListener(this);
		}

		protected virtual void OnDisable() {
			KdSubject.RemoveListener(this);
		}
	}
}
