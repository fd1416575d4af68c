/*
 * Lists skills or guns for VR use, or only owned skills, as toggleable rows. The static mode flags
 * select the list and the save dictionary in Awake, MakeContent spawns one SkillGunListItem per
 * entry, and the rows write their checks into save data and call back OnMove and OnSubmit. Each
 * frame Update handles toggle-all, left/right jumps and top/bottom wrapping, then Scroll moves the
 * content toward the toY target that OnMove sets. Closing fires an end event and, outside
 * own-skill mode, saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

namespace Alvimex
{
    /// <summary>
    /// VRの使用スキル/銃選択メニュー
    /// </summary>
    public class SkillGunListCanvas : SelectableMenu
    {
        [SerializeField] SkillGunListItem itemPrefab;
        [SerializeField] GameObject bottomLine;
        [SerializeField] LocalizeTextMeshPro titleText;
        [SerializeField] float scrollSpeed;
        /// <summary>
        /// Visible height of the list; OnMove scrolls when an item's bottom passes it.
        /// </summary>
        [SerializeField] float contentHeight = 722f;
        [SerializeField] int lrJump = 5;
        [SerializeField] KeyControllerInfo allSelect;

        //このメニューが開いているとき、どのメニューを開いているかの値
        public static bool IsSkillMode; //スキルかどうか
        public static bool IsOwnSkillMode; //今所持しているスキルのみかどうか

        bool[] upDownState = new bool[2]; //上下キーが押されている状態を保持しておく。押されていないときに等速で移動してしまう現象を防ぐため。

        Dictionary<int, bool> dict; //VRの使用物のbool

        List<SkillGunListItem> useItems; //生成したスキル/銃
        RectTransform contentRect;
        float itemHeight; //アイテムの高さ
        float toY; //移動先Y座標
        float mouseWheelTime;
        float lrTmpTime;
        bool isJump;
        bool isChanged;

        protected override void Awake()
        {
            base.Awake();

            // Vertical navigation without looping; wrapping at the ends is done by CheckUpDownLoop
            // instead.
            LoopNavigation.SetNavigationNoLoop(selects, Navigation.Mode.Vertical, false);

            //ボタンの上下が移動できないように
            selects[0].SetNavigationUp(null);
            selects[selects.Length - 1].SetNavigationDown(null);

            //キー操作有効化
            InputManager.Inst.SubUI.Enable();

            //見出し
            titleText.SetId(IsOwnSkillMode ? "OwnSkill" : IsSkillMode ? "VRUseSkill" : "VRUseGun");

            // The mode flags must be set before this Awake runs. dict is the save data's own
            // dictionary, so row toggles land in save data directly and are written by the Save on
            // close.
            dict = IsSkillMode ? SaveManager.Inst.Game.useVRSkills : SaveManager.Inst.Game.useVRGuns;
            allSelect.gameObject.SetActive(!IsOwnSkillMode);
            allSelect.OnClick = ToggleAll;
        }

        void Start()
        {
            SetKeyText();
        }

        protected override void MakeContent()
        {
            base.MakeContent();

            contentRect = menuContent.GetComponent<RectTransform>();
            itemHeight = itemPrefab.GetComponent<RectTransform>().GetHeight();
            useItems = new List<SkillGunListItem>();

            if (IsSkillMode)
            {
                SkillIds[] s = SkillLoader.GetSkillListIdsOrderByRare();
                // Own-skill mode keeps the owned order; otherwise all skills come sorted by
                // rarity.
                SkillIds[] ss = IsOwnSkillMode ? PlayerStatus.Current.OwnSkills.ToArray() : s;
                foreach (SkillIds id in ss)
                {
                    if (id == SkillIds.None) continue;
                    SkillGunListItem s2 = Instantiate(itemPrefab, menuContent);
                    s2.Set(id, this);
                    useItems.Add(s2);
                }

                bottomLine.SetActive(ss.Length >= 6);
            }
            else
            {
                GunIds[] g = GunLoader.GetGunListIdsOrderByRare();
                foreach (GunIds id in g)
                {
                    if (id == GunIds.Handgun) continue;
                    SkillGunListItem s3 = Instantiate(itemPrefab, menuContent);
                    s3.Set(id, this);
                    useItems.Add(s3);
                }
            }
        }

        protected override void Update()
        {
            base.Update();

            //フェード中は操作変更できない
            if (canvasGroup.alpha < 1f) return;

            // Ignored in own-skill mode and once deactivation has begun.
            if (!IsOwnSkillMode && !isCalledDeactivate && InputManager.Inst.SubUI.WasPressedThisFrameAndEnabled()) ToggleAll();

            // Any wheel input suspends jumps, wrapping and auto-scroll for one unscaled second.
            if (InputManager.Inst.UIWheel.ReadValue<Vector2>() != Vector2.zero) mouseWheelTime = Time.unscaledTime + 1;

            if (mouseWheelTime > Time.unscaledTime) return;

            CheckLeftRightJump();
            CheckUpDownLoop();
            Scroll();
        }

        void Scroll()
        {
            // A toY of 0 means no scroll is pending.
            if (toY == 0) return;

            // Jumps and wraps snap in a single frame.
            if (isJump)
            {
                contentRect.SetAnchoredPositionY(toY);
                isJump = false;
                return;
            }

            // Steps scrollSpeed units per unscaled second toward toY; when the remaining distance
            // changes sign the step overshot, so it snaps and clears. E.g. y 200, toY 228, speed
            // 1000, dt 0.05: step to 250, sign flips, snap to 228.
            float dir = Mathf.Sign(toY - contentRect.anchoredPosition.y);
            contentRect.SetAnchoredPositionY(contentRect.anchoredPosition.y + dir * scrollSpeed * Time.unscaledDeltaTime);
            if (Mathf.Sign(toY - contentRect.anchoredPosition.y) != dir)
            {
                contentRect.SetAnchoredPositionY(toY);
                toY = 0;
            }
        }

        /// <summary>
        /// アイテムの選択に変化があったとき、自動でスクロールさせる
        /// </summary>
        public void OnMove(int dir)
        {
            int i = GetSelectedVRUseItemIndex();
            if (i == -1) return;

            float add;
            // Half an item of extra margin in the move direction, except for dir 1 on the first
            // item or -1 on the last.
            if (dir == 1 && i == 0 || dir == -1 && i == useItems.Count - 1)
            {
                add = 0;
            }
            else
            {
                add = dir * itemHeight / 2;
            }
            SkillGunListItem u = useItems[i];
            // Distance from the view top down to the item's top; content y grows as the list
            // scrolls down, and item y is more negative further down.
            float upDist = -u.RectTransform.anchoredPosition.y - contentRect.anchoredPosition.y;
            if (upDist < 0)
            {
                // Item above the view: its top goes to the view top, plus the margin.
                toY = -u.RectTransform.anchoredPosition.y + add;
            }
            else if (upDist + itemHeight > contentHeight)
            {
                // Item bottom below the view: scroll by the overflow plus the margin. E.g. height
                // 100, view 722, content y 0, item top 800: overflow 178, and dir 1 gives toY 228.
                toY = contentRect.anchoredPosition.y + (upDist + itemHeight - contentHeight) + add;
            }
        }

        //上下ボタンを入力し続けると、上か下に押し戻されるように
        void CheckUpDownLoop()
        {
            if (selects.Length <= 2) return;

            int i = GetSelectedVRUseItemIndex();
            if (i == 0 || i == selects.Length - 1)
            {
                Vector2 v = InputManager.Inst.Navigate.ReadValue<Vector2>();
                // Up on the first item selects the last; OnMove(1) then sets its target, which is
                // reached instantly through isJump.
                if (v.y > 0 && !upDownState[0] && i == 0)
                {
                    isJump = true;
                    InputManager.Inst.SetSelectedGameObject(selects.Last().gameObject);
                    UISE.Select();
                    OnMove(1);
                }
                if (v.y < 0 && !upDownState[1] && i == selects.Length - 1)
                {
                    isJump = true;
                    InputManager.Inst.SetSelectedGameObject(selects.First().gameObject);
                    UISE.Select();
                    OnMove(-1);
                }
                upDownState[0] = v.y > 0;
                upDownState[1] = v.y < 0;
            }
            else
            {
                // Away from the ends both flags count as held, so a direction already held on
                // reaching an edge must be released and pressed again before it wraps.
                upDownState[0] = true;
                upDownState[1] = true;
            }
        }

        void CheckLeftRightJump()
        {
            Vector2 v = InputManager.Inst.Navigate.ReadValue<Vector2>();
            // Repeats every 0.2 unscaled seconds while held; e.g. at index 2 with lrJump 5, left
            // clamps -3 to index 0.
            if (lrTmpTime <= Time.unscaledTime && v.x != 0)
            {
                int dir = (int)Mathf.Sign(v.x);
                int i = GetSelectedVRUseItemIndex();
                if (i == -1) return;
                InputManager.Inst.SetSelectedGameObject(useItems[Mathf.Clamp(i + dir * lrJump, 0, useItems.Count - 1)].gameObject);
                OnMove(dir);
                isJump = true;
                lrTmpTime = Time.unscaledTime + 0.2f;
            }
        }

        //現在選択しているオブジェクトのインデックスを取得、失敗したとき-1
        int GetSelectedVRUseItemIndex()
        {
            GameObject g = InputManager.Inst.GetSelectedGameObject();
            if (g == null) return -1;
            if (g.TryGetComponent(out SkillGunListItem u))
            {
                return useItems.FindIndex(u2 => u2 == u);
            }
            return -1;
        }

        protected override void PlayCancelSE()
        {
            // The submit sound replaces the cancel sound when anything changed since the menu was
            // enabled.
            if (isChanged) UISE.Submit2();
            else UISE.Cancel();
        }

        /// <summary>キー操作でのキャンセル</summary>
        public void OnCancelClick()
        {
            PlayCancelSE();
            OnCancel();
        }

        /// <summary>右上のキー案内の文字セット</summary>
        void SetKeyText()
        {
            if (IsOwnSkillMode) return;
            allSelect.SetTextId(IsDeselectExist() ? "AllSelect" : "AllDeselect");
        }

        /// <summary>スキルのトグル</summary>
        public void ToggleAll()
        {
            UISE.Submit();
            isChanged = true;

            // If any stored entry is off, or none is stored, all rows are set to checked,
            // otherwise to unchecked; SetCheck skips rows that aren't interactable.
            bool isDeselect = IsDeselectExist();

            //すべて選択状態にする。ただしリストに値がないのも含む
            foreach (SkillGunListItem u in useItems)
            {
                u.SetCheck(isDeselect);
            }

            SetKeyText();
        }

        //選択解除されている項目が一つでもあるか
        bool IsDeselectExist()
        {
            // Only keys already stored are inspected.
            if (dict.Count == 0) return true;

            foreach (int k in dict.Keys)
            {
                if (!dict[k]) return true;//一つでもない項目がある
            }
            return false;
        }

        /// <summary>スキル/銃を選択などした時にコールバックで呼ばれる</summary>
        public void OnSubmit()
        {
            isChanged = true;
            SetKeyText();
        }

        protected override void OnDeactivateComplete()
        {
            base.OnDeactivateComplete();

            // Own-skill mode only signals the end; otherwise the change-end event fires and save
            // data is written even when nothing changed.
            if (IsOwnSkillMode)
            {
                KdSubject.Trigger(new SystemEventData(SystemEventTypes.OwnSkillEnd));
            }
            else
            {
                KdSubject.Trigger(new SystemEventData(SystemEventTypes.VRUseItemChangeEnd));
                SaveManager.Inst.Save();
            }
        }

        void OnEnable()
        {
            isChanged = false;
            // Each showing starts scrolled to the top with no change recorded.
            contentRect.SetAnchoredPositionY(0);
        }
    }
}
