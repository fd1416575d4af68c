/*
 * A two-option choice row that shows which controller buttons act as select and cancel, in place
 * of text. Index 0 means select sits on the south button and 1 the opposite. UpdateValue compares
 * that with the current Select binding to place each action's display on the left or right.
 * Confirming passes the index to InputManager.SetEnterCancel as an EnterCancelTypes value.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;

namespace Alvimex {
    public class SelectCancelChoice : ChoiceSetting
    {
        [SerializeField] private ControllerButtonDisplay left;
        [SerializeField] private ControllerButtonDisplay right;

        public void Set(int n) {
            index = n;
            enableLoop = false;
            choices = new string[] {"", ""};
            title.SetId("Select/Cancel");
            UpdateValue();
        }

        protected override void UpdateValue() {
            var selectAct = InputManager.Inst.playerInput.actions["Select"];
            var cancelAct = InputManager.Inst.playerInput.actions["Cancel"];

            selectAct.GetBindingDisplayString(1, out var deviceLayoutName, out var controlPath);

            var isSelectSouth = controlPath == "buttonSouth";
            // Example: index 0 while Select is on buttonSouth puts Select on the left and Cancel
            // on the right; index 1 in that same state swaps them.
            if ((index == 0 && isSelectSouth) || (index == 1 && !isSelectSouth)) {
                left.Set(selectAct);
                right.Set(cancelAct);
            } else {
                right.Set(selectAct);
                left.Set(cancelAct);
            }
        }

        protected override void OnSelect() {
            base.OnSelect();
            value.alignment = TextAlignmentOptions.Right;
        }

        protected override void Choice() {
            base.Choice();
            InputManager.Inst.SetEnterCancel((EnterCancelTypes)index);
        }
    }
}
