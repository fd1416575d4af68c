/*
 * Builds the save-select menu with one SaveSlot per game entry in SaveManager. Clicking a slot
 * loads that game, and the DeleteSave input deletes the focused slot after a confirm dialog. The
 * delete hint shows either a key label or a controller button graphic, and it is switched whenever
 * a ControllerChange system event arrives while the canvas is enabled. Awake creates the
 * controller button display before Start positions it, and OnEnable uses it right away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class SaveSlotCanvas : SelectableMenu, IObserver<SystemEventData>
    {
        [SerializeField] private SaveSlot saveSlotPrefab;
        [SerializeField] private LocalizeTextMeshPro deleteText;
        [SerializeField] private LocalizeTextMeshPro deleteKey;
        [SerializeField] private RectTransform deleteKeyRect;
        [SerializeField] private AudioClip loadClip;
        [SerializeField] private AudioClip deleteClip;
        [SerializeField] private GameObject recommendController;
        private ControllerButtonDisplay controllerButtonDisplay;
        private SaveSlot[] saveSlots;
        
        protected override void Awake()
        {
            base.Awake();
            // The DeleteSave action is enabled here because Update only reacts to it while it is
            // enabled.
            InputManager.Inst.DeleteSave.Enable();
            var prefab = AssetManager.Get<GameObject>("ControllerButton");
            // The controller button is parented next to the keyboard hint so the two can swap in
            // place.
            controllerButtonDisplay = Instantiate(prefab, deleteKeyRect.parent).GetComponent<ControllerButtonDisplay>();
        }

        private void Start()
        {
            // Both hints are right-anchored and shifted left by the delete label's width plus a 16
            // unit gap, e.g. a 120-wide label puts them at x = -136.
            var rect = controllerButtonDisplay.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(1f, 0.5f);
            rect.SetAnchoredPositionX(-(deleteText.preferredWidth + 16f));
            deleteKeyRect.SetAnchoredPositionX(-(deleteText.preferredWidth + 16f));
        }

        protected override void MakeContent()
        {
            base.MakeContent();
            // One slot per entry in the games array, so slot i always maps to save index i.
            saveSlots = new SaveSlot[SaveManager.Inst.data.games.Length];
            for (int i = 0; i < SaveManager.Inst.data.games.Length; i++)
            {
                saveSlots[i] = Instantiate(saveSlotPrefab, menuContent);
                saveSlots[i].Set(i);
                // The loop index is copied because the lambda would otherwise capture the shared
                // loop variable and every button would load the final value.
                var index = i;
                saveSlots[i].GetComponent<Button>().onClick.AddListener(() => Load(index));
            }
        }

        private void Load(int index)
        {
            // Interaction is turned off first so further clicks or deletes cannot happen during
            // the transition.
            canvasGroup.interactable = false;
            SaveManager.Inst.SetSaveIndex(index);
            // Picking an empty slot marks it created and writes it at once, so the slot counts as
            // used even before any progress.
            if (!SaveManager.Inst.Game.saveCreated)
            {
                SaveManager.Inst.Game.saveCreated = true;
                SaveManager.Inst.Save();
            }

            SoundManager.Inst.FadeOutBGM(1f);
            
            // A game that can continue resumes at the midpoint, or goes straight to the last boss
            // road when that is the next stage. A fresh game starts at Home.
            if (SaveManager.Inst.Game.IsContinue())
            {
                if (StageStatus.Current.IsNextLastBoss())
                {
                    GameManager.Inst.ToLastBossRoad();
                }
                else
                {
                    GameManager.Inst.StageType = StageTypes.MidPoint;
                }
            }
            else
            {
                //チュートリアル
                GameManager.Inst.StageType = StageTypes.Home;
            }
            TransitionManager.Inst.LoadLevel("Stage", 0.5f, true);
            SoundManager.Inst.PlayOneShot(loadClip);
        }

        protected override void Update()
        {
            base.Update();

            // Delete input is ignored unless the menu can take input, e.g. while the confirm
            // dialog is open.
            if (InputManager.Inst.IsGroupInteractable(canvasGroup))
            {
                if (InputManager.Inst.DeleteSave.WasPressedThisFrameAndEnabled())
                {
                    for (int i = 0; i < saveSlots.Length; i++)
                    {
                        // Only the slot that currently has UI focus is deleted.
                        if (InputManager.Inst.IsFocused(saveSlots[i].gameObject))
                        {
                            Delete(i);
                        }
                    }
                }
            }
        }

        private void Delete(int index)
        {
            UISE.Confirm();
            var setting = DialogSetting.GetConfirmDialogSetting();
            // The dialog opens on option 1, so the delete needs an explicit move to option 0.
            setting.currentIndex = 1;
            setting.explain = LangManager.Inst.GetWord("SaveSlot") + (index + 1) +
                              "\n" + LangManager.Inst.GetWord("DeleteSaveConfirm");
            setting.action = n =>
            {
                if (n == 0)
                {
                    // The slot redraws right after deletion so it shows as empty without
                    // rebuilding the menu.
                    SaveManager.Inst.DeleteSave(index);
                    saveSlots[index].Set(index);
                    SoundManager.Inst.PlayOneShot(deleteClip);
                }
            };
            Dialog.Show(setting);
        }

        private void SetKeyboardOrController()
        {
            if (InputManager.Inst.UsingController)
            {
                deleteKeyRect.gameObject.SetActive(false);
                controllerButtonDisplay.gameObject.SetActive(true);
                controllerButtonDisplay.Set(InputManager.Inst.DeleteSave);
                recommendController.SetActive(false);
            }
            else
            {
                recommendController.SetActive(true);
                deleteKeyRect.gameObject.SetActive(true);
                controllerButtonDisplay.gameObject.SetActive(false);
                deleteKey.text = KeyConverter.GetInputDisplayText(InputManager.Inst.DeleteSave) + " " +
                                 LangManager.Inst.GetWord("Key");
            }
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType == SystemEventTypes.ControllerChange)
            {
                SetKeyboardOrController();
            }
        }

        protected virtual void OnEnable()
        {
            // Subscribing and refreshing in OnEnable keeps the hint correct even if the input
            // device changed while the canvas was disabled.
            KdSubject.AddListener<SystemEventData>(this);
            SetKeyboardOrController();
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener<SystemEventData>(this);
        }
        
        private void OnDestroy()
        {
            if (blurBackground != null)
            {
                blurBackground.Hide();
            }
        }
    }
}
