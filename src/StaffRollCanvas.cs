/*
 * Runs the credits roll: it stacks StaffAndJob blocks from the scriptable object downward, scrolls
 * the container up each frame, and returns to the title once the closing image has scrolled to the
 * top of the screen or Skip is pressed. Holding Select, Cancel or Click multiplies the scroll
 * speed, but only after all three have been released once.
 */
using UnityEngine;

namespace Alvimex
{
    public class StaffRollCanvas : MonoBehaviour
    {
        [SerializeField] private RectTransform scrollRect;
        [SerializeField] private Transform staffParent;
        [SerializeField] private StaffScriptableObject staffSO;
        [SerializeField] private StaffAndJob staffJobPrefab;
        [SerializeField] private float scrollSpeed;
        [SerializeField] private float scrollSpeedMulti;
        [SerializeField] private float staffJobMargin;
        [SerializeField] private RectTransform lastImage;
        private bool isFinished = false;
        private bool wasButtonReleased;
        private float allHeight = 0f;
        public void StartStaffRoll()
        {
            // Japanese uses names_ja. Every other language uses names.
            MakeStaffs(SaveManager.Inst.Global.lang == Languages.Ja);
        }

        private void Update()
        {
            if (!InputManager.Inst.Select.IsPressedAndEnabled() &&
                !InputManager.Inst.Cancel.IsPressedAndEnabled() &&
                !InputManager.Inst.Click.IsPressedAndEnabled())
            {
                // This latch stays true once set, so a button still held from the previous screen
                // cannot speed up the roll until it has been let go.
                wasButtonReleased = true;
            }

            if (InputManager.Inst.Skip.WasPressedThisFrameAndEnabled())
            {
                Finish();
            }
            Scroll();
        }

        private void MakeStaffs(bool isJa)
        {
            allHeight = 0f;
            
            foreach (var s in staffSO.staffs)
            {
                // Names are comma-separated in a single string.
                var names = isJa ? s.names_ja.Split(",") : s.names.Split(",");
                var staff = Instantiate(staffJobPrefab, staffParent);
                staff.SetText(s.job, names);
                // Each block goes below the previous ones. allHeight accumulates block height plus
                // margin, so it ends as the total length of the list.
                staff.GetComponent<RectTransform>().SetAnchoredPositionY(-allHeight);
                allHeight += staff.GetHeight() + staffJobMargin;
            }

            // The closing image sits 30 units above where the next block would start.
            lastImage.SetAnchoredPositionY((-allHeight) + 30f);
        }

        private void Finish()
        {
            // Both Skip and the scroll end can call Finish, and this guard makes ToTitle run only
            // once.
            if (isFinished)
            {
                return;
            }
            isFinished = true;
            GameManager.Inst.ToTitle();
        }

        private void Scroll()
        {
            var speed = scrollSpeed;
            if (IsScrollSpeedUpPressed())
            {
                speed *= scrollSpeedMulti;
            }
            // The speed is scaled by deltaTime, so it is in units per second, and a positive speed
            // moves the content upward.
            scrollRect.SetAnchoredPositionY(scrollRect.anchoredPosition.y + (Time.deltaTime * speed));

            var corners = new Vector3[4];
            lastImage.GetWorldCorners(corners);
            // Index 0 is the bottom-left corner, so the roll ends once the image's bottom edge
            // reaches Screen.height.
            if (corners[0].y >= Screen.height)
            {
                Finish();
            }
        }

        private bool IsScrollSpeedUpPressed()
        {
            return wasButtonReleased &&
                   (InputManager.Inst.Select.IsPressedAndEnabled() ||
                    InputManager.Inst.Cancel.IsPressedAndEnabled() ||
                    InputManager.Inst.Click.IsPressedAndEnabled());
        }
    }
}
