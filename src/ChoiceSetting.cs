/*
 * A selectable settings row that steps through a list of localized choice keys with left and right
 * input, clicks on its arrows, or Choice(int). Set fills the title and choices and sizes the value
 * text to the widest localized choice. Each change updates the text and calls selectCallback with
 * the new index and key. Selecting the row centres the value and shows the arrows; deselecting
 * right-aligns the value and hides them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;

namespace Alvimex
{
    [RequireComponent(typeof(RectTransform))]
    [DefaultExecutionOrder(-10)]
    public class ChoiceSetting : KdSelectable
    {
        /// <summary>
        /// Receives the new index and its choice key after each change; it may be left null.
        /// </summary>
        public UnityAction<int, string> selectCallback;
        [SerializeField] protected bool enableLoop = true;
        [SerializeField] protected string[] choices;
        [SerializeField] protected LocalizeTextMeshPro title;
        [SerializeField] protected LocalizeTextMeshPro value;
        [SerializeField] protected ChoiceArrows choiceArrows;
        [SerializeField] protected RectTransform valueRect;
        protected int index;

        public virtual void Set(int n, string key, string[] choices, bool enableLoop = true)
        {
            index = n;
            this.choices = choices;
            // Looping is set to false here whatever the enableLoop argument is, so after Set the
            // list stops at both ends.
            this.enableLoop = false;
            
            title.SetId(key);
            UpdateValue();
            
            // Finds the widest localized choice; e.g. widths 80 and 120 give x = 120. That places
            // the left arrow at -168 and sets the value width to 120.
            float x = 0;
            foreach (var c in choices){
                var value = this.value.GetPreferredValues(LangManager.Inst.GetWord(c));
                if (x < value.x){
                    x = value.x;
                }
            }
            choiceArrows.SetLeftArrowPos(-(x + 48));
            this.value.GetComponent<RectTransform>().SetWidth(x);
        }
        
        protected virtual void UpdateValue()
        {
            value.SetId(choices[index]);
        }

        public override void OnMove(AxisEventData eventData)
        {
            // When the row is inactive or not interactable, every direction falls through to
            // normal navigation.
            if (!this.IsActive() || !IsInteractable()){
                base.OnMove(eventData);
                return;
            }

            // Left and right change the value instead of moving focus; up and down still navigate.
            switch (eventData.moveDir){
                case MoveDirection.Left:
                    MoveLeft();
                    break;
                case MoveDirection.Right:
                    MoveRight();
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        public void MoveLeft()
        {
            // Without looping the first entry is a stop. With looping, index -1 wraps to the last
            // entry.
            if (index == 0 && !enableLoop){
                return;
            }
            index--;
            if (index < 0){
                index = choices.Length - 1;
            }
            Choice();
        }

        public void MoveRight()
        {
            if (index == choices.Length - 1 && !enableLoop){
                return;
            }
            // The modulo wraps the last entry back to 0; e.g. index 2 of 3 choices becomes 0.
            index = (index + 1) % choices.Length;
            Choice();
        }

        /// <summary>
        /// Sets the index directly, skipping the sound and arrow refresh of the move path. n must
        /// be a valid index into choices.
        /// </summary>
        public void Choice(int n)
        {
            index = n;
            UpdateValue();
            selectCallback?.Invoke(index, choices[index]);
        }

        protected virtual void Choice()
        {
            UISE.Submit();
            
            ShowSelectedArrow();
            UpdateValue();
            
            selectCallback?.Invoke(index, choices[index]);
        }

        protected override void OnSelect()
        {
            base.OnSelect();
            // A non-interactable row keeps its deselected layout and shows no arrows.
            if (!interactable){
                return;
            }
            ShowSelectedArrow();
            value.alignment = TextAlignmentOptions.Center;
            // Moved to -50 to leave room for the right arrow; OnDeselect puts it back at -20.
            valueRect.SetAnchoredPositionX(-50);
        }

        protected override void OnDeselect()
        {
            base.OnDeselect();
            value.alignment = TextAlignmentOptions.Right;
            choiceArrows.gameObject.SetActive(false);
            valueRect.SetAnchoredPositionX(-20);
        }

        private void ShowSelectedArrow()
        {
            choiceArrows.gameObject.SetActive(true);
            // With looping both arrows keep their current state, because there is no end to mark.
            if (enableLoop){
                return;
            }
            // Hides the left arrow on the first entry and the right arrow on the last; e.g. index
            // 0 of 3 shows only the right arrow.
            choiceArrows.SetArrow(index != 0,index != choices.Length - 1);
        }

        public void ToggleEnable(bool t)
        {
            interactable = t;
            // Title and value turn grey together when disabled.
            value.color = title.color = t ? ColorPallet.text : ColorPallet.distableText;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            if (!IsInteractable()){
                return;
            }
            
            // A click counts only inside an arrow's rect, so clicking elsewhere on the row does
            // not change the value.
            if (RectTransformUtility.RectangleContainsScreenPoint(
                choiceArrows.leftArrow, eventData.position, eventData.enterEventCamera)){
                MoveLeft();
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(
                choiceArrows.rightArrow, eventData.position, eventData.enterEventCamera)){
                MoveRight();
            }
            
        }
    }
}
