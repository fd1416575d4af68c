/*
 * One row of a key-config list that shows and interactively rebinds a single keyboard or gamepad
 * binding of an input action. Set stores the owning KeyConfigCanvas, the action and the binding
 * index, then fills the title and value text. Submit disables the action, records its current path
 * and starts a rebinding operation. Both its complete and cancel callbacks go to FinishRebinding,
 * which reports to the canvas, re-enables the action if needed and refreshes the text. While an
 * operation exists the value blinks, and RenewValueText, SwapIfNeed and SetEmptyIfNeed do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using TMPro;

namespace Alvimex
{
    [RequireComponent(typeof(RectTransform))]
    [DefaultExecutionOrder(-10)]
    public class BindingItem : KdSelectable
    {
        [SerializeField] private LocalizeTextMeshPro title;
        [SerializeField] private LocalizeTextMeshPro value;
        [SerializeField] private AudioClip rebindClip;
        [SerializeField] private ControllerButtonDisplay contollerButtonDisplay;
        
        private InputAction inputAction;
        private KeyConfigCanvas configBase;
        private bool isController;
        private int bindIndex;
        /// <summary>
        /// A bindIndex argument equal to this marks the row as a gamepad row; any other index is
        /// treated as keyboard.
        /// </summary>
        private const int controller = 1;
        private InputActionRebindingExtensions.RebindingOperation rebindOperation;
        /// <summary>
        /// Records whether the action was enabled when Set ran. FinishRebinding re-enables it only
        /// in that case, because Submit always disables it.
        /// </summary>
        private bool tmpEnabled;
        private bool isDisableMove;
        /// <summary>
        /// Effective path from before the rebind started; on completion it is passed to the canvas
        /// together with the new path.
        /// </summary>
        private string tmpPath;

        protected override void Update()
        {
            base.Update();
            // Gamepad rows cancel only through the start button, so a keyboard Escape press is
            // checked here to cancel them as well.
            if (isController && IsBinding() && Keyboard.current != null 
                && Keyboard.current.escapeKey.wasPressedThisFrame){
                rebindOperation.Cancel();
            }
            if (IsBinding()){
                // PingPong over 0..0.5 plus 0.5 keeps alpha between 0.5 and 1.0, with one
                // up-and-down swing every 2/3 second. It uses unscaled time, so the blink also
                // runs while time is paused.
                value.alpha = Mathf.PingPong(Time.unscaledTime * 1.5f, 0.5f) + 0.5f;
            }
        }

        private bool IsBinding()
        {
            return rebindOperation != null;
        }

        public override void OnMove(AxisEventData eventData)
        {
            // Set for one frame after a rebind ends, so navigation in that frame is ignored.
            if (isDisableMove){
                return;
            }
            base.OnMove(eventData);
        }

        public void Set(KeyConfigCanvas configBase, InputAction inputAction, int bindIndex, int compositeIndex = -1)
        {
            this.configBase = configBase;
            this.inputAction = inputAction;
            // A composite index replaces bindIndex as the binding slot; e.g. Set(c, a, 0, 3) works
            // on binding 3. isController is still taken from the bindIndex argument, so in this
            // example the row counts as keyboard.
            this.bindIndex = compositeIndex == -1 ? bindIndex : compositeIndex;
            isController = bindIndex == controller;
            
            if (compositeIndex != -1){
                title.SetId(inputAction.bindings[compositeIndex].name);
            }
            else{
                title.SetId(inputAction.name);
            }
            
            RenewValueText();
            tmpEnabled = inputAction.enabled;
        }
        
        public void RenewValueText()
        {
            if (IsBinding()){
                return;
            }
            value.alpha = 1f;
            string text = inputAction.GetBindingDisplayString(bindIndex);

            // An empty display string means the binding has no path. It is shown as the NoConfig
            // entry in the disabled colour, with no button graphic.
            if (string.IsNullOrEmpty(text)){
                value.color = ColorPallet.distableText;
                value.SetId("NoConfig");//None
                contollerButtonDisplay.gameObject.SetActive(false);
                return;
            }
            
            if (isController){
                // Gamepad rows hide the text by making it transparent and show the button graphic
                // instead.
                value.color = Color.clear;
                contollerButtonDisplay.gameObject.SetActive(true);
                contollerButtonDisplay.Set(inputAction);
            }else{
                value.color = Color.white;
                text = KeyConverter.ConvertKeyText(GetCurrentPath(), text);
                value.SetId(text);
            }
        }

        private string GetCurrentPath()
        {
            // Counts bindIndex from the index that GetBindingIndex returns. effectivePath includes
            // any override, so this reflects the latest rebind or clear.
            var path = inputAction.bindings[inputAction.GetBindingIndex() + bindIndex].effectivePath;
            return path;
        }

        /// <summary>
        /// Called with the action and the old and new paths of a row that just finished rebinding.
        /// If this row holds that new path, it takes the old path, so the two rows trade keys. Fire
        /// and AimLock may share a path, so no swap happens between them.
        /// </summary>
        public void SwapIfNeed(InputAction bindAction, string fromPath, string toPath)
        {
            if (IsBinding()){
                return;
            }
            if (toPath != GetCurrentPath()){
                return;
            }
            if ((bindAction == InputManager.Inst.Fire && inputAction == InputManager.Inst.AimLock) 
                || (bindAction == InputManager.Inst.AimLock && inputAction == InputManager.Inst.Fire)){
                return;
            }
            
            //fromPathにする
            inputAction.ApplyBindingOverride(bindIndex, fromPath);
        }

        /// <summary>
        /// Clears this row if it holds the given path. An empty override leaves the binding with no
        /// path, which RenewValueText shows as NoConfig.
        /// </summary>
        public void SetEmptyIfNeed(string path)
        {
            if (IsBinding()){
                return;
            }
            if (path != GetCurrentPath()){
                return;
            }
            inputAction.ApplyBindingOverride(bindIndex, "");
        }

        public void CleanSwap()
        {
            // Drops mouse paths from actions that must not use the mouse, and Escape from every
            // keyboard row except Cancel. Either can end up there after a swap.
            if (IsMouseExcludeAction() && GetCurrentPath().Contains("<Mouse>")){
                inputAction.ApplyBindingOverride(bindIndex, "");
            }
            if (!isController &&
                inputAction != InputManager.Inst.Cancel && GetCurrentPath().Contains("<Keyboard>/escape")){
                inputAction.ApplyBindingOverride(bindIndex, "");
            }
        }
        
        private void FinishRebinding(InputActionRebindingExtensions.RebindingOperation op)
        {
            // Reached through both OnComplete and OnCancel; it returns at once if no operation is
            // stored.
            if (rebindOperation == null){
                return;
            }
            configBase.FinishBinding();
            if(rebindOperation.canceled){//キャンセルの時。
                UISE.Cancel();
                configBase.OnCancelBinding();
            }
            else{
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(rebindClip);
                configBase.OnComplete(inputAction, tmpPath, GetCurrentPath());
            }
            if(tmpEnabled){
                inputAction.Enable();
            }
            // The operation must be disposed and cleared before RenewValueText, which returns
            // early while IsBinding is true.
            rebindOperation?.Dispose();
            rebindOperation = null;
            RenewValueText();
            isDisableMove = true;
            this.InvokeDelayFrame(1, () =>
            {
                isDisableMove = false;
            });
        }
        
        protected override void Submit()
        {
            UISE.Submit();
            // tmpPath is captured before rebinding so the canvas can later compare the old path
            // with the new one.
            inputAction.Disable();
            tmpPath = GetCurrentPath();
            
            // Analog sticks, trigger buttons and anyKey are never accepted as a new binding.
            rebindOperation = inputAction.PerformInteractiveRebinding(bindIndex)
                .WithControlsExcluding("<Gamepad>/leftStick")
                .WithControlsExcluding("<Gamepad>/rightStick")
                .WithControlsExcluding("<Gamepad>/rightTriggerButton")
                .WithControlsExcluding("<Gamepad>/leftTriggerButton")
                .WithControlsExcluding("<Keyboard>/anyKey");
            if (isController){
                rebindOperation.WithCancelingThrough("<Gamepad>/start");
                value.SetId("DemandButtonInput");
                contollerButtonDisplay.gameObject.SetActive(false);
                value.color = Color.white;
            }else{
                if (IsMouseExcludeAction()){
                    // Actions from IsMouseExcludeAction also refuse mouse controls while
                    // rebinding.
                    rebindOperation.WithControlsExcluding("Mouse");
                }
                rebindOperation.WithCancelingThrough("<Keyboard>/escape")
                    .WithControlsExcluding("<Keyboard>/capsLock")
                    .WithControlsExcluding("<Keyboard>/backquote");
                value.SetId("DemandKeyInput");
            }
            
            // Start runs only after every exclusion and the cancel control are configured; the
            // canvas is then told that binding has begun.
            rebindOperation.OnComplete(FinishRebinding)
                .OnCancel(FinishRebinding)
                .Start();
            configBase.StartBinding();
        }

        /// <summary>
        /// Select, Cancel and the Move action from playerInput must not take mouse bindings.
        /// Gamepad rows always return false.
        /// </summary>
        private bool IsMouseExcludeAction()
        {
            if (isController){
                return false;
            }
            return inputAction == InputManager.Inst.Select
                   || inputAction == InputManager.Inst.Cancel
                   || inputAction == InputManager.Inst.playerInput.actions["Move"];
        }

        /// <summary>
        /// True for a gamepad d-pad path on any action except MoveAction.
        /// </summary>
        public bool IsExtraDpadBinding()
        {
            string current = GetCurrentPath();
            return inputAction != InputManager.Inst.MoveAction && current.Contains("<Gamepad>/dpad");
        }


        protected override void OnDisable()
        {
            // Disposes any running operation and clears the one-frame move block, so a re-enabled
            // row starts idle.
            base.OnDisable();
            rebindOperation?.Dispose();
            rebindOperation = null;
            isDisableMove = false;
        }
    }
}
