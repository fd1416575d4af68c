/*
 * Manages the in-game UI canvases in response to system events: while enabled it registers with
 * KdSubject, and OnTrigger opens, builds or destroys canvases by event type. Some canvases are
 * parented under the hud object and others directly under this object's transform.
 * DisableExceptHUD hides direct children other than hud, so that choice of parent decides what
 * stays visible after the player dies. Most canvases are created once and cached in fields, so
 * later requests reuse the same instance. Other code reaches them through the public Show and Get
 * methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    // UpdateすべきHUDのService
    // PauseMenu以外であればここにCanvasを生成すればいいと思います
    public class GUIManager : SingletonMonoBehaviour<GUIManager>,
        IObserver<SystemEventData>
    {
        [SerializeField]
        private PauseMenu pauseMenu;

        [SerializeField]
        private GameObject hud;

        [SerializeField]
        private SkillGunListCanvas ownSkillCanvasPrefab;

        [SerializeField]
        private OperationTextCanvas operationTextCanvas;

        [SerializeField]
        private MapCanvas mapCanvasPrefab;

        [SerializeField]
        private LevelUpCanvas levelUpCanvasPrefab;

        [SerializeField]
        private TimeCanvas playTimeCanvas;

        [SerializeField]
        private UIHeroine uiHeroinePrefab;

        [SerializeField]
        private BossHpCanvas bossHpCanvasPrefab;

        [SerializeField]
        private BattleRoomEndCanvas battleRoomEndCanvasPrefab;

        [SerializeField]
        private SpeedLine speedLine;

        [SerializeField]
        private GameObject LuckyCanvasPrefab;

        [SerializeField]
        private GameObject enemyIncDecCanvasPrefab;

        /// <summary>
        /// Runtime instances built from the prefabs above. Each stays null until first shown, and
        /// ownSkillCanvas is set back to null when its canvas is destroyed.
        /// </summary>
        private SkillGunListCanvas ownSkillCanvas;

        private OptionCanvas optionCanvas;

        private LevelUpCanvas levelUpCanvas;

        private UIHeroine uiHeroine;
        private BattleRoomEndCanvas battleRoomEndCanvas;

        private GameObject luckyCanvas;
        private GameObject enemyIncDecCanvas;

        /// <summary>
        /// Restores the luck canvas and the enemy-count canvas when the current stage status
        /// already has those counts, so they appear without a new event. This step reads
        /// StageStatus.Current, PlayingManager and SaveManager, so all three must be available
        /// here.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            SetVisiblePlayTime();

            if (StageStatus.Current.luckUpCount > 0)
                ShowLuckyCanvas();
            if (StageStatus.Current.enemyIncreaseCount > 0 || StageStatus.Current.enemyReduceCount > 0)
                ShowEnemyIncDecCanvas();
        }

        public void OnTrigger(SystemEventData eventData)
        {
            switch (eventData.eventType)
            {
                case SystemEventTypes.PauseStart:   // ポーズメニュー
                    pauseMenu.gameObject.SetActive(true);
                    pauseMenu.Activate();
                    break;
                case SystemEventTypes.OptionStart:  // オプション
                    ShowOption();
                    break;
                case SystemEventTypes.DungeonInit:
                    Instantiate(mapCanvasPrefab, transform).Init();
                    break;
                case SystemEventTypes.OwnSkillStart:    // オーナースキル一覧スタート
                    ShowOwnSkill();
                    break;
                // Needs an OwnSkillStart event first, because ownSkillCanvas is otherwise null
                // here. Clearing the field lets the next start build a fresh canvas.
                case SystemEventTypes.OwnSkillEnd:
                    Destroy(ownSkillCanvas.gameObject);
                    ownSkillCanvas = null;
                    break;
                // Hides every direct child except the HUD, then clears the input manager's UI
                // stack.
                case SystemEventTypes.PlayerDead:   // Player死
                    DisableExceptHUD();
                    // タイトルへ強制。
                    SingletonMonoBehaviour<InputManager>.Inst.ClearUIStack();
                    break;
                case SystemEventTypes.GameOver:
                    hud.SetActive(false);
                    break;
                case SystemEventTypes.OptionEnd:
                    SetVisiblePlayTime();
                    break;
                // eventData.data must be a List<Enemy>, because any other payload throws on the
                // cast. Each event builds a new boss HP canvas under the HUD, so it stays visible
                // after DisableExceptHUD.
                case SystemEventTypes.BossStart:
                    // ボスのステータスを反映
                    BossHpCanvas bossHpCanvas = Instantiate(bossHpCanvasPrefab, hud.transform);
                    var list = (List<Enemy>)eventData.data;
                    bossHpCanvas.Init(list);
                    break;
                // Built at most once while the instance exists. Unity's null check also treats a
                // destroyed canvas as null, so a later event rebuilds it.
                case SystemEventTypes.BattleRoomEnd:
                    if (battleRoomEndCanvas == null)
                        battleRoomEndCanvas = Instantiate(battleRoomEndCanvasPrefab, hud.transform);
                    break;
            }
        }

        /// <summary>
        /// The static mode flags are set before the canvas is created and activated, so the new
        /// instance sees owner-skill mode.
        /// </summary>
        private void ShowOwnSkill()
        {
            SkillGunListCanvas.IsSkillMode = true;
            SkillGunListCanvas.IsOwnSkillMode = true;
            ownSkillCanvas = Instantiate(ownSkillCanvasPrefab, transform);
            ownSkillCanvas.Activate();
        }

        /// <summary>
        /// Built from the OptionCanvas asset that GameManager.LoadCommonAssets loads, so that load
        /// must have happened first. Later calls reactivate the cached instance.
        /// </summary>
        private void ShowOption()
        {
            if (optionCanvas == null)
                // オプションキャンバスはGameManagerでロードしているので、AssetManagerから持ってくる
                optionCanvas = Instantiate(AssetManager.Get<GameObject>("OptionCanvas").GetComponent<OptionCanvas>(), transform);
            optionCanvas.gameObject.SetActive(true);
            optionCanvas.Activate();
        }

        /// <summary>
        /// Reuses one LevelUpCanvas and reactivates it on each call. When isDead is true, SetDead
        /// runs before Activate, and the instance is returned to the caller.
        /// </summary>
        public LevelUpCanvas ShowLevelUp(bool isDead)
        {
            if (levelUpCanvas == null)
                levelUpCanvas = Instantiate(levelUpCanvasPrefab, transform);

            levelUpCanvas.gameObject.SetActive(true);

            if (isDead)
                levelUpCanvas.SetDead();

            levelUpCanvas.Activate();
            return levelUpCanvas;
        }

        public void ShowOperationText(string text)
        {
            operationTextCanvas.ShowText(text);
        }

        public void HideOperationText()
        {
            operationTextCanvas.Hide();
        }

        /// <summary>
        /// Created on first request and reactivated on every call, so callers always get an active
        /// instance.
        /// </summary>
        public UIHeroine GetUIHeroine()
        {
            if (uiHeroine == null)
            {
                uiHeroine = Instantiate(uiHeroinePrefab, transform);
            }
            uiHeroine.gameObject.SetActive(true);
            return uiHeroine;
        }

        /// <summary>
        /// PlayTimeのVisibleをSaveDataに合わせて変更する。
        /// </summary>
        private void SetVisiblePlayTime()
        {
            // Visible only outside the Home stage and when the saved isShowPlaytime flag is on.
            // OptionEnd calls this again, so a changed setting takes effect once the options
            // close.
            playTimeCanvas.gameObject.SetActive(SingletonMonoBehaviour<PlayingManager>.Inst.Type != StageTypes.Home && SaveManager.Inst.Global.isShowPlaytime);
        }

        /// <summary>
        /// Walks only the direct children of this transform, so canvases under hud, such as the
        /// boss HP and lucky canvases, stay active.
        /// </summary>
        public void DisableExceptHUD()
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject != hud)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        public void ToggleHUD(bool toggle)
        {
            hud.SetActive(toggle);
        }

        public Transform GetHUD()
        {
            return hud.transform;
        }

        public void PlaySpeedLine(float duration, float maxAlpha, Color color)
        {
            speedLine.Play(duration, maxAlpha, color);
        }

        public void StopSpeedLine()
        {
            speedLine.Stop();
        }

        public TimeCanvas GetPlayTimeCanvas()
        {
            return playTimeCanvas;
        }

        /// <summary>
        /// This method and ShowEnemyIncDecCanvas each keep one instance, so repeated calls do
        /// nothing while it exists.
        /// </summary>
        public void ShowLuckyCanvas()
        {
            if (luckyCanvas != null)
                return;

            luckyCanvas = Instantiate(LuckyCanvasPrefab, hud.transform);
        }

        public void ShowEnemyIncDecCanvas()
        {
            if (enemyIncDecCanvas != null)
                return;

            enemyIncDecCanvas = Instantiate(enemyIncDecCanvasPrefab, hud.transform);
        }

        /// <summary>
        /// Unlike the BattleRoomEnd event, this does not store the instance, so each call adds
        /// another canvas.
        /// </summary>
        public void ForceShowDestroy()
        {
            Instantiate(battleRoomEndCanvasPrefab, hud.transform);
        }

        /// <summary>
        /// A disabled manager receives no system events.
        /// </summary>
        protected void OnEnable()
        {
            KdSubject.AddListener<SystemEventData>(this);
        }

        protected void OnDisable()
        {
            KdSubject.RemoveListener<SystemEventData>(this);
        }
    }
}
