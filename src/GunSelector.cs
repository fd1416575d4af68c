/*
 * Drives the gun-selection menu: Update opens it on the gun-change input and closes it on the same
 * input (equipping the highlighted gun) or on cancel. Show lays out one pooled GunUI per owned gun
 * in columns of seven, wires each item's select/submit callbacks back here, builds wrap-around
 * navigation, and fades the canvas in before it becomes interactable. Hide reverses the slide and
 * fades out. Only when that fade ends is the canvas disabled, and IsShown reads that flag.
 * canvasGroup.interactable doubles as the guard that keeps Hide from running during either fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alvimex
{
    /// <summary>
    /// Columns fill bottom to top. Later columns sit further left, which is why "left" navigation
    /// moves to index i + 7.
    /// </summary>
    public class GunSelector : MonoBehaviour
    {
        [SerializeField] private GunUI gunUIPrefab = default;
        [SerializeField] private Transform content = default;
        [SerializeField] private AudioClip gunChangeClip = default;

        [SerializeField] private float space = default;
        [SerializeField] private float animDuration = default;

        [SerializeField] private float minVerScale = default;
        [SerializeField] private int minVerNum = default;

        [SerializeField, Header("Explain")] private LocalizeTextMeshPro explain = default;
        [SerializeField] private Image explainFrame = default;
        [SerializeField] private Sprite[] explainFrameSprites = default;

        /// <summary>
        /// Pool of item instances, grown in Show and never shrunk; entries past the owned-gun count
        /// are deactivated.
        /// </summary>
        private List<GunUI> gunUIs = new List<GunUI>(10);
        private Canvas canvas;
        private CanvasGroup canvasGroup;
        private readonly int verticalCount = 7;

        private float gunWidth;
        private float gunHeight;

        private float screenWidth;
        private bool isGunMenuAndDpadSame;

        private void Awake()
        {
            canvas = GetComponent<Canvas>();
            canvas.enabled = false;
            canvasGroup = GetComponent<CanvasGroup>();
            RectTransform rt = gunUIPrefab.GetComponent<RectTransform>();
            gunWidth = rt.GetWidth();
            gunHeight = rt.GetHeight();
            // Cached so Show can tell whether the screen width changed since the last open and
            // rebuild item meshes.
            screenWidth = Screen.width;
            // Alignment is fixed once here from the saved language: Midline for Japanese,
            // MidlineRight otherwise.
            explain.alignment = SaveManager.Inst.Global.lang == Languages.Ja ? TMPro.TextAlignmentOptions.Midline : TMPro.TextAlignmentOptions.MidlineRight;
        }

        private void Update()
        {
            if (SingletonMonoBehaviour<TransitionManager>.Inst.IsTransition) return;

            if (SingletonMonoBehaviour<InputManager>.Inst.GunChange.WasPressedThisFrameAndEnabled())
            {
                if (IsShown())
                {
                    // With a controller and the gun-change action bound to the d-pad, pressing it
                    // while the menu is open does not close it; closing then goes through cancel
                    // or item submit.
                    if (SingletonMonoBehaviour<InputManager>.Inst.UsingController && isGunMenuAndDpadSame) return;
                    HideAndSubmit();
                }
                else if(!PlayerStatus.Current.HasNoGun() && SingletonMonoBehaviour<PlayingManager>.Inst.Player.Gun.CanOpenGunSelector())
                {
                    Show();
                }
            }
            else if (IsShown())
            {
                if (SingletonMonoBehaviour<InputManager>.Inst.IsCancel()) Hide();
            }
        }

        private void Show()
        {
            // Stored at open time and read by Update until the next Show.
            isGunMenuAndDpadSame = SingletonMonoBehaviour<InputManager>.Inst.GunChange.IsDpadBinding();
            // Stays false until ShowAnim finishes, so Hide and cancel are ignored during the
            // fade-in.
            canvasGroup.interactable = false;
            canvas.enabled = true;
            List<OwnedGun> ownGuns = PlayerStatus.Current.OwnGuns;

            int i = 0;
            bool changeSize = screenWidth != Screen.width;
            screenWidth = Screen.width;
            for (; i < ownGuns.Count; i++)
            {
                bool current = ownGuns[i].id == PlayerStatus.Current.EquipedGunId;

                // Reuses pooled items; a new instance is created only when there are more guns
                // than ever shown before.
                if (i >= gunUIs.Count) gunUIs.Add(Instantiate(gunUIPrefab, content));
                gunUIs[i].ParentCanvasGroup = canvasGroup;
                gunUIs[i].gameObject.SetActive(true);
                gunUIs[i].skGraphic.freeze = false;
                gunUIs[i].Init(ownGuns[i]);
                gunUIs[i].OnSubmitGun = OnSubmit;
                gunUIs[i].OnSelectGun = OnSelect;
                if (changeSize) gunUIs[i].PopulateMesh();
                // Starts the highlight on the equipped gun; if none matches, nothing is selected
                // by this call.
                if (current) SingletonMonoBehaviour<InputManager>.Inst.SetSelectedGameObject(gunUIs[i].gameObject);

                int v = i / verticalCount;
                int h = i % verticalCount;
                // Example: i = 9 gives column v = 1 and row h = 2, so the item slides from
                // (-(gunWidth + space), 0) up to y = 2 * (gunHeight + space).
                float x = -(v * gunWidth + space * v);
                gunUIs[i].StartSelectorAnim(new Vector2(x, 0), new Vector2(x, h * gunHeight + h * space), animDuration);
            }

            for (; i < gunUIs.Count; i++)
            {
                gunUIs[i].gameObject.SetActive(false);
            }

            // Shrinks the whole list to minVerScale once the gun count reaches minVerNum.
            content.localScale = ownGuns.Count >= minVerNum ? Vector3.one * minVerScale : Vector3.one;

            SingletonMonoBehaviour<InputManager>.Inst.ActivateMenu(canvasGroup);
            // Must follow the pooling loop, because it indexes gunUIs up to the owned-gun count.
            SetLoopNavigation();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.GunChangeMenuStart));
            StartCoroutine(ShowAnim());
        }

        private IEnumerator ShowAnim()
        {
            float tmpTime = 0;

            // t can pass 1 on the last frame; Mathf.Lerp clamps it, so alpha ends at 1.
            while (tmpTime <= animDuration)
            {
                tmpTime += Time.unscaledDeltaTime;
                float t = tmpTime / animDuration;

                canvasGroup.alpha = Mathf.Lerp(0, 1, t);
                yield return null;
            }
            canvasGroup.interactable = true;
        }

        /// <summary>
        /// Builds explicit navigation in which up and down wrap inside a column and left and right
        /// jump between columns. Example with 10 guns: item 6 (top of column 0) goes up to 0, and
        /// left to 9 because column 1 has no item 13. Item 7 goes down to 9, the highest existing
        /// item of its column. Item 9 goes up to 7. With seven or fewer guns, no left or right
        /// links are set.
        /// </summary>
        private void SetLoopNavigation()
        {
            int vCount = verticalCount;
            int count = PlayerStatus.Current.OwnGuns.Count;
            for(int i = 0; i < count; i++)
            {
                int mod = i % vCount;
                Navigation n = new Navigation();
                n.mode = Navigation.Mode.Explicit;

                // up
                if(i % vCount == vCount - 1 || i == count - 1)
                {
                    int upi = i - mod;
                    // A column holding a single item gets no up link instead of linking to itself.
                    if(upi != i)
                        n.selectOnUp = gunUIs[upi];
                }
                else if(i + 1 < count)
                {
                    n.selectOnUp = gunUIs[i + 1];
                }

                // down
                if (i % vCount == 0)
                {
                    // Searches from the column's top slot downward for the highest index that
                    // exists.
                    for(int k = i + vCount - 1; k >= 0; k--)
                    {
                        if(k < count)
                        {
                            n.selectOnDown = gunUIs[k];
                            break;
                        }
                    }
                }
                else
                {
                    n.selectOnDown = gunUIs[i - 1];
                }

                // right & left
                if(count > vCount)
                {
                    if (i + vCount < count)
                        n.selectOnLeft = gunUIs[i + vCount];
                    else if (i / vCount != count / vCount)
                        n.selectOnLeft = gunUIs[count - 1];
                
                    if (i - vCount >= 0)
                        n.selectOnRight = gunUIs[i - vCount];
                }

                gunUIs[i].navigation = n;
            }
        }

        private bool IsShown()
        {
            return canvas.enabled;
        }

        /// <summary>
        /// Equips the highlighted active item. If nothing is highlighted, or the highlight is the
        /// gun already equipped, the menu just closes, with no gun-change sound.
        /// </summary>
        private void HideAndSubmit()
        {
            OwnedGun selected = null;
            foreach (GunUI ui in gunUIs)
            {
                if(ui.gameObject.activeSelf && ui.IsSelected())
                {
                    selected = ui.OwnedGun;
                    break;
                }
            }

            if(selected == null || PlayerStatus.Current.EquipedGun == selected)
            {
                Hide();
                return;
            }

            OnSubmit(selected);
        }

        public void OnSubmit(OwnedGun gun)
        {
            // The sound below still plays even when the id already matches.
            if (PlayerStatus.Current.EquipedGunId != gun.id) PlayerStatus.Current.ChangeGun(gun.id);

            Hide();
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(gunChangeClip);
        }

        public void OnSelect(OwnedGun gun)
        {
            // Explanation text key is the gun's name string plus "_Explain"; the frame sprite is
            // indexed by the gun data's Rare5 value, which must lie inside explainFrameSprites.
            explain.SetId(GunLoader.ToString(gun.id) + "_Explain");
            explainFrame.sprite = explainFrameSprites[GunLoader.GetGun(gun.id).Rare5];
        }

        public void Hide()
        {
            // Makes repeated calls harmless: a second Hide during the fade-out, or any call during
            // the fade-in, returns here.
            if (canvasGroup.interactable == false) return;
            canvasGroup.interactable = false;
            StartCoroutine(HideAnim());

            foreach(GunUI ui in gunUIs)
            {
                // Each item reuses its stored positions to slide back down to y = 0.
                if(ui.gameObject.activeSelf)
                    ui.StartSelectorHideAnim();
            }
        }

        // 이미 보여지고 있다가 Hide되는 경우만
        private IEnumerator HideAnim()
        {
            float tmpTime = 0;
            // Fade-out takes half as long as the fade-in.
            float duration = animDuration / 2;

            while (tmpTime <= duration)
            {
                tmpTime += Time.unscaledDeltaTime;
                float t = tmpTime / duration;

                canvasGroup.alpha = Mathf.Lerp(1, 0, t);
                yield return null;
            }
            foreach(GunUI ui in gunUIs)
            {
                // Runs over all pooled items, including inactive ones, so every Spine graphic
                // stops updating while the menu is hidden; Show unfreezes the active ones.
                ui.skGraphic.freeze = true;
            }
            // Only now does IsShown turn false, so the next Update can reopen the menu.
            canvas.enabled = false;
            SingletonMonoBehaviour<InputManager>.Inst.DeactivateMenu();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.GunChangeMenuEnd));
        }
    }
}
