/*
 * Holds game-wide state and runs startup setup for the whole game. It runs before default-order
 * scripts and survives scene loads. Its Awake starts tweening and achievements, applies the saved
 * resolution, language, quality and frame-rate settings, installs a quit guard, and starts loading
 * shared assets. The navigation methods set the stage type, stage number and virtual boss battle
 * type before each scene transition. Resolution handling is split in two: a coroutine re-applies
 * the saved fullscreen size after two frames, and a helper falls back to a preset that fits the
 * display.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alvimex
{
    [DefaultExecutionOrder(-100)]
    public class GameManager : SingletonMonoBehaviour<GameManager>
    {
        public int StageNo { get; set; }
        public VirtualBossBattleType VirtualBossBattleType { get; set; }
        public StageTypes StageType { get; set; }
        public bool IsGameOvered { get; set; }
        public bool IsCommonAssetLoaded { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            DOTween.Init();

            SingletonMonoBehaviour<AchievementManager>.Inst.Init();

            DontDestroyOnLoad(gameObject);

            // The initialized flag is set only in Start. On a first launch, Awake therefore picks
            // the resolution and language from the system, while later launches only re-apply the
            // saved resolution.
            if (!SaveManager.Inst.Global.initialized)
            {
                SetInitialResolution();
                SetInitialLanguge();
            }
            else
                RefreshResolution();

            SetQualitySetting();

            // Returning false cancels the quit. CanToTitle is already false when no PlayingManager
            // exists, so the Exist check is what lets the player quit outside play. During play,
            // quitting is allowed only in the stages that CanToTitle accepts.
            Application.wantsToQuit += () =>
            {
                // プレイ中ではない、または直通 or 特殊ステージにいるならば、そのまま中断
                if (!SingletonMonoBehaviour<PlayingManager>.Exist() || CanToTitle())
                    return true;

                return false;
            };

            StartCoroutine(LoadCommonAssets());
        }

        void Start()
        {
            // NOTE: AwakeよりStartのほうがロードをしたことが補足されやすい。
            // AwakeだとOnLoadイベントが発火しても、その時にまだセーブマネージャの
            // Instanceがないことがあるから。
            if (!SaveManager.Inst.Global.initialized)
                SaveManager.Inst.Global.initialized = true;
        }

        /// <summary>
        /// Shared UI assets load first, and the coroutine waits for every pending load before it
        /// updates the language and sets IsCommonAssetLoaded. The game and scene assets after that
        /// point are requested but not awaited.
        /// </summary>
        private IEnumerator LoadCommonAssets()
        {
            // オプションキャンバス
            AssetManager.Load<GameObject>("OptionCanvas");
            AssetManager.Load<GameObject>("Dialog");
            AssetManager.Load<GameObject>("BlurBackground");
            AssetManager.Load<GameObject>("ControllerButton");
            LangManager.Inst.LoadAsset();

            yield return new WaitUntil(() => AssetManager.IsAllLoaded());
            LangManager.Inst.UpdateLang();
            IsCommonAssetLoaded = true;

            // ゲーム
            AssetManager.Load<GameObject>("Player");
            AssetManager.Load<GameObject>("Camera");
            AssetManager.Load<GameObject>("GUI");
            AssetManager.Load<GameObject>("DropItemSpawner");
            AssetManager.Load<EffectScriptableObject>("EffectScriptableObject");
            AssetManager.Load<GunScriptableObject>("GunScriptableObject");
            AssetManager.Load<RandomEventScriptableObject>("RandomEventScriptableObject");
            AssetManager.Load<SkillScriptableObject>("SkillScriptableObject");
            AssetManager.Load<GameObject>("GameOver");

            // The bound is inclusive: indices 0 through 5 give six enemy, dungeon and boss room
            // assets each, from EnemyScriptableObject0 to EnemyScriptableObject5.
            for (int i = 0; i <= 5; i++)
            {
                AssetManager.Load<EnemyScriptableObject>("EnemyScriptableObject" + i);
                AssetManager.Load<DungeonScriptableObject>("DungeonScriptableObject" + i);
                AssetManager.Load<GameObject>("BossRoom" + i);
            }

            AssetManager.Load<VRBattleScriptableObject>("VRBattleScriptableObject");

            // シーン
            AssetManager.Load<GameObject>("Home");
            AssetManager.Load<GameObject>("MidPoint");
            // Loads Elevator1 to Elevator4; this numbering starts at 1, unlike the loop above.
            for (int i = 1; i <= 4; i++)
                AssetManager.Load<GameObject>("Elevator" + i);
        }

        public bool IsTitle() => SceneManager.GetActiveScene().name == "Title";

        public bool IsHome() => SingletonMonoBehaviour<PlayingManager>.Inst.Type == StageTypes.Home;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the result is true for Home, for MidPoint, or for
        /// LastBossRoad when the current room is neither the VS shop room nor a LastBossRoom. For
        /// example, LastBossRoad while inside a LastBossRoom gives false.
        /// </summary>
        public bool CanToTitle()
        {
            if (!SingletonMonoBehaviour<PlayingManager>.Exist())
                return false;

            var playType = SingletonMonoBehaviour<PlayingManager>.Inst.Type;

            return
                IsHome() ||
                playType == StageTypes.MidPoint ||
                playType == StageTypes.LastBossRoad &&
                !SingletonMonoBehaviour<PlayingManager>.Inst.IsVSShopChanRoom() &&
                !(SingletonMonoBehaviour<PlayingManager>.Inst.Room is LastBossRoom);
        }

        public bool IsEasy()
        {
            return SaveManager.Inst.Game.difficulty == Difficulty.Easy;
        }

        public bool IsHard()
        {
            return SaveManager.Inst.Game.difficulty == Difficulty.Hard;
        }

        /// <summary>
        /// Records the stage type and starts the transition to the Stage scene; StageNo is left
        /// unchanged.
        /// </summary>
        public void ToHome(float duration = .5f, bool isBlack = true)
        {
            StageType = StageTypes.Home;
            SingletonMonoBehaviour<TransitionManager>.Inst.LoadLevel("Stage", duration, isBlack);
        }

        /// <summary>
        /// Clears the run state, so the title starts with no stage, no virtual boss battle and no
        /// game-over flag.
        /// </summary>
        public void ToTitle()
        {
            StageType = StageTypes.None;
            VirtualBossBattleType = VirtualBossBattleType.None;
            IsGameOvered = false;
            SingletonMonoBehaviour<TransitionManager>.Inst.LoadLevel("Title", .5f, true);
        }

        /// <summary>
        /// Changes state only and loads no scene; StageNo becomes Consts.maxStage.
        /// </summary>
        public void ToLastBossRoad()
        {
            StageType = StageTypes.LastBossRoad;
            StageNo = Consts.maxStage;
        }

        public bool IsVirtualBossBattle()
        {
            return VirtualBossBattleType != VirtualBossBattleType.None;
        }

        public void SetQualitySetting()
        {
            QualitySettings.SetQualityLevel(SaveManager.Inst.Global.qualityLevel);
            SetFPSSetting();
        }

        /// <summary>
        /// A vSyncCount of 1 sets targetFrameRate to -1, because Unity ignores that cap while vSync
        /// is on. Any other value, including 0 or 2, takes its cap from Consts.fpsLimits at the
        /// saved index.
        /// </summary>
        public void SetFPSSetting()
        {
            QualitySettings.vSyncCount = SaveManager.Inst.Global.vSyncCount;
            if (SaveManager.Inst.Global.vSyncCount == 1)
                Application.targetFrameRate = -1;
            else
                Application.targetFrameRate = Consts.fpsLimits[SaveManager.Inst.Global.targetFpsIndex];
        }

        /// <summary>
        /// 最初の設定時、現在選択されている解像度指定でなければ合わせる。
        /// 現在ウィンドウのときにフルスクリーン判定になっていたり、その逆も修正する。
        /// </summary>
        public void RefreshResolution()
        {
            // Fullscreen goes through the delayed coroutine and leaves the saved index unchanged.
            // Windowed mode starts at the saved index and picks the first preset at or below it
            // that fits the display's current resolution.
            if (SaveManager.Inst.Global.isFullScreen)
                StartCoroutine(RefreshFullScreen(isInitial: false));
            else
                SetResolution(SaveManager.Inst.Global.resolutionIndex,
                    Screen.currentResolution.width, Screen.currentResolution.height,
                    SaveManager.Inst.Global.isFullScreen);
        }

        /// <summary>
        /// フルスクリーン判定なのに、もともとの解像度とは反している時に修正する。
        /// </summary>
        /// <param name="isInitial"></param>
        private IEnumerator RefreshFullScreen(bool isInitial)
        {
            // Uses the saved index without clamping, so it must lie within Consts.resolutionSet.
            Vector2Int set = Consts.resolutionSet[SaveManager.Inst.Global.resolutionIndex];
            // 以前Setしていた解像度が、あとから選択した解像度で上書きされているかもしれないので再Set
            Screen.SetResolution(set.x, set.y, SaveManager.Inst.Global.isFullScreen);
            // Waits two frames so that Screen.currentResolution is read after SetResolution has
            // taken effect.
            yield return null;
            yield return null;
            float w = Screen.currentResolution.width;
            float h = Screen.currentResolution.height;
            // もし、選択してるフルスクリーン解像度がディスプレイの解像度に反していたら、
            // 低い解像度のものに変更する
            if (w < set.x || h < set.y)
            {
                // The fallback index is written back to the save data only on first launch. Later
                // launches adjust the screen but keep the saved choice.
                int newIndex = SetResolution(SaveManager.Inst.Global.resolutionIndex, w, h, SaveManager.Inst.Global.isFullScreen);
                if (isInitial)
                    // 初期設定時は、合わなくなってしまった解像度に書き換える
                    SaveManager.Inst.Global.resolutionIndex = newIndex;
            }
        }

        /// <summary>
        /// 最初の設定時、現在フルスクリーンだったら、選択している解像度に合わせて再設定する。
        /// </summary>
        private void SetInitialResolution()
        {
            // Setしていた解像度が上書きされているかの問題に対処するため、Coに
            StartCoroutine(RefreshFullScreen(isInitial: true));
        }

        private int SetResolution(int startIndex, float w, float h, bool isFullScreen)
        {
            // Clamping stops an out-of-range saved index from reading past the preset table.
            startIndex = Mathf.Clamp(startIndex, 0, Consts.resolutionSet.Length - 1);
            // Walks downward and returns the first preset at or below startIndex whose width and
            // height both fit within w and h. For example, with w 1600 and h 900, an entry of
            // 1920x1080 is skipped and an entry of 1600x900 would be taken.
            for (int i = startIndex; i >= 0; i--)
            {
                Vector2Int set = Consts.resolutionSet[i];
                if (set.x <= w && set.y <= h)
                {
                    Screen.SetResolution(set.x, set.y, isFullScreen);
                    return i;
                }
            }
            // 設定できる解像度がなかったら、ディスプレイの幅に合わせた16:9に設定
            float ratio = 9f / 16f;
            Screen.SetResolution((int)w, (int)(w * ratio), isFullScreen);
            return 0;
        }

        private void SetInitialLanguge()
        {
            // Any system language not listed falls back to English, and both generic and
            // simplified Chinese map to Sc.
            var lang = Languages.En;
            if (Application.systemLanguage == SystemLanguage.Japanese)
                lang = Languages.Ja;
            else if (Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.Chinese)
                lang = Languages.Sc;
            else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
                lang = Languages.Tc;
            else if (Application.systemLanguage == SystemLanguage.Korean)
                lang = Languages.Kr;

            SaveManager.Inst.Global.lang = lang;
        }

        /// <summary>
        /// Runs SaveManager's exit handling whenever this object is destroyed. Because the object
        /// persists across scene loads, a scene change alone does not trigger it.
        /// </summary>
        void OnDestroy()
        {
            SaveManager.Inst.OnExitApplication();
        }
    }
}
