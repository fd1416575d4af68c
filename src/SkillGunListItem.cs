/*
 * One row of the VR skill/gun menu. One of the two Set overloads fills it from save data and keeps
 * the owning canvas; selecting plays its Spine icon animation, moving the selection asks the
 * canvas to scroll, and submitting flips the row's entry in the save dictionary and reports back
 * through OnSubmit. In own-skill mode rows are not interactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using TMPro;

namespace Alvimex
{
    /// <summary>
    /// VRの使用スキル/銃選択メニューで使う要素
    /// </summary>
    public class SkillGunListItem : KdSelectable
    {
        public RectTransform RectTransform { get; private set; }
        SkillIds sId;
        GunIds gId;
        [SerializeField] RectTransform content;
        [SerializeField] GameObject checkSection;
        [SerializeField] Sprite[] rareSprites;
        [SerializeField] GameObject[] emissionImages;
        [SerializeField] Image checkImg;
        [SerializeField] Image rareImg;
        [SerializeField] LocalizeTextMeshPro title;
        [SerializeField] LocalizeTextMeshPro explain;
        [SerializeField] Color disableColor;
        [SerializeField] SkeletonGraphic gunSkGraphic;
        [SerializeField] SkeletonGraphic skillSkGraphic;
        [SerializeField] GameObject iconInlineDisable;
        SkeletonGraphic target;
        SkillGunListCanvas vRUseItemListCanvas;
        TrackEntry track; //銃のアニメーショントラック。二度以上の操作で再生できるように。
        Vector2 tmpPos;
        bool isMouseMoved; //マウスを動かしたか。これが偽なら、メニュー移行直後の自動判定。

        protected override void Awake()
        {
            base.Awake();
            RectTransform = GetComponent<RectTransform>();

            // Own-skill mode hides the check column and stretches the content 72 units left into
            // its space.
            if (Application.isPlaying && SkillGunListCanvas.IsOwnSkillMode)
            {
                checkSection.SetActive(false);
                content.offsetMin = new Vector2(-72, 0);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!Application.isPlaying) return;

            // isMouseMoved is true only on frames when the pointer position differs from the
            // previous frame.
            Vector2 v = InputManager.Inst.Point.ReadValue<Vector2>();
            isMouseMoved = tmpPos != v;
            tmpPos = v;
        }

        public void Set(SkillIds id, SkillGunListCanvas canvas)
        {
            vRUseItemListCanvas = canvas;
            sId = id;

            skillSkGraphic.gameObject.SetActive(true);
            skillSkGraphic.AnimationState.SetAnimation(0, SkillLoader.ToString(id), true);
            skillSkGraphic.SetAdditive(SkillLoader.ToString(id));
            // The icon stays frozen on its first frame until OnSelect sets timeScale to 1.
            skillSkGraphic.timeScale = 0;
            skillSkGraphic.SetRectByMeshBounds();

            target = skillSkGraphic;

            // Found means the id is a key in findSkills; the check reads as off when the id is
            // absent from useVRSkills.
            bool has = SaveManager.Inst.Game.findSkills.ContainsKey((int)id); //入手しているかどうか
            Set(has, IsChecked(SaveManager.Inst.Game.useVRSkills, (int)id), SkillLoader.GetSkillSetting(id).Rare5, SkillLoader.ToString(id));
        }
        public void Set(GunIds id, SkillGunListCanvas canvas)
        {
            vRUseItemListCanvas = canvas;
            gId = id;

            gunSkGraphic.gameObject.SetActive(true);
            // Only gun rows keep the TrackEntry, so OnSelect can rewind it.
            track = gunSkGraphic.AnimationState.SetAnimation(0, GunLoader.ToStringGunUIAnim(id), IsLoopGunAnim(id));
            gunSkGraphic.SetAdditive(GunLoader.ToString(id));
            gunSkGraphic.timeScale = 0;
            gunSkGraphic.SetRectByMeshBounds();

            target = gunSkGraphic;

            bool has = SaveManager.Inst.Game.findGuns.ContainsKey((int)id); //入手しているかどうか
            Set(has, IsChecked(SaveManager.Inst.Game.useVRGuns, (int)id), GunLoader.GetGun(id).Rare5, GunLoader.ToString(id));
        }

        bool IsChecked(Dictionary<int, bool> dict, int n)
        {
            return dict.ContainsKey(n) && dict[n];
        }

        void Set(bool has, bool check, int rare, string idStr)
        {
            // Clickable only when found and not in own-skill mode.
            interactable = !SkillGunListCanvas.IsOwnSkillMode & has;
            checkImg.enabled = check;
            rareImg.gameObject.SetActive(has);

            if (has)
            {
                title.SetId(idStr);
                explain.SetId(idStr + "_Explain");
                // rare indexes rareSprites and emissionImages, so it must be within rareSprites;
                // only the emission image at that index is shown, and null slots are skipped.
                rareImg.sprite = rareSprites[rare];
                for (int i = 0; i < emissionImages.Length; i++)
                {
                    if (emissionImages[i] == null) continue;
                    emissionImages[i].SetActive(i == rare);
                }

                //説明が長い場合、title位置を上にずらし、explain高さを拡大する
                if (explain.preferredHeight > explain.fontSize * 2)
                {
                    // When the text needs more than two lines' worth of font size, the title moves
                    // up to -20 and the explanation to 20 with height 48.4.
                    title.GetComponent<RectTransform>().SetAnchoredPositionY(-20);
                    RectTransform explainRect = explain.GetComponent<RectTransform>();
                    explainRect.SetAnchoredPositionY(20);
                    explainRect.SetHeight(48.4f);
                }
            }
            else
            {
                // Rows not yet found show black icons, "????" text in disableColor and no rarity
                // frame.
                iconInlineDisable.SetActive(true);

                skillSkGraphic.color = gunSkGraphic.color = Color.black;
                title.text = explain.text = "????";
                title.color = explain.color = disableColor;
            }
        }

        bool IsLoopGunAnim(GunIds id)
        {
            // Uses enum order: every id from Shotgun through FullAutoShotgun loops, plus GhostGun
            // and FlameThrower.
            return id >= GunIds.Shotgun && id <= GunIds.FullAutoShotgun
            || id == GunIds.FullAutoShotgun
            || id == GunIds.GhostGun
            || id == GunIds.FlameThrower;
        }

        protected override void OnSelect()
        {
            base.OnSelect();
            if (target == null) return;
            // Gun animations restart from the beginning on each selection.
            if (gId != GunIds.Handgun && track != null) track.TrackTime = 0;
            target.timeScale = 1;
        }

        protected override void OnDeselect()
        {
            base.OnDeselect();
            if (target == null) return;
            // Skill icons and looping gun icons freeze when deselected; a non-looping gun
            // animation keeps playing to its end.
            if (sId != SkillIds.None || IsLoopGunAnim(gId))
            {
                target.timeScale = 0;
            }
        }

        /// <summary>選択が移動したらスクロール</summary>
        public override void OnMove(AxisEventData eventData)
        {
            base.OnMove(eventData);

            // Up scrolls with -1 and down with 1; left and right are handled by the canvas itself.
            if (eventData.moveDir == MoveDirection.Up) vRUseItemListCanvas.OnMove(-1);
            else if (eventData.moveDir == MoveDirection.Down) vRUseItemListCanvas.OnMove(1);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            // A pointer resting over a row when the menu opens doesn't take the selection; hover
            // only counts after the pointer moves.
            if (!isMouseMoved) return;
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!isMouseMoved) return;
            base.OnPointerExit(eventData);
        }

        protected override void Submit()
        {
            base.Submit();
            // Unfound rows and own-skill mode stop here, after base.Submit has already run.
            if (!IsInteractable()) return;

            UISE.Submit();
            if (sId != SkillIds.None)
            {
                bool a = IsChecked(SaveManager.Inst.Game.useVRSkills, (int)sId);
                // Flips the saved flag and the check image together; a missing key reads as off,
                // so the first submit stores true. The skill branch is taken whenever sId is not
                // None.
                SaveManager.Inst.Game.useVRSkills[(int)sId] = checkImg.enabled = !a;
            }
            else if (gId != GunIds.Handgun)
            {
                bool b = IsChecked(SaveManager.Inst.Game.useVRGuns, (int)gId);
                SaveManager.Inst.Game.useVRGuns[(int)gId] = checkImg.enabled = !b;
            }

            vRUseItemListCanvas.OnSubmit();
        }

        /// <summary>チェックを設定。すでにそうであれば変化なし</summary>
        public void SetCheck(bool toggle)
        {
            // Writes the value even when it already matches, so afterwards the key always exists
            // in the dictionary.
            if (!IsInteractable()) return;

            if (sId != SkillIds.None)
            {
                SaveManager.Inst.Game.useVRSkills[(int)sId] = checkImg.enabled = toggle;
            }
            else if (gId != GunIds.Handgun)
            {
                SaveManager.Inst.Game.useVRGuns[(int)gId] = checkImg.enabled = toggle;
            }
        }
    }
}
