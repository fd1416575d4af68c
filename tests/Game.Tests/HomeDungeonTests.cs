/*
 * Drives the game through its scenes with hand-built prefabs in place of the project's assets.
 * Prepare registers the player, home, dungeon table, boss room, GUI, drop spawner and camera under
 * the keys the game loads, seeds save slot 0 and boots Title; LoadStage then opens the Stage
 * scene. EnterDungeon chains these with the Home portal and waits until a dungeon room is current.
 * Most tests check state kept on the singletons (PlayingManager, SaveManager, GameManager,
 * PlayerStatus, StageStatus) after stepping frames. The map-rule test instead builds MapData
 * directly for twenty seeds and walks its neighbour links to check the layout rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvimex;
using Cinemachine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Game.Tests
{
	/// <summary>
	/// Jobs 9-14: difficulty, Home hub, practice area, dungeon start, dungeon map and moves, map
	/// jump. The Stage scene and its prefabs are not written, so the tests build the minimum a
	/// scene/prefab would hold and hand them to the engine stand-in.
	/// </summary>
	public class HomeDungeonTests : GameTest
	{
		// ---- shared setup -------------------------------------------------------------------

		/// <summary>Player, home, dungeon, camera rig and the Stage scene (PlayingManager only).</summary>
		void Prepare(int playCount = 1, StageTypes type = StageTypes.Home)
		{
			// Asset unloads the key before registering it, so the fresh prefab made for this test
			// replaces anything an earlier load cached under the same key.
			Asset("Player", WalkingPlayerPrefab());
			Asset("Home", HomePrefab());
			// The dungeon and boss-room keys end in 0, in line with StageNo being set to 0 at the
			// end of Prepare.
			Asset("DungeonScriptableObject0", DungeonAsset());
			Asset("BossRoom0", Room<BossRoom>("BossRoom0").gameObject);
			Asset("GUI", GuiPrefab());
			Asset("DropItemSpawner", Resources.CreatePrefab("DropItemSpawner", typeof(DropItemSpawner)));
			Asset("Camera", CameraPrefab());
			// With this builder, loading "Stage" makes a scene holding only a PlayingManager
			// object; nothing else in that scene is built here.
			SceneManager.RegisterScene("Stage", () => new GameObject("PlayingManager").AddComponent<PlayingManager>());

			// A new GameData replaces slot 0, so PlayCount is the only carried-over choice: 0
			// gives the prologue Home (Job10), 1 the ordinary Home (Job11).
			var game = new GameData();
			game.PlayCount = playCount;
			SaveManager.Inst.data.games[0] = game;
			SaveManager.Inst.data.Validate();
			SaveManager.Inst.SetSaveIndex(0);
			// Boot loads Title and waits for the common assets, so it must follow the asset and
			// save setup above.
			Boot();
			// These are set after Boot and are what LoadStage runs with; every test that loads
			// with the default casts the room to Home.
			GameManager.Inst.StageType = type;
			GameManager.Inst.StageNo = 0;
		}

		/// <summary>The Home room as its prefab would hold it: points, areas, symbols, practice guns.</summary>
		static GameObject HomePrefab()
		{
			var root = Resources.CreatePrefab("Home");
			var home = root.AddComponent<Home>();
			// The loaded Home overwrites minCorner: the tests read -5 or 10 for its x afterwards,
			// never -30.
			home.minCorner = new Vector3(-30, 0, -20);
			home.maxCorner = new Vector3(30, 0, 20);
			Set(home, "volumeProfile", ScriptableObject.CreateInstance<UnityEngine.Rendering.VolumeProfile>());
			Set(home, "startPoint", Child(root, "Start").transform);
			Child(root, "Start").transform.position = new Vector3(5, 0, 0);
			var practicePoint = Child(root, "PracticePoint").transform;
			// The prologue places the player here; Job10 checks x = 20.
			practicePoint.position = new Vector3(20, 0, 0);
			Set(home, "practicePoint", practicePoint);
			// These five children are later looked up by name; afterProlog and vrRoomObj start
			// active, and Job10 checks that the prologue load hides them.
			foreach (var f in new[] { "afterProlog", "afterVRRepaired", "gameOverRecovery", "practiceObj", "vrRoomObj" })
				Set(home, f, Child(root, f));
			root.transform.Find("afterVRRepaired").gameObject.SetActive(false);
			root.transform.Find("gameOverRecovery").gameObject.SetActive(false);
			root.transform.Find("practiceObj").gameObject.SetActive(false);
			Set(home, "practiceObjActiveX", 15f);
			// Job11 expects minCorner.x to be 10 inside the practice area (this corner) and -5
			// outside it (beforeRepairedMinX below).
			Set(home, "practiceMinCorner", new Vector3(10, 0, -20));
			Set(home, "beforeRepairedMinX", -5f);
			Set(home, "gunSpawnEffect", Resources.CreatePrefab("GunSpawnEffect"));
			var canvas = Child(root, "PracticeCanvas");
			// The canvas starts hidden and transparent; Job10 expects it active in the prologue,
			// and Job11 expects alpha 1 on entering practice and the object inactive on leaving.
			canvas.SetActive(false);
			canvas.AddComponent<CanvasGroup>().alpha = 0f;
			Set(home, "practiceCanvas", canvas.AddComponent<PracticeCanvas>());

			// Fifteen symbols in a row at z = 10, one unit apart: i = 0 sits at x = -20, i = 14 at
			// x = -6.
			var symbols = new BossBattleSymbol[15];
			for (int i = 0; i < symbols.Length; i++)
			{
				var s = Child(root, "Symbol" + i);
				s.transform.position = new Vector3(-20 + i, 0, 10);
				symbols[i] = s.AddComponent<BossBattleSymbol>();
				Set(symbols[i], "cylinderSR", Child<SpriteRenderer>(s, "Cylinder"));
				Set(symbols[i], "charaSR", Child<SpriteRenderer>(s, "Chara"));
				Set(symbols[i], "bossSprites", new Sprite[12]);
				Set(symbols[i], "midBossSprites", new Sprite[4]);
				Set(symbols[i], "fukidashiPointYOffset", new float[10]);
				Set(symbols[i], "normalEffect", Child(s, "Normal"));
				Set(symbols[i], "strongEffect", Child(s, "Strong"));
				symbols[i].fukidashiPoint = Child<FukidashiPoint>(s, "Fukidashi");
			}
			Set(home, "symbols", symbols);

			// Three practice guns, all inactive at first; Job11 expects Gun1 to be shown as a
			// Shotgun once practice is entered.
			var guns = new DropGun[3];
			for (int i = 0; i < guns.Length; i++)
			{
				var g = Child(root, "Gun" + i);
				g.AddComponent<Rigidbody>();
				guns[i] = g.AddComponent<DropGun>();
				guns[i].skAnimation = Child<SkeletonAnimation>(g, "Skeleton");
				guns[i].skAnimation.gameObject.AddComponent<GunMaterialSetter>().gunMaterials = new GunMaterial[0];
				g.SetActive(false);
			}
			Set(home, "guns", guns);

			var portal = Child(root, "Portal").AddComponent<Portal>();
			Set(portal, "arrow", Child(portal.gameObject, "Arrow"));
			Set(portal, "jumpEffect", new EffectDefine());
			Set(portal, "underY", -3f);
			home.portal = portal;
			return root;
		}

		static T Room<T>(string name) where T : StageRoom
		{
			var room = Resources.CreatePrefab(name).AddComponent<T>();
			// Index 0 and 2 lie on opposite z sides and 1 and 3 on opposite x sides, so the
			// opposite of direction d is (d + 2) % 4, the rule Job13 checks for the door the
			// player enters by.
			room.entrancePoints = new[] { new Vector3(0, 0, 8), new Vector3(12, 0, 0), new Vector3(0, 0, -8), new Vector3(-12, 0, 0) };
			return room;
		}

		/// <summary>The stage-0 dungeon table: plain rooms of each kind and the shared door.</summary>
		static DungeonScriptableObject DungeonAsset()
		{
			var d = ScriptableObject.CreateInstance<DungeonScriptableObject>();
			// One battle prefab per battle slot, Battle0 upward; the map-rule test expects exactly
			// Consts.battleRoomMax battle rooms per map.
			d.battleRooms = Enumerable.Range(0, Consts.battleRoomMax).Select(i => Room<StageRoom>("Battle" + i)).ToArray();
			d.startRoom = Room<StageRoom>("Start");
			d.preBossRoom = Room<StageRoom>("PreBoss");
			d.shopRoom = Room<StageRoom>("Shop");
			d.gearRoom = Room<StageRoom>("Skill");
			d.gunRoom = Room<StageRoom>("Gun");
			d.eventRoom = Room<StageRoom>("Event");
			d.volumeProfile = ScriptableObject.CreateInstance<UnityEngine.Rendering.VolumeProfile>();

			// The entrance and its move collider refer to each other; Job13 and Job14 skip the
			// collider and call OnTriggerMoveCol on the entrance itself.
			var e = Resources.CreatePrefab("Entrance", typeof(Rigidbody));
			var entrance = e.AddComponent<Entrance>();
			Set(entrance, "onObject", Child(e, "On"));
			Set(entrance, "offObject", Child(e, "Off"));
			Set(entrance, "rigid", e.GetComponent<Rigidbody>());
			var door = Child<EntranceDoor>(e, "Door");
			Set(door, "doorSprite", Child<SpriteRenderer>(door.gameObject, "Sprite").transform);
			Set(door, "col", Child(door.gameObject, "Col"));
			Set(entrance, "door", door);
			var moveCol = Child<EntranceMoveCol>(e, "MoveCol");
			Set(moveCol, "entrance", entrance);
			Set(entrance, "moveCol", moveCol);
			d.entrance = entrance;
			return d;
		}

		static GameObject GuiPrefab()
		{
			var gui = Resources.CreatePrefab("GUI", typeof(GUIManager));
			var manager = gui.GetComponent<GUIManager>();
			Set(manager, "playTimeCanvas", Child<TimeCanvas>(gui, "PlayTime"));
			var fade = Child<Image>(gui, "ScreenEffect");
			Set(fade.gameObject.AddComponent<ScreenEffect>(), "image", fade);

			// Template for each map tile; Job14 finds the tile whose RoomData is the start room
			// and clicks its centre.
			var roomUI = Resources.CreatePrefab("RoomUI", typeof(RectTransform), typeof(CanvasGroup), typeof(RoomUI));
			var r = roomUI.GetComponent<RoomUI>();
			roomUI.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 30);
			foreach (var f in new[] { "icon", "background", "blur" })
				Set(r, f, Child<Image>(roomUI, f));
			Set(r, "aisle", Child<Aisle>(roomUI, "Aisle"));
			Set(r, "outline", Child<UISquareInline>(roomUI, "Outline"));
			Set(r, "iconSprites", new Sprite[10]);

			var map = Resources.CreatePrefab("MapCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup), typeof(MapCanvas));
			var m = map.GetComponent<MapCanvas>();
			Set(m, "roomUIPRefab", r);
			var mask = Child<Image>(map, "Mask");
			Set(m, "mask", mask.rectTransform);
			Set(m, "maskImage", mask);
			Set(m, "content", Child(mask.gameObject, "Content").GetComponent<RectTransform>());
			Set(m, "mapCursor", Child(map, "Cursor"));
			Set(m, "inline", Child<UISquareInline>(map, "Inline"));
			Set(m, "footstepCilps", new AudioClip[1]);
			Set(m, "footstepWait", new Waiter());
			// At the tests' 1/60 s frame step these are 12 and 6 frames, well inside the 30- and
			// 200-frame waits that follow map actions.
			Set(m, "expandDuration", 0.2f);
			Set(m, "jumpExpandDuration", 0.1f);
			Set(manager, "mapCanvasPrefab", m);
			return gui;
		}

		// ---- job tests ----------------------------------------------------------------------

		void LoadStage()
		{
			TransitionManager.Inst.LoadLevel("Stage");
			// Waits up to 900 frames (15 s at 60 fps) for a manager with a room and no running
			// transition; two more frames follow so start-up work finishes.
			RunUntil(() => PlayingManager.Exist() && PlayingManager.Inst.Room != null && !TransitionManager.Inst.IsTransition, 900);
			Step(2);
		}

		/// <summary>Home, then the portal into the stage-0 dungeon.</summary>
		void EnterDungeon(int exp = 0)
		{
			// playCount 1 keeps Home out of the prologue; Exp is set before the Stage loads.
			Prepare(playCount: 1);
			SaveManager.Inst.Game.Exp = exp;
			LoadStage();
			((Home)PlayingManager.Inst.Room).portal.Execute();
			// First wait for the switch to a dungeon with a current room, then for the transition
			// to end, then 200 frames (about 3.3 s) to settle.
			RunUntil(() => PlayingManager.Exist() && PlayingManager.Inst.Type == StageTypes.Dungeon && PlayingManager.Inst.CurrentRoomData != null, 900);
			RunUntil(() => !TransitionManager.Inst.IsTransition);
			Step(200);
		}

		/// <summary>
		/// Job13 and Job14 index the result with a neighbour direction, so they rely on the current
		/// room's entrances coming first and in direction order 0-3.
		/// </summary>
		static Entrance[] Entrances() => PlayingManager.Inst.GetComponentsInChildren<Entrance>(true);

		[Fact]
		public void Job09_DifficultyChangerSetsTheDifficultyThatRunsUse()
		{
			Prepare();
			LoadStage();
			var button = Resources.CreatePrefab("DifficultyButton", typeof(RectTransform), typeof(DifficultyButton));
			var b = button.GetComponent<DifficultyButton>();
			foreach (var f in new[] { "title", "explain", "clearTime" }) Set(b, f, Child<LocalizeTextMeshPro>(button, f));
			foreach (var f in new[] { "icon", "check", "checkAnim" }) Set(b, f, Child<Image>(button, f));
			Set(b, "iconSprites", new Sprite[3]);
			Set(b, "checkAnimSprites", new Sprite[2]);
			Set(b, "clear", Child(button, "Clear"));
			Set(b, "inline", Child<UISquareInline>(button, "Inline"));
			var canvasObj = new GameObject("DifficultyCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
			// The canvas object stays inactive while its components and fields are set up.
			canvasObj.SetActive(false);
			var canvas = canvasObj.AddComponent<DifficultyCanvas>();
			Set(canvas, "buttonPrefab", b);
			Set(canvas, "menuContent", Child(canvasObj, "Content").transform);
			var changer = new GameObject("DifficultyChanger").AddComponent<DiffcultyChanger>();
			Set(changer, "difficultyCanvas", canvas);

			// Execute opens the difficulty canvas; 30 frames give it time to fill in its buttons.
			changer.Execute();
			Step(30);
			var buttons = canvasObj.GetComponentsInChildren<DifficultyButton>();
			Assert.Equal(3, buttons.Length);
			// The buttons are indexed by the Difficulty value, so their order must follow the
			// enum.
			buttons[(int)Difficulty.Easy].OnClick();
			Step(5);
			Assert.Equal(Difficulty.Easy, SaveManager.Inst.Game.difficulty);
			Assert.True(GameManager.Inst.IsEasy());
			// A fresh PlayerStatus and Init recompute max HP under the chosen difficulty, which
			// should then be the Easy default.
			SaveManager.Inst.Game.playerStatus = new PlayerStatus();
			PlayerStatus.Current.Init();
			Assert.Equal(Consts.defaultMaxHpEasy, PlayerStatus.Current.MaxHp);
			NoErrors();
		}

		[Fact]
		public void Job10_HomeStageStartsThePrologueOnFirstPlay()
		{
			Prepare(playCount: 0);
			LoadStage();
			var home = (Home)PlayingManager.Inst.Room;
			Assert.True(PlayingManager.Inst.IsProlog());
			Assert.False(home.transform.Find("afterProlog").gameObject.activeSelf);
			Assert.False(home.transform.Find("vrRoomObj").gameObject.activeSelf);
			Assert.False(home.portal.transform.Find("Arrow").gameObject.activeSelf);
			// The prologue starts inside the practice area with its bounds and canvas, guns hidden.
			Assert.Equal(20f, PlayingManager.Inst.Player.transform.position.x, 3);
			Assert.Equal(10f, home.minCorner.x);
			Assert.True(home.transform.Find("PracticeCanvas").gameObject.activeSelf);
			Assert.False(home.transform.Find("Gun0").gameObject.activeSelf);
			Assert.Equal(Consts.homeRevivableHp, PlayerStatus.Current.revivableHp);
			NoErrors();
		}

		[Fact]
		public void Job12_PortalStartsAFreshDungeonRun()
		{
			// The sum of the first four levelExps entries; the assertions below treat this exp as
			// level 4.
			EnterDungeon(exp: Consts.levelExps.Take(4).Sum());
			// PlayCount goes from 1 (set by Prepare) to 2 when the portal starts a run.
			Assert.Equal(2, SaveManager.Inst.Game.PlayCount);
			Assert.Equal(StageTypes.Dungeon, GameManager.Inst.StageType);
			Assert.Equal(0, StageStatus.Current.stageProgress);
			Assert.Equal(Consts.defaultMaxHp, PlayerStatus.Current.Hp);
			Assert.Equal(GunIds.Handgun, PlayerStatus.Current.EquipedGunId);
			// Level 4 bonuses: instant HP, handgun ammo, knife damage, money.
			Assert.Equal(1, PlayerStatus.Current.InstantHp);
			// 60 differs from the 10 ammo RegisterContent gives every gun, so the value comes from
			// the level bonus rather than the table.
			Assert.Equal(60, PlayerStatus.Current.EquipedGun.ammo);
			Assert.Equal(5, PlayerStatus.Current.knifeDamageAdd);
			Assert.Equal(20, PlayerStatus.Current.Money);
			NoErrors();
		}

		[Fact]
		public void Job11_PracticeEnterTriggerTogglesBoundsAttackAndShowsGuns()
		{
			Prepare(playCount: 1);
			LoadStage();
			var home = (Home)PlayingManager.Inst.Room;
			Assert.Equal(-5f, home.minCorner.x);
			// PracticeEnter is built by hand; flipping isEnter turns the same trigger from the
			// entry into the exit.
			var enter = new GameObject("PracticeEnter").AddComponent<PracticeEnter>();
			Set(enter, "home", home);
			Set(enter, "isEnter", true);
			var collider = PlayingManager.Inst.Player.GetComponent<CharacterController>();
			// The player's CharacterController is sent as the collider, as the physics trigger
			// would deliver it.
			enter.SendMessage("OnTriggerEnter", collider);
			Step(30);
			Assert.Equal(10f, home.minCorner.x);
			Assert.True(InputManager.Inst.IsAttackEnabled);
			Assert.Equal(1f, home.transform.Find("PracticeCanvas").GetComponent<CanvasGroup>().alpha);
			Assert.True(home.transform.Find("Gun1").gameObject.activeSelf);
			Assert.Equal(GunIds.Shotgun, home.transform.Find("Gun1").GetComponent<DropGun>().Id);

			Set(enter, "isEnter", false);
			enter.SendMessage("OnTriggerEnter", collider);
			Step(30);
			Assert.Equal(-5f, home.minCorner.x);
			// Outside the practice area attacking is off again.
			Assert.False(InputManager.Inst.IsAttackEnabled);
			Assert.False(home.transform.Find("PracticeCanvas").gameObject.activeSelf);
			NoErrors();
		}

		[Fact]
		public void Job13_DungeonIsBuiltAndEntranceMovesToTheNeighbourRoom()
		{
			EnterDungeon();
			var map = PlayingManager.Inst.MapData;
			var start = PlayingManager.Inst.CurrentRoomData;
			Assert.Equal(RoomType.Start, start.type);
			Assert.True(start.isEntered);
			Assert.True(start.instance.gameObject.activeSelf);
			Assert.Same(start.instance, PlayingManager.Inst.Room);
			// rooms is a grid with null cells; Cast flattens it and the nulls are dropped.
			var made = map.rooms.Cast<RoomData>().Where(r => r != null).ToList();
			Assert.All(made, r => Assert.NotNull(r.instance));
			Assert.IsType<BossRoom>(made.Single(r => r.type == RoomType.Boss).instance);
			// After the start only one room instance is active, the current one.
			Assert.Single(made, r => r.instance.gameObject.activeSelf);

			int dir = start.GetActiveNeighborIndex();
			var next = start.neighbors[dir];
			// Entrances are opened first and given 30 frames before the move is triggered.
			start.instance.OpenEntrance();
			Step(30);
			Entrances()[dir].OnTriggerMoveCol();
			Step(200);
			Assert.Same(next, PlayingManager.Inst.CurrentRoomData);
			Assert.True(next.isEntered);
			Assert.True(next.instance.gameObject.activeSelf);
			Assert.False(start.instance.gameObject.activeSelf);
			// The player walked in through the door facing the room they came from.
			Assert.Equal((dir + 2) % 4, next.instance.EnterDir);
			Assert.False(next.instance.IsOutsideRoom(PlayingManager.Inst.Player.transform.position));
			NoErrors();
		}

		[Fact]
		public void Job14_MapJumpsBackToAnEnteredRoom()
		{
			EnterDungeon();
			var start = PlayingManager.Inst.CurrentRoomData;
			int dir = start.GetActiveNeighborIndex();
			start.instance.OpenEntrance();
			Step(30);
			Entrances()[dir].OnTriggerMoveCol();
			Step(200);
			Assert.Same(start.neighbors[dir], PlayingManager.Inst.CurrentRoomData);
			var mapCanvas = UnityEngine.Object.FindObjectOfType<MapCanvas>();

			Press("<Keyboard>/m");
			Step(30);
			// While the map is open its canvas is at sorting order 17; the check near the end
			// expects a different order once the jump closes it.
			Assert.Equal(17, mapCanvas.GetComponent<Canvas>().sortingOrder);
			// The player points at the start room's tile and presses Select.
			var tile = mapCanvas.GetComponentsInChildren<RoomUI>().Single(r => r.RoomData == start);
			var corners = new Vector3[4];
			tile.GetComponent<RectTransform>().GetWorldCorners(corners);
			// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so the average
			// of corners 0 and 2 is the tile's centre.
			UnityEngine.InputSystem.LowLevel.InputState.Set("<Mouse>/position", (Vector2)((corners[0] + corners[2]) / 2));
			Step();
			// Enter acts as Select on the tile under the mouse.
			Press("<Keyboard>/enter");
			Step(200);
			Assert.Same(start, PlayingManager.Inst.CurrentRoomData);
			Assert.True(start.instance.gameObject.activeSelf);
			// A jump lands the player in the middle of the room.
			var pos = PlayingManager.Inst.Player.transform.position;
			// A jump lands at the room's centre in x and z, checked to two decimal places.
			Assert.Equal(start.instance.center.x, pos.x, 2);
			Assert.Equal(start.instance.center.z, pos.z, 2);
			Assert.True(SaveManager.Inst.Game.hasJumpedMap);
			Assert.NotEqual(17, mapCanvas.GetComponent<Canvas>().sortingOrder);
			// Move input is enabled again once the map closes.
			Assert.True(InputManager.Inst.MoveAction.enabled);
			NoErrors();
		}

		// ---- rules --------------------------------------------------------------------------

		[Fact]
		public void MapDataLayoutIsConnectedWithOneOfEachSpecialRoom()
		{
			Prepare();
			LoadStage();
			for (int seed = 0; seed < 20; seed++)
			{
				// Seeding before each MapData makes every seed's layout repeatable; even seeds
				// also pass true, the case expected to hold one event room.
				UnityEngine.Random.InitState(seed);
				var map = new MapData(Consts.battleRoomMax, seed % 2 == 0);
				var rooms = map.rooms.Cast<RoomData>().Where(r => r != null).ToList();
				Assert.Equal(map.roomNum, rooms.Count);
				foreach (var t in new[] { RoomType.Start, RoomType.PreBoss, RoomType.Boss, RoomType.Shop, RoomType.Skill, RoomType.Gun })
					Assert.Single(rooms, r => r.type == t);
				Assert.Equal(seed % 2 == 0 ? 1 : 0, rooms.Count(r => r.type == RoomType.Event));
				Assert.Equal(Consts.battleRoomMax, rooms.Count(r => r.type == RoomType.Battle));
				var start = map.GetStart();
				var boss = rooms.Single(r => r.type == RoomType.Boss);
				// The boss hangs above the pre-boss room only, far enough from the start.
				Assert.Equal(1, boss.GetNeighborCount());
				Assert.Equal(RoomType.PreBoss, boss.neighbors[2].type);
				// Manhattan distance from the start to the cell at (boss.x, boss.y + 1): start
				// (2,6) and boss (2,1) give 0 + |6 - 1 - 1| = 4, which must reach
				// Consts.minBossRoomDistance.
				Assert.True(Mathf.Abs(start.x - boss.x) + Mathf.Abs(start.y - boss.y - 1) >= Consts.minBossRoomDistance);
				// Shop and event rooms never border the start.
				Assert.DoesNotContain(start.neighbors, n => n != null && (n.type == RoomType.Shop || n.type == RoomType.Event));
				// Links are two-way and every room is reachable from the start.
				var seen = new HashSet<RoomData> { start };
				// Depth-first walk from the start; each link is checked from both ends as it is
				// crossed.
				var todo = new Stack<RoomData>(seen);
				while (todo.Count > 0)
				{
					var r = todo.Pop();
					for (int d = 0; d < 4; d++)
					{
						var n = r.neighbors[d];
						if (n == null) continue;
						// The neighbour's opposite slot must point back, and From must report the
						// same direction.
						Assert.Same(r, n.neighbors[(d + 2) % 4]);
						Assert.Equal(d, r.From(n));
						if (seen.Add(n)) todo.Push(n);
					}
				}
				// Every non-null room was reached, so no room is cut off from the start.
				Assert.Equal(rooms.Count, seen.Count);
			}
			// The last-boss road map: start with the boss straight above.
			var road = new MapData();
			Assert.Equal(RoomType.Boss, road.GetStart().neighbors[0].type);
			NoErrors();
		}

		[Fact]
		public void NewRunStartsAFreshStageStatusWithTheEventRoomOdds()
		{
			Prepare();
			LoadStage();
			var game = SaveManager.Inst.Game;
			// Home always starts a fresh StageStatus; the event room odds start at the default.
			Assert.Equal(Consts.eventPercent, StageStatus.Current.eventOccurPercent);
			Assert.False(game.hasTalkedEventRoboko);
			// The same fresh StageStatus allows the event room at stage 0 but not once StageNo is
			// 1.
			Assert.True(StageStatus.Current.TryEventRoomExist());
			GameManager.Inst.StageNo = 1;
			Assert.False(StageStatus.Current.TryEventRoomExist());

			NoErrors();
		}
	}
}
