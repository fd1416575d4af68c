/*
 * Builds the rebinding menu for either the keyboard or the controller, and writes the changes into
 * the input actions as binding overrides. SetMode is the entry point, and one call builds the
 * whole menu: it picks the action list, creates the rows, adds the extra settings and the back and
 * default buttons, then sets up navigation and scale. StartBinding, FinishBinding, OnCancelBinding
 * and OnComplete are public hooks for a rebind in progress. OnComplete resolves conflicts across
 * every row, copies Move direction overrides onto Navigate, and turns the gamepad dpad on Move on
 * or off. Deactivate stores all overrides as JSON in the global save data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System;
using System.Collections.Generic;
using Alvimex;
using TMPro;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;

namespace Alvimex {
    public class KeyConfigCanvas : SelectableMenu, IObserver<SystemEventData>
    {
        /// <summary>
        /// Row prefab cloned once for each rebindable action, including each keyboard direction.
        /// </summary>
        [SerializeField] protected BindingItem bindingItemPrefab;
        [SerializeField] private ChoiceSetting choiceSettingPrefab;
        [SerializeField] private KdSlider kdSliderPrefab;
        [SerializeField] private SelectCancelChoice selectCancelChoiceSettingPrefab;
        [SerializeField] private BackAndDefaultButton backAndDefaultButtonPrefab;
        [SerializeField] private GameObject headerPrefab;
        [SerializeField] private RectTransform spacePrefab;
        [SerializeField] private float sliderWidth = 300;
        /// <summary>
        /// Uniform scale for the menu content in each mode; a value of exactly 1 makes SetScale
        /// return early and leaves the prefab layout untouched.
        /// </summary>
        [SerializeField] private float scaleController, scaleKeyboard;
        [SerializeField] private AudioClip resetDefaultClip;
        [SerializeField] private Color blurBackgroundColor;

        /// <summary>
        /// Names looked up in playerInput.actions, except "Select/Cancel" and the four directions,
        /// which MakeBindingItems handles in other ways.
        /// </summary>
        protected List<string> actionNames;
        protected SelectCancelChoice selectCancel;
        protected BindType bindType;
        protected List<BindingItem> bindingItems;
        /// <summary>
        /// Content width in unscaled units; SetScale divides it by the scale, so a scale of 0.5
        /// gives a width of 1480, which still renders as 740.
        /// </summary>
        private static readonly float width = 740;
        private PlayerInput playerInput;
        /// <summary>
        /// Created only in controller mode; index 0 is stick sensitivity, 1 the left dead zone and
        /// 2 the right dead zone, and RevertToDefault relies on that order.
        /// </summary>
        protected KdSlider[] sliders;
        /// <summary>
        /// Created only in keyboard mode and null otherwise, which RevertToDefault checks.
        /// </summary>
        private ChoiceSetting mouseWheelSetting;
        private BackAndDefaultButton backAndDefaultButton;
        /// <summary>
        /// Maps a direction name to the binding index it uses on both the Move and Navigate
        /// actions; index 0 is not used by these rows.
        /// </summary>
        private Dictionary<string, int> dirToIndex = new Dictionary<string, int>{
            { "Up", 1 },
            { "Down", 2 },
            { "Left", 3 },
            { "Right", 4 }
        };

        /// <summary>
        /// Each call instantiates another full set of rows under menuContent, so it is called once
        /// per instance; OptionCanvas calls it right after instantiating.
        /// </summary>
        public void SetMode(BindType bindType) {
            this.bindType = bindType;

            playerInput = InputManager.Inst.playerInput;

            // In controller mode, "Select/Cancel" becomes a single swap row instead of two
            // separate binding rows, and there are no direction rows.
            if (bindType == BindType.Controller) {
                actionNames = new List<string>{
                    "Select/Cancel",
                    "Fire",
                    "Melee",
                    "Dash",
                    "Interact",
                    "Map",
                    "AimNear",
                    "GunChange",
                    "GunChangeR",
                    "GunChangeL"
                };

                bindingItems = new List<BindingItem>(actionNames.Count);

                MakeHeader("Controller");
            }

            // In keyboard mode, Select and Cancel are separate rows, and each direction gets its
            // own row bound to one part of Move.
            if (bindType == BindType.Key) {
                actionNames = new List<string>{
                    "Select",
                    "Cancel",
                    "Up",
                    "Left",
                    "Down",
                    "Right",
                    "Fire",
                    "Melee",
                    "Dash",
                    "Interact",
                    "Map",
                    "AimLock",
                    "AimCancel",
                    "GunChange",
                    "GunChangeR",
                    "GunChangeL"
                };

                bindingItems = new List<BindingItem>(actionNames.Count);
                MakeHeader("Keyboard");
            }

            // The order matters: SetNavigation collects Selectables in hierarchy order and expects
            // the default button to be the last one, so the back and default buttons must be
            // created after everything else.
            MakeBindingItems();

            if (bindType == BindType.Key) {
                MakeWheelSetting();
            } else {
                MakeDeadZoneSetting();
            }

            MakeSpace(16);
            MakeBackAndDefault();
            SetNavigation();
            SetScale();
        }

        /// <summary>
        /// Links every selectable child in a vertical loop, then overrides the default button so
        /// that Up goes to the selectable just before it and Down wraps to the first one; this
        /// needs at least two selectables.
        /// </summary>
        private void SetNavigation() {
            selects = GetComponentsInChildren<Selectable>();
            LoopNavigation.SetNavigation(selects, Navigation.Mode.Vertical);

            var navi = backAndDefaultButton.defaultButton.navigation;
            navi.selectOnUp = selects[selects.Length - 2];
            navi.selectOnDown = selects[0];
            backAndDefaultButton.defaultButton.navigation = navi;
        }

        private void SetScale() {
            var scale = bindType == BindType.Controller ? scaleController : scaleKeyboard;
            if (scale == 1f) {
                return;
            }

            // The content is scaled, and the width and height are divided by the same factor so
            // the scaled rect still spans the same screen area; with a scale of 0.8, the height
            // becomes screenHeight / 0.8.
            menuContent.localScale = new Vector3(scale, scale, 1);
            var menu = menuContent.GetComponent<RectTransform>();
            menu.SetWidth(width / scale);
            menu.SetHeight(Consts.screenHeight / scale);
        }

        /// <summary>
        /// Controller mode only; each slider stores its value as an int in the global save data and
        /// asks InputManager to refresh its stick values.
        /// </summary>
        private void MakeDeadZoneSetting() {
            sliders = new KdSlider[3];

            var slider = Instantiate(kdSliderPrefab, menuContent);
            // The label ignores the raw slider value n and shows the sensitivity read back from
            // InputManager.
            slider.OnChangeValueText = (LocalizeTextMeshPro text, float n) => {
                text.SetText("x{0.0}", InputManager.Inst.StickSensitivity);
            };
            slider.Init(0, Consts.sensitivityMax, SaveManager.Inst.Global.stickSensitivity, "StickSensitivity", true, true);
            slider.ChangeCallback = (n) => {
                SaveManager.Inst.Global.stickSensitivity = (int)n;
                InputManager.Inst.RefreshStickValue();
            };
            slider.SetWidth(sliderWidth);
            sliders[0] = slider;

            var sliderL = Instantiate(kdSliderPrefab, menuContent);
            sliderL.Init(0, Consts.deadZoneMax, SaveManager.Inst.Global.leftStickDeadZone, "LeftDeadZone", true, true);
            sliderL.ChangeCallback = (n) => {
                SaveManager.Inst.Global.leftStickDeadZone = (int)n;
                InputManager.Inst.RefreshStickValue();
            };
            sliderL.SetWidth(sliderWidth);
            sliders[1] = sliderL;

            var sliderR = Instantiate(kdSliderPrefab, menuContent);
            sliderR.Init(0, Consts.deadZoneMax, SaveManager.Inst.Global.rightStickDeadZone, "RightDeadZone", true, true);
            sliderR.ChangeCallback = (n) => {
                SaveManager.Inst.Global.rightStickDeadZone = (int)n;
                InputManager.Inst.RefreshStickValue();
            };
            sliderR.SetWidth(sliderWidth);
            sliders[2] = sliderR;
        }

        private void MakeHeader(string id) {
            var obj = Instantiate(headerPrefab, menuContent);
            obj.GetComponentInChildren<LocalizeTextMeshPro>().SetId(id);
        }

        private void MakeSpace(int h) {
            var obj = Instantiate(spacePrefab, menuContent);
            obj.SetHeight(h);
        }

        /// <summary>
        /// Builds one row per action name, in list order; only real binding rows go into
        /// bindingItems, which is the list that conflict handling and text refreshes walk through.
        /// </summary>
        protected void MakeBindingItems() {
            foreach (var name in actionNames) {
                // The select/cancel choice is not added to bindingItems, so swaps and
                // RenewValueTexts skip it; RenewSelectCancel updates it instead.
                if (name == "Select/Cancel") {
                    SetSelectCancel();
                    continue;
                }

                // Direction rows all target the Move action, with a part index taken from
                // dirToIndex; "Left", for example, uses Move binding 3.
                if (name == "Up" || name == "Down" || name == "Left" || name == "Right") {
                    var dirBindItem = Instantiate(bindingItemPrefab, menuContent);
                    dirBindItem.Set(this, playerInput.actions["Move"], (int)bindType, dirToIndex[name]);
                    bindingItems.Add(dirBindItem);
                    continue;
                }

                var bindingItem = Instantiate(bindingItemPrefab, menuContent);
                bindingItem.Set(this, playerInput.actions[name], (int)bindType);
                bindingItems.Add(bindingItem);
            }
        }

        /// <summary>
        /// Choice index 0 is "ON" and 1 is "OFF", so useMouseWheel true maps to index 0 and back.
        /// </summary>
        private void MakeWheelSetting() {
            mouseWheelSetting = Instantiate(choiceSettingPrefab, menuContent);
            mouseWheelSetting.GetComponent<RectTransform>().SetWidth(width);
            var choices = new string[] { "ON", "OFF"};
            mouseWheelSetting.Set(SaveManager.Inst.Global.useMouseWheel ? 0 : 1, "UseMouseWheel", choices, true);
            mouseWheelSetting.selectCallback = (index, type) => {
                SaveManager.Inst.Global.useMouseWheel = index == 0;
            };
        }

        /// <summary>
        /// Back goes through Deactivate, which also saves the overrides; the default button goes
        /// through RevertToDefault.
        /// </summary>
        private void MakeBackAndDefault() {
            backAndDefaultButton = Instantiate(backAndDefaultButtonPrefab, menuContent);
            backAndDefaultButton.backButton.onClick.AddListener(Deactivate);
            backAndDefaultButton.defaultButton.onClick.AddListener(RevertToDefault);
        }

        private void SetSelectCancel() {
            selectCancel = Instantiate(selectCancelChoiceSettingPrefab, menuContent);
            selectCancel.GetComponent<RectTransform>().SetWidth(width);
            RenewSelectCancel();
        }

        /// <summary>
        /// Does nothing in keyboard mode, where no select/cancel row exists; otherwise it reads the
        /// control path of Select's binding 1 and picks choice 0 when that path is "buttonSouth"
        /// and 1 when it is anything else.
        /// </summary>
        private void RenewSelectCancel() {
            if (selectCancel == null) {
                return;
            }

            playerInput.actions["Select"].GetBindingDisplayString(1, out var deviceLayoutName, out var controlPath);
            var isSelectSouth = controlPath == "buttonSouth";
            selectCancel.Set(isSelectSouth ? 0 : 1);
        }

        /// <summary>
        /// Removes overrides only from bindings whose group matches the current mode, so a keyboard
        /// reset leaves the gamepad overrides untouched and the other way round. It then refreshes
        /// the rows and resets the sliders or the wheel choice that exist in this mode.
        /// </summary>
        protected void RevertToDefault() {
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(resetDefaultClip);

            foreach (var action in playerInput.actions) {
                for (var i = 0; i < action.bindings.Count; i++) {
                    var bind = action.bindings[i];

                    if (IsGroupOk(bind.groups) && bind.overridePath != null) {
                        action.RemoveBindingOverride(i);
                    }
                }
            }

            Refresh();
            if (sliders != null) {
                // The chained assignment writes each default into the save data first and then
                // into the slider.
                sliders[0].value = SaveManager.Inst.Global.stickSensitivity = Consts.defaultSensitivity;
                sliders[1].value = SaveManager.Inst.Global.leftStickDeadZone = Consts.defaultDeadZoneL;
                sliders[2].value = SaveManager.Inst.Global.rightStickDeadZone = Consts.defaultDeadZoneR;
            }
            if (mouseWheelSetting != null) {
                mouseWheelSetting.Choice(0);
            }

            backAndDefaultButton.defaultButton.ReleaseSubmitState();
        }

        /// <summary>
        /// Plain substring test on the binding's groups string: in Key mode, a group such as
        /// "Keyboard&amp;Mouse" matches because it contains "Keyboard".
        /// </summary>
        private bool IsGroupOk(string group) {
            return (bindType == BindType.Controller && group.Contains("Gamepad")) || (bindType == BindType.Key && group.Contains("Keyboard"));
        }

        /// <summary>
        /// Blocks cancel, canvas interaction and UI input while a rebind listens, so the key being
        /// captured does not also drive the menu.
        /// </summary>
        public void StartBinding() {
            disableCancel = true;
            canvasGroup.interactable = false;
            InputManager.Inst.ToggleUIInput(false);
        }

        /// <summary>
        /// UI input comes back at once, but cancel and interaction come back only after 0.1
        /// seconds, so the press that completed the binding does not also act on the menu.
        /// </summary>
        public void FinishBinding() {
            InputManager.Inst.ToggleUIInput(true);
            this.InvokeDelayRealTime(0.1f, () => {
                disableCancel = false;
                canvasGroup.interactable = true;
            });
        }

        public void OnCancelBinding() {
            RenewValueTexts();
        }

        private void RenewValueTexts() {
            foreach (var item in bindingItems) {
                item.RenewValueText();
            }
        }

        /// <summary>
        /// Does nothing when the path did not change. Otherwise, every row either clears its
        /// binding to the new path or offers to swap, and only after every row has run SwapIfNeed
        /// does the second loop call CleanSwap on each.
        /// </summary>
        public void OnComplete(InputAction bindAction, string fromPath, string toPath) {
            if (fromPath == toPath) {
                return;
            }

            if (IsEmptyCase(bindAction, fromPath, toPath)) {
                foreach (var item in bindingItems) {
                    item.SetEmptyIfNeed(toPath);
                }
            } else {
                foreach (var item in bindingItems) {
                    item.SwapIfNeed(bindAction, fromPath, toPath);
                }
                foreach (var item in bindingItems) {
                    item.CleanSwap();
                }
            }

            RenewValueTexts();

            // Copies each Move direction override onto the same Navigate index, so menu navigation
            // follows the rebinding; directions without an override are left as they are.
            foreach (var kv in dirToIndex) {
                if (playerInput.actions["Move"].bindings[kv.Value].overridePath != null) {
                    playerInput.actions["Navigate"].ApplyBindingOverride(kv.Value, playerInput.actions["Move"].bindings[kv.Value].overridePath);
                }
            }

            CheckDpadBinding();
        }

        /// <summary>
        /// Only for keyboard: returns true when AimLock is rebound from the path that Fire's first
        /// binding currently uses, or the other way round, so other rows are cleared instead of
        /// swapped.
        /// </summary>
        private bool IsEmptyCase(InputAction bindAction, string fromPath, string toPath) {
            if (bindType != BindType.Key) {
                return false;
            }

            if (bindAction == InputManager.Inst.AimLock) {
                if (fromPath == InputManager.Inst.Fire.bindings[0].effectivePath) {
                    return true;
                }
            }
            if (bindAction == InputManager.Inst.Fire) {
                if (fromPath == InputManager.Inst.AimLock.bindings[0].effectivePath) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Controller only: if any row reports an extra dpad binding, the "&lt;Gamepad&gt;/dpad"
        /// binding of Move is overridden; otherwise its override is removed and it returns to its
        /// default.
        /// </summary>
        private void CheckDpadBinding() {
            if (bindType == BindType.Key) {
                return;
            }

            var isNeedOverride = false;
            foreach (var item in bindingItems) {
                if (item.IsExtraDpadBinding()) {
                    isNeedOverride = true;
                    break;
                }
            }

            var moveAction = InputManager.Inst.MoveAction;
            for (var i = 0; i < moveAction.bindings.Count; i++)
            {
                var bind = moveAction.bindings[i];
                if (bind.path == "<Gamepad>/dpad") {
                    if (isNeedOverride) {
                        // An empty override path turns this binding off while keeping its index.
                        moveAction.ApplyBindingOverride(i, "");
                    } else {
                        moveAction.RemoveBindingOverride(i);
                    }
                }
            }
        }

        /// <summary>
        /// Public so that OptionCanvas can refresh a reused controller canvas before showing it
        /// again.
        /// </summary>
        public void Refresh() {
            RenewSelectCancel();
            RenewValueTexts();
        }

        protected override void OnShowBlurBackground() {
            blurBackground.SetColor(blurBackgroundColor);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Serialises the overrides of every action, whatever the mode, into the global save
            // data after the base deactivation.
            SaveManager.Inst.Global.keyConfigJson = playerInput.actions.SaveBindingOverridesAsJson();
        }

        /// <summary>
        /// Reacts only in controller mode while a controller is in use, refreshing the rows when a
        /// ControllerChange event arrives.
        /// </summary>
        public void OnTrigger(SystemEventData eventData) {
            if (bindType == BindType.Controller && InputManager.Inst.UsingController) {
                if (eventData.eventType == SystemEventTypes.ControllerChange) {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// The listener is registered only while enabled and removed in OnDisable.
        /// </summary>
        protected virtual void OnEnable() {
            KdSubject.AddListener<SystemEventData>(this);
        }

        private void OnDisable() {
            KdSubject.RemoveListener<SystemEventData>(this);
        }
    }
}
