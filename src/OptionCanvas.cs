/*
 * Builds the options menu from prefabs in MakeContent, in this order: sound sliders, buttons that
 * open the key config canvases, system settings and a back button. Each control writes straight
 * into SaveManager.Inst.Global and usually asks a manager to apply the change. The data is written
 * to disk by Save, which runs on Deactivate and on a language change. The keyboard and controller
 * config canvases are created the first time they are opened and reused after that. A language
 * change reloads assets and returns to the title, and finishing deactivation raises an OptionEnd
 * system event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

namespace Alvimex {
    public class OptionCanvas : SelectableMenu
    {
        [SerializeField] private LocalizeTextMeshPro verText;

        /// <summary>
        /// Cloned once for each mode, under this menu's transform, the first time that mode's
        /// button is pressed.
        /// </summary>
        [SerializeField] private KeyConfigCanvas keyConfigPrefab;

        [SerializeField] private KdSlider kdSliderPrefab;
        [SerializeField] private ChoiceSetting choiceSettingPrefab;

        [SerializeField] private KdButton keyConfigOpenButtonPrefab;
        [SerializeField] private KdButton dialogOpenButtonPrefab;
        [SerializeField] private OptionBackButton backButtonPrefab;

        [SerializeField] private GameObject headerPrefab;
        [SerializeField] private RectTransform spacePrefab;
        private KeyConfigCanvas keyboardConfig;
        private KeyConfigCanvas controllerConfig;
        private KdButton resolutionButton;
        /// <summary>
        /// Built once from Consts.resolutionSet and used both as the dialog buttons and as the
        /// button label.
        /// </summary>
        private string[] resolutionNames;
        private ChoiceSetting fpsSetting;

        protected override void Awake() {
            base.Awake();
            verText.text = "Ver." + Application.version;
        }

        /// <summary>
        /// The calls below set the order of rows under menuContent, which is also the on-screen
        /// order.
        /// </summary>
        protected override void MakeContent() {
            base.MakeContent();

            MakeHeader("Sound");
            MakeSoundSetting();
            MakeSpace(16);
            
            MakeHeader("KeyConfig");
            MakeKeyConfig();
            MakeSpace(16);

            MakeHeader("System");
            MakeResolutionSetting();
            MakeQualitySetting();
            MakeFPS();
            MakeShakeSetting();
            MakeVisiblePlayTime();
            MakeLauguage();
            MakeSpace(16);
            
            MakeBack();
        }

        private void MakeBack() {
            var back = Instantiate(backButtonPrefab, menuContent);
            back.onClick.AddListener(Deactivate);
        }

        private void MakeSpace(int h) {
            var obj = Instantiate(spacePrefab, menuContent);
            obj.SetHeight(h);
        }

        private void MakeHeader(string id) {
            var obj = Instantiate(headerPrefab, menuContent);
            obj.GetComponentInChildren<LocalizeTextMeshPro>().SetId(id);
        }

        private void MakeResolutionSetting() {
            var choice = Instantiate(choiceSettingPrefab, menuContent);
            // Screen.fullScreen maps to choice 0 ("Fullscreen") and windowed mode to 1; on a
            // change, the flag is saved, then GameManager reapplies the resolution and
            // InputManager.LockScheme runs.
            choice.Set(Screen.fullScreen ? 0 : 1, "ScreenMode", new string[] {"Fullscreen", "Window"}, true);
            choice.selectCallback = (index, type) => {
                SaveManager.Inst.Global.isFullScreen = index == 0;
                GameManager.Inst.RefreshResolution();
                InputManager.Inst.LockScheme();
            };

            // One label per resolution entry, made from its x and y; an entry of 1920 by 1080
            // reads "1920 x 1080".
            resolutionNames = new string[Consts.resolutionSet.Length];
            for (var i = 0; i < Consts.resolutionSet.Length; i++)
            {
                resolutionNames[i] = GetResolutionText(i);
            }

            resolutionButton = Instantiate(dialogOpenButtonPrefab, menuContent);
            resolutionButton.SetTextId("Resolution", 0);
            // The saved resolutionIndex is used directly as an index, so it must lie within
            // Consts.resolutionSet.
            resolutionButton.SetText(resolutionNames[SaveManager.Inst.Global.resolutionIndex], 1);
            resolutionButton.onClick.AddListener(() => {
                // Both the cancel index and the current index are set to the saved resolution, and
                // ApplyResolution receives the chosen index.
                var resolutionDialog = new DialogSetting {
                    explain = "SelectResolution",
                    buttons = resolutionNames,
                    cancelIndex = SaveManager.Inst.Global.resolutionIndex,
                    currentIndex = SaveManager.Inst.Global.resolutionIndex,
                    enableLoop = true,
                    action = ApplyResolution
                };
                Dialog.Show(resolutionDialog);
            });
        }

        private string GetResolutionText(int index) {
            var res = Consts.resolutionSet[index];
            return res.x.ToString() + " x " + res.y.ToString();
        }

        /// <summary>
        /// Saves the index, updates the second text on the button, then reapplies the resolution
        /// and the input scheme the same way the screen mode choice does.
        /// </summary>
        private void ApplyResolution(int index) {
            SaveManager.Inst.Global.resolutionIndex = index;
            resolutionButton.SetText(resolutionNames[index], 1);
            GameManager.Inst.RefreshResolution();
            InputManager.Inst.LockScheme();
        }

        private void MakeQualitySetting() {
            // The choice starts at the quality level currently active and lists every quality name
            // Unity defines.
            var currentIndex = QualitySettings.GetQualityLevel();
            
            var choice = Instantiate(choiceSettingPrefab, menuContent);
            choice.Set(currentIndex, "GraphicDetail", QualitySettings.names);
            choice.selectCallback = (index, type) => {
                // Indexだけ保存して起動時で設定
                SaveManager.Inst.Global.qualityLevel = index;
            };
        }

        private void MakeFPS() {
            var vsyncChoice = Instantiate(choiceSettingPrefab, menuContent);
            // vSyncCount is used as the choice index, so 0 shows "OFF" and 1 shows "ON".
            vsyncChoice.Set(QualitySettings.vSyncCount, "VSync", new string[] {"OFF", "ON"}, true);
            vsyncChoice.selectCallback = (index, type) => {
                SaveManager.Inst.Global.vSyncCount = index;
                GameManager.Inst.SetFPSSetting();
                // The FPS limit is usable only when vsync is off; navigation is rebuilt right
                // after, because enabling or disabling changes which selectables are reachable.
                fpsSetting.ToggleEnable(index == 0);
                
                LoopNavigation.SetNavigation(selects, Navigation.Mode.Vertical);
            };

            // Offなら選択不可にする
            fpsSetting = Instantiate(choiceSettingPrefab, menuContent);
            // targetFpsIndex indexes these six labels, from "30" up to "Unlimited".
            fpsSetting.Set(SaveManager.Inst.Global.targetFpsIndex, "FPSLimit", new string[] {"30", "60", "90", "120", "144", "Unlimited"});
            fpsSetting.selectCallback = (index, type) => {
                SaveManager.Inst.Global.targetFpsIndex = index;
                GameManager.Inst.SetFPSSetting();
            };
            // Sets the initial enabled state to match the vsync value currently active.
            fpsSetting.ToggleEnable(QualitySettings.vSyncCount == 0);
        }

        private void MakeSoundSetting() {
            var bgm = Instantiate(kdSliderPrefab, menuContent);
            // Volumes range from 0 to 100 and are stored truncated to int before the mixer is
            // updated.
            bgm.Init(0, 100, SaveManager.Inst.Global.volume.bgm, "BGM", true, true);
            bgm.ChangeCallback = (n) => {
                SaveManager.Inst.Global.volume.bgm = (int)n;
                SoundManager.Inst.UpdateAudioMixerVolume();
            };

            var se = Instantiate(kdSliderPrefab, menuContent);
            se.Init(0, 100, SaveManager.Inst.Global.volume.se, "SE", true, true);
            se.ChangeCallback = (n) => {
                SaveManager.Inst.Global.volume.se = (int)n;
                SoundManager.Inst.UpdateAudioMixerVolume();
            };
        }

        /// <summary>
        /// Each canvas is instantiated under this transform and set up on first use. A reopened
        /// controller canvas is refreshed first, but a reopened keyboard canvas is shown as it is.
        /// </summary>
        private void MakeKeyConfig() {
            var controllerButton = Instantiate(keyConfigOpenButtonPrefab, menuContent);
            controllerButton.SetTextId("Controller", 0);
            controllerButton.onClick.AddListener(() => {
                if (controllerConfig == null) {
                    controllerConfig = Instantiate(keyConfigPrefab, transform);
                    controllerConfig.SetMode(BindType.Controller);
                } else {
                    controllerConfig.Refresh();
                }
                controllerConfig.gameObject.SetActive(true);
                controllerConfig.Activate();
            });

            var keyboardButton = Instantiate(keyConfigOpenButtonPrefab, menuContent);
            keyboardButton.SetTextId("Keyboard", 0);
            keyboardButton.onClick.AddListener(() => {
                if (keyboardConfig == null) {
                    keyboardConfig = Instantiate(keyConfigPrefab, transform);
                    keyboardConfig.SetMode(BindType.Key);
                }
                keyboardConfig.gameObject.SetActive(true);
                keyboardConfig.Activate();
            });
        }

        private void MakeShakeSetting() {
            var slider = Instantiate(kdSliderPrefab, menuContent);
            // Shake gain ranges from 0 to 100 and is applied through CameraManager as soon as it
            // changes.
            slider.Init(0, 100, SaveManager.Inst.Global.shakeGain, "Shake", true, true);
            slider.ChangeCallback = (n) => {
                SaveManager.Inst.Global.shakeGain = (int)n;
                CameraManager.Inst.RefreshShakeGain();
            };
        }

        private void MakeVisiblePlayTime() {
            var choice = Instantiate(choiceSettingPrefab, menuContent);
            // Unlike the vsync row, this maps true to index 1 ("ON") and false to index 0.
            choice.Set(SaveManager.Inst.Global.isShowPlaytime ? 1 : 0, "VisiblePlayTime", new string[] {"OFF", "ON"}, true);
            choice.selectCallback = (n, key) => {
                SaveManager.Inst.Global.isShowPlaytime = n == 1;
            };
        }

        ///////////
        // Languages
        ///////////

        private void MakeLauguage() {
            // Labels are built in enum order and localised by enum name; the saved language's int
            // value is then used as an array index, so enum values must run 0, 1, 2 and on without
            // gaps.
            var langs = (Languages[])Enum.GetValues(typeof(Languages));
            var names = new string[langs.Length];
            for (var i = 0; i < names.Length; i++) {
                names[i] = LangManager.Inst.GetWord(langs[i].ToString());
            }

            var currentIndex = (int)SaveManager.Inst.Global.lang;

            var languageButton = Instantiate(dialogOpenButtonPrefab, menuContent);
            languageButton.SetTextId("Language", 0);
            languageButton.SetText(names[currentIndex], 1);
            // The language button can only be pressed on the title screen.
            languageButton.ToggleInteractable(GameManager.Inst.IsTitle());
            languageButton.onClick.AddListener(() => {
                var langDialog = new DialogSetting {
                    explain = "SelectLanguage",
                    buttons = names,
                    currentIndex = currentIndex,
                    cancelIndex = currentIndex,
                    action = SetLang,
                    enableLoop = true
                };
                Dialog.Show(langDialog);
            });
        }

        /// <summary>
        /// Ignores a choice equal to the current language; otherwise it stores the new one, saves,
        /// and starts the reload.
        /// </summary>
        public void SetLang(int n) {
            if (n == (int)SaveManager.Inst.Global.lang) {
                return;
            }

            SaveManager.Inst.Global.lang = (Languages)Enum.ToObject(typeof(Languages), n);
            Save();
            StartCoroutine(LoadLang());
        }

        /// <summary>
        /// Turns off UI input, loads the language assets, waits until AssetManager reports that
        /// everything is loaded, updates the language and goes back to the title.
        /// </summary>
        private IEnumerator LoadLang() {
            InputManager.Inst.ToggleUIInput(false);
            LangManager.Inst.LoadAsset();
            yield return new WaitUntil(() => AssetManager.IsAllLoaded());
            LangManager.Inst.UpdateLang();
            GameManager.Inst.ToTitle();
        }

        public override void Activate() {
            base.Activate();
        }

        public override void Deactivate() {
            base.Deactivate();
            // Leaving the menu writes the global save and reapplies the quality setting.
            Save();
        }

        protected override void OnDeactivateComplete() {
            base.OnDeactivateComplete();
            // Raised only once deactivation has fully completed, so listeners see the menu already
            // closed.
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.OptionEnd, null));
        }

        ///////////
        // Save
        ///////////

        private void Save() {
            // Saves the global data first, then GameManager.SetQualitySetting applies the quality
            // settings.
            SaveManager.Inst.SaveGlobal();
            GameManager.Inst.SetQualitySetting();
        }
    }
}
