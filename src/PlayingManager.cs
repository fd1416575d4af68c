/*
 * Runs one play session of a stage. Awake chooses which assets to request for the current stage
 * type, waits until AssetManager reports that everything is loaded, then OnLoad spawns the player,
 * camera, GUI and stage content and sends PlayStart through KdSubject. For dungeon stages,
 * MakeDungeon builds an inactive room instance for each grid cell of MapData, and Move switches
 * the active room. Update does nothing until loading finishes; after that it handles the pause
 * input and adds up play time. The class also listens for system events to end a pause or show the
 * game-over screen, and it releases stage assets when disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;

namespace Alvimex
{
	// Awakeでの初期化が他スクリプトのAwakeより優先になるように変更
	[DefaultExecutionOrder(-2)]
	public class PlayingManager : SingletonMonoBehaviour<PlayingManager>, IObserver<SystemEventData>
	{
		/// <summary>
		/// OnLoad destroys this loading object, when one is assigned, once the core objects have
		/// been spawned.
		/// </summary>
		[SerializeField] private GameObject loading;
		/// <summary>
		/// MakeEntrance builds this and every room Init call receives it, so MakeEntrance has to
		/// run before any room is created.
		/// </summary>
		protected EntranceAsset entranceAsset;

		public Player Player { get; private set; }
		public StageTypes Type { get; private set; }
		/// <summary>
		/// Move and EnterDungeon keep this equal to CurrentRoomData.instance, while VrBoss stages
		/// set it directly to the spawned boss room.
		/// </summary>
		public RoomBase Room { get; set; }
		private NavMeshPath navMeshPath;
		public bool IsPlayerInvisible { get; set; }
		public bool IsCountPlayTime { get; set; } = true;

		/// <summary>
		/// The pause input sets this and only a PauseEnd event clears it, so further pause presses
		/// are ignored until then.
		/// </summary>
		private bool isPausing;
		/// <summary>
		/// LoadStageAsset chooses this key for the main stage asset and OnLoad uses it again to
		/// fetch what was loaded; for dungeons it is the dungeon data key.
		/// </summary>
		private string stageKey;
		private bool isLoaded;

		public MapData MapData { get; private set; }
		public RoomData CurrentRoomData { get; private set; }
		public DungeonScriptableObject DungeonAsset { get; set; }
		public EnemyScriptableObject EnemySO { get; protected set; }

		public NavMeshPath NavMeshPath
		{
			get
			{
				if (navMeshPath == null)
				{
					navMeshPath = new NavMeshPath();
				}
				return navMeshPath;
			}
			private set => navMeshPath = value;
		}

		protected override void Awake()
		{
			base.Awake();
			StartCoroutine(LoadAssets());
		}

		private IEnumerator LoadAssets()
		{
			Type = GameManager.Inst.StageType;

			// A new stage status is created when there is none or when entering Home, so dungeon
			// progress does not carry into the hub.
			if (StageStatus.Current == null || Type == StageTypes.Home)
			{
				SaveManager.Inst.Game.stageStatus = new StageStatus();
			}

			LoadStageAsset();
			// OnLoad calls AssetManager.Get, so it must wait until every pending load has
			// finished.
			yield return new WaitUntil(() => AssetManager.IsAllLoaded());
			OnLoad();
		}

		protected virtual void LoadStageAsset()
		{
			if (Type == StageTypes.None)
			{
				return;
			}

			// Dungeon keys end with the stage progress number, so progress 2 requests
			// DungeonScriptableObject2 and EnemyScriptableObject2. This branch returns early and
			// skips the generic prefab load below.
			if (Type == StageTypes.Dungeon || Type == StageTypes.LastBossRoad)
			{
				string progress = StageStatus.Current.stageProgress.ToString();

				stageKey = nameof(DungeonScriptableObject) + progress;
				AssetManager.Load<DungeonScriptableObject>(stageKey);
				AssetManager.Load<EnemyScriptableObject>(nameof(EnemyScriptableObject) + progress);

				AssetManager.Load<GameObject>("BossRoom" + GameManager.Inst.StageNo);
				return;
			}
			else if (Type == StageTypes.VrBoss)
			{
				SetVrBossStageKey();
				AssetManager.Load<VRBattleScriptableObject>(nameof(VRBattleScriptableObject));
			}
			else
			{
				if (Type == StageTypes.MidPoint)
				{
					AssetManager.Load<GameObject>("Elevator" + StageStatus.Current.stageProgress);
				}
				// Other stage types use the enum name as the prefab key; MidPoint also loads an
				// elevator keyed by progress.
				stageKey = Type.ToString();
			}

			AssetManager.Load<GameObject>(stageKey);

			if (IsProlog())
			{
				AssetManager.Load<GameObject>("Prolog");
			}

			if (IsBeforeVRRepaired())
			{
				AssetManager.Load<GameObject>("BeforeVRRepaired");
			}

			// The FinalCut key is replaced after its own prefab has been requested, so OnLoad
			// instantiates the prefab stored under the new key.
			if (Type == StageTypes.FinalCut)
			{
				stageKey = "BossRoom5";
				AssetManager.Load<GameObject>(stageKey);
			}
		}

		private void SetVrBossStageKey()
		{
			// Stage 0 with the strong battle type uses the LastBossRoad prefab. Stage numbers of
			// 20 and above use the control-area battle room, and OnLoad passes StageNo - 20 as its
			// index, so 23 gives 3.
			if (GameManager.Inst.StageNo == 0 && GameManager.Inst.VirtualBossBattleType == VirtualBossBattleType.Strong)
			{
				stageKey = nameof(LastBossRoad);
			}
			else if (GameManager.Inst.StageNo >= 20)
			{
				stageKey = nameof(ControlAreaBattleRoom);
			}
			else
			{
				stageKey = "BossRoom" + GameManager.Inst.StageNo;
			}
		}

		protected virtual void Update()
		{
			if (!isLoaded)
			{
				return;
			}

			// Pause starts only when no screen transition is running and the pause action is
			// enabled and was pressed this frame.
			if (!isPausing && !TransitionManager.Inst.IsTransition && InputManager.Inst.Pause.WasPressedThisFrameAndEnabled())
			{
				isPausing = true;
				KdSubject.Trigger(new SystemEventData(SystemEventTypes.PauseStart));
			}

			if (StageStatus.Current != null)
			{
				if (IsCountPlayTime && !isPausing)
				{
					// Unscaled delta is used so that timescale changes do not alter the count;
					// stage time stops while paused.
					StageStatus.Current.PlayTime += Time.unscaledDeltaTime;
				}
			}
			// The save-wide total keeps growing even while paused or while stage counting is off.
			SaveManager.Inst.Game.PlayTime += Time.unscaledDeltaTime;
		}

		protected virtual void OnLoad()
		{
			TransitionManager.Inst.FinishLoad();

			// Player status is reset at home or when none exists, matching the stage status reset
			// in LoadAssets.
			if (PlayerStatus.Current == null || GameManager.Inst.IsHome())
			{
				SaveManager.Inst.Game.playerStatus = new PlayerStatus();
				PlayerStatus.Current.Init();
			}

			Player = Instantiate(AssetManager.Get<GameObject>("Player")).GetComponent<Player>();

			Instantiate(AssetManager.Get<GameObject>("Camera"));
			Instantiate(AssetManager.Get<GameObject>("GUI"));
			Instantiate(AssetManager.Get<GameObject>("DropItemSpawner"));

			ResetRandoms();

			if (loading != null)
			{
				Destroy(loading);
			}

			isLoaded = true;

			// PlayStart is sent before any stage rooms are built, so listeners cannot rely on Room
			// at this point.
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PlayStart));

			if (Type == StageTypes.Dungeon || Type == StageTypes.LastBossRoad)
			{
				EnemySO = AssetManager.Get<EnemyScriptableObject>(nameof(EnemyScriptableObject) + StageStatus.Current.stageProgress);
				DungeonAsset = AssetManager.Get<DungeonScriptableObject>(stageKey);
				MakeEntrance(DungeonAsset.entrance);

				if (StageStatus.Current.IsArena())
				{
					EnterArena();
				}
				else if (StageStatus.Current.IsControlArea())
				{
					EnterControlArea();
				}
				else
				{
					MakeDungeon();
					EnterDungeon();
				}

				// At progress 0 the dungeon music starts after a 0.5 second delay instead of at
				// once.
				if (StageStatus.Current.stageProgress == 0)
				{
					this.InvokeDelayTime(0.5f, () =>
					{
						SoundManager.Inst.PlayBGM(DungeonAsset.bgm, 0f);
					});
				}
				else
				{
					SoundManager.Inst.PlayBGM(DungeonAsset.bgm, 0f);
				}

				SetVolumeProfile();
			}
			else if (Type == StageTypes.VrBoss)
			{
				VRBattleScriptableObject vrBattleScriptableObject = AssetManager.Get<VRBattleScriptableObject>(nameof(VRBattleScriptableObject));
				MakeEntrance(vrBattleScriptableObject.GetEntrance());

				// Boss rooms and control-area battle rooms share this path; the component found on
				// the spawned prefab decides which Init is called.
				Room = Instantiate(AssetManager.Get<GameObject>(stageKey), transform).GetComponent<RoomBase>();
				if (Room.TryGetComponent(out BossRoom bossRoom))
				{
					bossRoom.Init(new RoomData(bossRoom), entranceAsset);
				}
				else
				{
					Room.GetComponent<ControlAreaBattleRoom>().Init(GameManager.Inst.StageNo - 20, new RoomData(Room.GetComponent<ControlAreaBattleRoom>()), entranceAsset, new ControlAreaRoomData());
				}
			}
			else if (!string.IsNullOrEmpty(stageKey))
			{
				Instantiate(AssetManager.Get<GameObject>(stageKey), transform);
			}
		}

		private void MakeDungeon()
		{
			// MakeRoom passes this copy to PopRandom, which leaves DungeonAsset.battleRooms itself
			// untouched by those calls.
			List<StageRoom> battleRooms = new List<StageRoom>(DungeonAsset.battleRooms);
			MakeMapData();
			// Every cell of the 2D grid is visited; MakeRoom returns early for null cells.
			for (int i = 0; i < MapData.rooms.GetLength(0); i++)
			{
				for (int j = 0; j < MapData.rooms.GetLength(1); j++)
				{
					MakeRoom(MapData.rooms[i, j], battleRooms);
				}
			}
		}

		// フィールドデータの作成
		private void MakeMapData()
		{
			if (Type == StageTypes.LastBossRoad)
			{
				MapData = new MapData();
				return;
			}
			// LastBossRoad uses the parameterless MapData. Other dungeons pass battleRoomMax and
			// the result of TryEventRoomExist.
			MapData = new MapData(Consts.battleRoomMax, StageStatus.Current.TryEventRoomExist());
		}

		/// <summary>
		/// 出入り口の作成
		/// </summary>
		protected Entrance[] MakeEntrance(Entrance entrance)
		{
			// Control areas get six entrances and other stages four. Indices 0 to 3 use their own
			// index as direction, while indices 4 and 5 reuse directions 1 and 3.
			Entrance[] instEntrance = new Entrance[StageStatus.Current.IsControlArea() ? 6 : 4];

			for (int i = 0; i < instEntrance.Length; i++)
			{
				instEntrance[i] = Instantiate(entrance, transform);
				if (i == 4)
				{
					instEntrance[i].SetDir(1);
				}
				else if (i == 5)
				{
					instEntrance[i].SetDir(3);
				}
				else
				{
					instEntrance[i].SetDir(i);
				}
			}

			entranceAsset = new EntranceAsset(DungeonAsset, instEntrance);

			return instEntrance;
		}

		private void MakeRoom(RoomData roomData, List<StageRoom> battleRooms)
		{
			if (roomData == null)
			{
				return;
			}

			StageRoom instRoom;

			// 部屋の作成
			if (roomData.type == RoomType.Boss)
			{
				instRoom = MakeBossRoom();
			}
			else if (roomData.type == RoomType.Battle)
			{
				instRoom = Instantiate(battleRooms.PopRandom(), transform);
			}
			else
			{
				instRoom = Instantiate(DungeonAsset.GetRoomPrefab(roomData.type), transform);
			}

			instRoom.Init(roomData, entranceAsset);
			// Rooms start inactive; only EnterDungeon or Move switches on the room being entered.
			instRoom.gameObject.SetActive(false);
			// The instance is stored on the room data so that Move can activate it later.
			roomData.instance = instRoom;
		}

		private BossRoom MakeBossRoom()
		{
			return Instantiate(AssetManager.Get<GameObject>("BossRoom" + GameManager.Inst.StageNo), transform).GetComponent<BossRoom>();
		}

		private void EnterDungeon()
		{
			// スタート地点の獲得
			RoomData roomData = MapData.GetStart();
			roomData.instance.gameObject.SetActive(true);
			CurrentRoomData = roomData;
			Room = CurrentRoomData.instance;

			// An enterDir of -1 places the player at the room centre instead of at an entrance.
			if (DungeonAsset.enterDir != -1)
			{
				CurrentRoomData.instance.EnterFromEntrance(DungeonAsset.enterDir);
			}
			else
			{
				CurrentRoomData.instance.EnterCenter();
			}

			if (StageStatus.Current.stageProgress == 0)
			{
				OnEnterFirstDungeon();
			}

			if (Type != StageTypes.LastBossRoad)
			{
				KdSubject.Trigger(new SystemEventData(SystemEventTypes.DungeonInit));
			}
		}

		private void OnEnterFirstDungeon()
		{
			// The flag is copied into the stage status and then cleared in the save data, so it
			// carries only into the first floor entered after it was set.
			StageStatus.Current.isPreviousShopChanDead = SaveManager.Inst.Game.isPreviousShopChanDead;
			SaveManager.Inst.Game.isPreviousShopChanDead = false;
		}

		private void EnterArena()
		{
			ArenaController arena = Instantiate(DungeonAsset.extraAsset, transform).GetComponent<ArenaController>();
			arena.Init(entranceAsset, MakeBossRoom());
		}

		private void EnterControlArea()
		{
			ControlAreaController controlArea = Instantiate(DungeonAsset.extraAsset, transform).GetComponent<ControlAreaController>();
			controlArea.Init(entranceAsset, MakeBossRoom());
		}

		public void Move(int dir)
		{
			Move(CurrentRoomData.neighbors[dir]);
		}

		public void Move(RoomData toRoomData, bool isCenter = false)
		{
			CurrentRoomData.instance.Exit(toRoomData);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.ExitRoom));

			// The entry direction is computed before CurrentRoomData changes, because it needs
			// both rooms.
			int dir = toRoomData.From(CurrentRoomData);

			// Pooled objects other than items are despawned before the old room is hidden.
			Pool.DespawnAllExceptItem();
			Room.gameObject.SetActive(false);
			CurrentRoomData = toRoomData;
			Room = CurrentRoomData.instance;
			CurrentRoomData.instance.gameObject.SetActive(true);

			// All rooms share the same entrances, so they are reopened on every move.
			foreach (Entrance e in entranceAsset.entrances)
			{
				e.OpenSoon();
			}

			if (isCenter)
			{
				CurrentRoomData.instance.EnterCenter();
			}
			else
			{
				CurrentRoomData.instance.EnterFromEntrance(dir);
			}

			KdSubject.Trigger(new SystemEventData(SystemEventTypes.EnterRoom));
		}

		public void PlayBGM()
		{
			SoundManager.Inst.PlayBGM(DungeonAsset.bgm, 1f);
		}

		public void SetVolumeProfile()
		{
			VolumeManager.Inst.SetProfile(DungeonAsset.volumeProfile);
		}

		public void ResetRandoms()
		{
			SkillLoader.ResetRandom();
			GunLoader.ResetRandom();
		}

		public bool IsProlog()
		{
			return GameManager.Inst.StageType == StageTypes.Home && SaveManager.Inst.Game.PlayCount == 0;
		}

		public bool IsBeforeVRRepaired()
		{
			return GameManager.Inst.StageType == StageTypes.Home && SaveManager.Inst.Game.PlayCount >= 1 && SaveManager.Inst.Game.bossPlayData.GetMeetBossCount() == 0;
		}

		public bool IsVSShopChanRoom()
		{
			return Room is LastBossRoad && StageStatus.Current.isShopChanDead;
		}

		public virtual void OnTrigger(SystemEventData eventData)
		{
			if (eventData.eventType == SystemEventTypes.PauseEnd)
			{
				isPausing = false;
			}
			else if (eventData.eventType == SystemEventTypes.GameOver)
			{
				Instantiate(AssetManager.Get<GameObject>("GameOver"), transform);
				Room.gameObject.SetActive(false);
			}
		}

		protected virtual void OnEnable()
		{
			// Listener registration follows the enable state, so events arrive only while this
			// object is active.
			KdSubject.AddListener(this);
		}

		protected virtual void OnDisable()
		{
			KdSubject.RemoveListener(this);

			if (SoundManager.Exist())
			{
				SoundManager.Inst.ClearBGMTimes();
			}

			// Stage-specific assets are unloaded, then unused resources and garbage are collected
			// when the session ends.
			AssetManager.Unload("FinalCut");
			AssetManager.Unload("Prolog");
			AssetManager.Unload("BeforeVRRepaired");

			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
	}
}
