using UnityEngine;
using UnityEngine.Rendering;

namespace Alvimex
{
    /// <summary>
    /// The home Home
    /// </summary>
    public class Home : RoomBase
    {
        // Portal for dungeon
        public Portal portal;

        // need to turnoff Lights for performance
        public GameObject lights;

        // need to start bgm
        [SerializeField] private AudioClip bgm;

        // 部屋入室時の始点
        [SerializeField] private Transform startPoint;

        // チュートリアル時の始点
        [SerializeField] private Transform practicePoint;

        // プロローグ以降で表示する物
        [SerializeField] private GameObject afterProlog;

        // VR修復後に表示するもの
        [SerializeField] private GameObject afterVRRepaired;

        // VR修理前のとき入れないエリア
        [SerializeField] private float beforeRepairedMinX;


        /// <summary>
        /// gameover recovery tweak component(only works when gameover state)
        /// </summary>
        [Header("GameOver")]
        [SerializeField] private GameObject gameOverRecovery;


        /// <summary>
        /// VR symbol objects set on scene
        /// </summary>
        [Header("VR")]
        [SerializeField] private BossBattleSymbol[] symbols;

        /// <summary>
        /// Guns for practice
        /// </summary>
        [Header("Practice")]
        [SerializeField] [VectorXZ] private DropGun[] guns;
        [SerializeField] private AudioClip gunShowClip;
        [SerializeField] private GameObject gunSpawnEffect;

        /// <summary>
        /// Circle Area for Practice
        /// </summary>
        [SerializeField] private PracticeCanvas practiceCanvas;

        /// <summary>
        /// target objects to play practice
        /// </summary>
        [SerializeField] private GameObject practiceObj;
        [SerializeField] private float practiceObjActiveX;

        /// <summary>
        /// Areas range for Practice
        /// </summary>
        [SerializeField] [VectorXZ] private Vector3 practiceMinCorner;

        /// <summary>
        /// objects related VR
        /// </summary>
        [SerializeField] private GameObject vrRoomObj;
        [SerializeField] private float vrEnterX = -15;
        [SerializeField] private float vrMinZ = -26;
        private bool isSpawnedGun;
        private bool isInsideVR;

        // whether to Player in practice area or not
        private bool isInsidePractice;

        // Minimum Corner of Room.players can't exceed this value
        private Vector3 defaultMinCorner;

        /// <summary>
        /// Runs before any Start in the scene, so the room link and the cached default corner exist
        /// before practice or VR code reads them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // link Room
            PlayingManager.Inst.Room = this;

            // cache default program values
            defaultMinCorner = minCorner;


            // the following setting that is set according to the progress of the game
            afterProlog.SetActive(!PlayingManager.Inst.IsProlog());
            // Hidden during the prologue; shown from then on.
            vrRoomObj.SetActive(!PlayingManager.Inst.IsProlog());
        }

        void Start()
        {
            // bgm
            SoundManager.Inst.PlayBGM(bgm);

            // volume
            SetVolume();

            // whether boss defeated or not
            SetVRSymbols();

            // player location
            if (GameManager.Inst.IsGameOvered)
            {
                // recovery sequence after game over
                gameOverRecovery.SetActive(true);
            }
            else if (GameManager.Inst.IsVirtualBossBattle())
            {
                // after playing VR
                int index;

                // Stages 20 and above have one symbol each, stored from slot 11: stage 20 gives
                // 11, stage 23 gives 14, matching SetVRSymbols.
                if (GameManager.Inst.StageNo >= 20)
                {
                    index = 11 + GameManager.Inst.StageNo - 20;
                }
                else
                {
                    // Stages below 20 have a normal and a strong symbol side by side: stage 2
                    // strong gives 2*2+1 = 5.
                    index = GameManager.Inst.StageNo * 2 + (GameManager.Inst.VirtualBossBattleType == VirtualBossBattleType.Strong ? 1 : 0);
                }
                // Cleared after the index is read, since the strong flag feeds the index above; a
                // later entry into the room then takes another branch.
                GameManager.Inst.VirtualBossBattleType = VirtualBossBattleType.None;

                // Places the player one unit in front of the symbol of the boss just fought.
                player.Move(symbols[index].transform.position - Vector3.forward * 1f);
            }
            else if (PlayingManager.Inst.IsProlog())
            {
                Instantiate(AssetManager.Get<GameObject>("Prolog"), transform);

                // The prologue starts inside the practice area with the guns hidden; EnterPractice
                // skips ShowGun while in the prologue.
                player.Move(practicePoint.position);

                foreach (var gun in guns)
                {
                    gun.gameObject.SetActive(false);
                }

                EnterPractice();
            }
            else
            {
                // general case
                player.Move(startPoint.position);
            }

            // After the prologue the flag is forced true so LeavePractice does not return early
            // and really restores bounds, the canvas and the attack lock.
            if (!PlayingManager.Inst.IsProlog())
            {
                // AFTR PROLOGUE
                isInsidePractice = true;
                LeavePractice();

                if (PlayingManager.Inst.IsBeforeVRRepaired())
                {
                    // Both current and default corners move, so later restores from
                    // defaultMinCorner keep the player out of the unrepaired area too.
                    minCorner.x = defaultMinCorner.x = beforeRepairedMinX;
                    Instantiate(AssetManager.Get<GameObject>("BeforeVRRepaired"), transform);
                }
                else
                {
                    afterVRRepaired.SetActive(true);
                }
            }
        }

        void Update()
        {
            // first HP is 0 at the first time
            if (PlayerStatus.Current.revivableHp == 0)
            {
                // A revivable HP of 0 is read as not yet set and refilled every frame it is 0.
                PlayerStatus.Current.revivableHp = Consts.homeRevivableHp;
            }

            // practice objects
            if (player.transform.position.x > practiceObjActiveX && !practiceObj.activeSelf)
            {
                // Only ever switched on here, never off.
                practiceObj.SetActive(true);
            }

            // judge VR Entrance
            CheckVREnter();
        }

        /// <summary>
        /// When player goes into the area of practice
        /// </summary>
        public void EnterPractice()
        {
            // Guards against repeated trigger hits; the matching flag in LeavePractice keeps enter
            // and leave strictly alternating.
            if (isInsidePractice) return;
            isInsidePractice = true;

            // Replaces the whole corner, not just one axis, while the player is in the practice
            // area.
            minCorner = practiceMinCorner;
            practiceObj.SetActive(true);

            practiceCanvas.Enter();

            // enable attack
            InputManager.Inst.ToggleAttack(true);
            // A dead player is given the equip constraint change before guns can be picked up.
            if (player.IsDead())
            {
                // Make sure to switch to a gun when picking up the gun
                player.Gun.ToggleEquipGunConstraint(false);
            }

            // Guns appear only after the prologue, and ShowGun itself runs only once.
            if (!PlayingManager.Inst.IsProlog())
            {
                ShowGun();
            }
        }

        /// <summary>
        /// When Player leaves the area of practice
        /// </summary>
        public void LeavePractice()
        {
            if (isInsidePractice == false) return;
            isInsidePractice = false;
            // Restores the whole default corner, which also drops any z limit set by CheckVREnter.
            minCorner = defaultMinCorner;

            // aim init
            player.Aim.ResetTarget();

            practiceCanvas.Leave();

            // lock gun
            InputManager.Inst.ToggleAttack(false);
        }

        /// <summary>
        /// judge VR entrance
        /// VRエリアの進入情報を切り替える
        /// </summary>
        private void CheckVREnter()
        {
            // Enter and leave happen only when x crosses vrEnterX, so minCorner.z is written once
            // per crossing, not every frame.
            if (isInsideVR && player.transform.position.x > vrEnterX)
            {
                //退出
                isInsideVR = false;
                minCorner.z = defaultMinCorner.z;
            }
            else if (!isInsideVR && player.transform.position.x < vrEnterX)
            {
                // 進入
                isInsideVR = true;
                minCorner.z = vrMinZ;
            }
        }

        /// <summary>
        /// Lights up the symbol corresponding to the vanquished VR
        /// </summary>
        private void SetVRSymbols()
        {
            // Symbol lit state follows the met-boss flags. Slots 0 to 10 pair a stage with a
            // normal and a strong symbol; slots 11 to 14 map stages 20 to 23. Start relies on this
            // layout when choosing a symbol index.
            BossFlags g = SaveManager.Inst.Game.bossPlayData.meet;

            symbols[0].Init(0, false, g.HasFlag(BossFlags.Kani));
            symbols[1].Init(0, true, g.HasFlag(BossFlags.Kani2));
            symbols[2].Init(1, false, g.HasFlag(BossFlags.Thunder));
            symbols[3].Init(1, true, g.HasFlag(BossFlags.Thunder2));
            symbols[4].Init(2, false, g.HasFlag(BossFlags.Animal));
            symbols[5].Init(2, true, g.HasFlag(BossFlags.Animal2));
            symbols[6].Init(3, false, g.HasFlag(BossFlags.Twins));
            symbols[7].Init(3, true, g.HasFlag(BossFlags.Twins2));
            symbols[8].Init(4, false, g.HasFlag(BossFlags.Car));
            symbols[9].Init(4, true, g.HasFlag(BossFlags.Car2));
            symbols[10].Init(5, false, g.HasFlag(BossFlags.Last));
            symbols[11].Init(20, false, g.HasFlag(BossFlags.HighIdol));
            symbols[12].Init(21, false, g.HasFlag(BossFlags.HighMagician));
            symbols[13].Init(22, false, g.HasFlag(BossFlags.HighJump));
            symbols[14].Init(23, false, g.HasFlag(BossFlags.HighSummoner));
        }

        /// <summary>
        /// set volume
        /// </summary>
        public void SetVolume()
        {
            VolumeManager.Inst.SetProfile(volumeProfile);
        }

        /// <summary>
        /// Appears a gun to play practice
        /// 設置位置のため入った時点では表示しない
        /// </summary>
        public void ShowGun()
        {
            // Runs once per room instance; entering practice again does not spawn more guns.
            if (isSpawnedGun) return;

            isSpawnedGun = true;

            SoundManager.Inst.PlayOneShot(gunShowClip);

            for (int i = 0; i < guns.Length; i++)
            {
                guns[i].gameObject.SetActive(true);

                // assign a gun type to each slot
                var itemId = i == 0 ? GunIds.Handgun : (i == 1 ? GunIds.Shotgun : GunIds.RocketLauncher);
                guns[i].Init(itemId);
                Instantiate(gunSpawnEffect, guns[i].transform.position, Quaternion.identity);
            }
        }

        /// <summary>
        /// Resets the game save data whenever this room is disabled, including when the scene
        /// unloads.
        /// </summary>
        void OnDisable()
        {
            // clear
            SaveManager.Inst.Game.Reset();
        }
    }
}
