/*
 * One debug row per difficulty that edits the clear count and best clear time in save data. Init
 * must run first: it stores the difficulty that indexes clearNums and clearTimes and wires the
 * four buttons. Each handler changes save data and then redraws the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class DebugClearSet : MonoBehaviour
    {
        [SerializeField] Text text;
        [SerializeField] Button clearButton;
        [SerializeField] Button plusButton;
        [SerializeField] Button plus10Button;
        [SerializeField] Button timeButton;
        [SerializeField] InputField inputField;

        Difficulty difficulty;

        public void Init(Difficulty difficulty)
        {
            this.difficulty = difficulty;
            // Overwritten by RefreshText a few steps later.
            text.text = difficulty.ToString();
            clearButton.onClick.AddListener(OnClearClick);
            plusButton.onClick.AddListener(OnPlusClick);
            plus10Button.onClick.AddListener(OnPlus10Click);
            timeButton.onClick.AddListener(OnTimeClick);
            // Pre-fills the field with the raw stored time, in the same millisecond units that
            // ReflectSaveData writes.
            inputField.text = SaveManager.Inst.Game.clearTimes[(int)difficulty].ToString();
            RefreshText();
        }

        void RefreshText()
        {
            text.text = $"{difficulty.ToString()} / {SaveManager.Inst.Game.clearNums[(int)difficulty]} / {Utils.ToTimeString(SaveManager.Inst.Game.clearTimes[(int)difficulty])}";
        }

        void OnTimeClick()
        {
            // Non-numeric input is logged and leaves the stored time unchanged.
            if(int.TryParse(inputField.text, out var time))
            {
                SaveManager.Inst.Game.clearTimes[(int)difficulty] = time;
            } else
            {
                Debug.LogError("Invalid input");
            }

            RefreshText();
        }

        void OnPlus10Click()
        {
            SaveManager.Inst.Game.clearNums[(int)difficulty] += 10;
            // If no time is recorded, sets 3600000 (one hour in milliseconds) so the row has a
            // nonzero best time.
            if (SaveManager.Inst.Game.clearTimes[(int)difficulty] == 0)
            {
                SaveManager.Inst.Game.clearTimes[(int)difficulty] = 3600000;
            }
            // Notifies Challenge after the count change, the same as the single-step button.
            Challenge.OnClearGame();
            RefreshText();
        }

        void OnPlusClick()
        {
            SaveManager.Inst.Game.clearNums[(int)difficulty]++;
            if (SaveManager.Inst.Game.clearTimes[(int)difficulty] == 0)
            {
                SaveManager.Inst.Game.clearTimes[(int)difficulty] = 3600000;
            }
            Challenge.OnClearGame();
            RefreshText();
        }

        void OnClearClick()
        {
            // Zero in both fields is the "never cleared" state that ReflectSaveData checks.
            SaveManager.Inst.Game.clearNums[(int)difficulty] = 0;
            SaveManager.Inst.Game.clearTimes[(int)difficulty] = 0;
            
            RefreshText();
        }
    }
}
