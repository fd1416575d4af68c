using System;
using System.Linq;
using Alvimex;
using Cinemachine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine.Rendering;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Game.Tests
{
	/// <summary>
	/// Jobs 30-38: game over and level-up, results and staff roll, VR rematches, challenges, pause
	/// and time, play time, achievements, audio and the debug tools.
	/// </summary>
	public class MetaTests : GameTest
	{
		// ---- shared setup ----

		/// <summary>A fresh slot 0 with the given stocked exp, in use.</summary>
		static GameData NewGame(int stockedExp = 0)
		{
			var game = new GameData();
			game.Validate();
			game.StockedExp = stockedExp;
			game.saveCreated = true;
			SaveManager.Inst.data.games[0] = game;
			SaveManager.Inst.SetSaveIndex(0);
			return SaveManager.Inst.Game;
		}

		/// <summary>
		/// The prefabs a stage instantiates (player, camera, drop spawner, GUI), the effect, gun
		/// and skill tables (the loaders read them once per process) and the Stage scene's roots.
		/// </summary>
		static void StagePrefabs()
		{
			Asset("Player", WalkingPlayerPrefab());
			Asset("Camera", CameraPrefab());
			Asset("DropItemSpawner", Resources.CreatePrefab("DropItemSpawner", typeof(DropItemSpawner)));
			Asset("GUI", GuiPrefab());
			Asset("GameOver", GameOverPrefab());
			Asset("BlurBackground", Resources.CreatePrefab("BlurBackground", typeof(RectTransform), typeof(CanvasGroup), typeof(BlurBackground)));

			SceneManager.RegisterScene("Stage", () =>
			{
				new GameObject("PlayingManager").AddComponent<PlayingManager>();
				new GameObject("Volume", typeof(Volume)).AddComponent<VolumeManager>();
				var screen = new GameObject("ScreenEffect");
				screen.SetActive(false);
				Set(screen.AddComponent<ScreenEffect>(), "image", Child<Image>(screen, "Image"));
				screen.SetActive(true);
			});
		}

		/// <summary>
		/// Boots the title, then loads "Stage" (a PlayingManager root, as the Stage scene holds it)
		/// with the given stage type and waits until play starts.
		/// </summary>
		void Play(StageTypes type)
		{
			StagePrefabs();
			Boot();
			GameManager.Inst.StageType = type;
			TransitionManager.Inst.LoadLevel("Stage");
			Until(() => PlayingManager.Exist() && PlayingManager.Inst.Player != null && !TransitionManager.Inst.IsTransition);
		}

		/// <summary>The game-over banner with its scattered-drop prefab.</summary>
		static GameObject GameOverPrefab()
		{
			var drop = Resources.CreatePrefab("GameOverDropItem", typeof(Rigidbody), typeof(GameOverDropItem));
			var item = drop.GetComponent<GameOverDropItem>();
			Set(item, "rb", drop.GetComponent<Rigidbody>());
			Set(item, "skillSkAnim", Child<SkeletonAnimation>(drop, "Skill"));
			Set(item, "gunSkAnim", Child<SkeletonAnimation>(drop, "Gun"));
			var p = Resources.CreatePrefab("GameOver", typeof(GameOver));
			var gameOver = p.GetComponent<GameOver>();
			Set(gameOver, "missionFailed", Child(p, "MissionFailed").transform);
			Set(gameOver, "dropsParent", Child(p, "Drops").transform);
			Set(gameOver, "dropPrefab", item);
			Set(gameOver, "delay", 0.5f);
			Set(gameOver, "duration", 0.3f);
			Set(gameOver, "afterDelay", 1f);
			return p;
		}

		/// <summary>
		/// The StaffRoll scene: its StaffRollScene root, and the "StaffRollSceneMain" prefab with
		/// the results screen and the credits (two staff entries).
		/// </summary>
		static void StaffRollScene()
		{
			var main = Resources.CreatePrefab("StaffRollSceneMain", typeof(RectTransform));
			var result = Child(main, "ResultCanvas");
			var canvas = result.AddComponent<ResultCanvas>();
			foreach (var name in new[] { "modeText", "timeText", "gunDamageText", "knifeDamageText", "gearDamageText", "moneyText" })
				Set(canvas, name, Child<LocalizeTextMeshPro>(result, name));
			Set(canvas, "resultGroup", result.AddComponent<CanvasGroup>());
			Set(canvas, "keyControllerGroup", Child<CanvasGroup>(result, "KeyController"));
			Set(canvas, "keyControllerInfo", KeyInfo(result, "Next"));
			Set(canvas, "nextButtonHover", Child(result, "Hover"));
			Set(canvas, "shopchanIcon", Child(result, "Shopchan"));
			var gun = Resources.CreatePrefab("ResultGun", typeof(RectTransform), typeof(ResultGun));
			Set(gun.GetComponent<ResultGun>(), "skGraphic", Child<SkeletonGraphic>(gun, "Spine"));
			Set(gun.GetComponent<ResultGun>(), "ammoText", Child<LocalizeTextMeshPro>(gun, "Ammo"));
			Set(gun.GetComponent<ResultGun>(), "star", Child(gun, "Star"));
			Set(canvas, "gunPrefab", gun.GetComponent<ResultGun>());
			var gear = Resources.CreatePrefab("ResultGear", typeof(RectTransform), typeof(ResultGear));
			Set(gear.GetComponent<ResultGear>(), "skGraphic", Child<SkeletonGraphic>(gear, "Spine"));
			Set(canvas, "gearPrefab", gear.GetComponent<ResultGear>());
			var choco = Resources.CreatePrefab("ResultChoco", typeof(RectTransform), typeof(ResultChoco));
			Set(choco.GetComponent<ResultChoco>(), "images", new[] { Child<Image>(choco, "Choco") });
			Set(choco.GetComponent<ResultChoco>(), "bonusChocoImages", new[] { Child<Image>(choco, "Bonus") });
			Set(choco.GetComponent<ResultChoco>(), "frame", Child<Image>(choco, "Frame"));
			Set(canvas, "chocoPrefab", choco.GetComponent<ResultChoco>());
			var guns = Child<GridLayoutGroup>(result, "Guns");
			Set(canvas, "gunParent", guns.transform);
			Set(canvas, "gunLayoutGroup", guns);
			var gears = Child<GridLayoutGroup>(result, "Gears");
			Set(canvas, "gearParent", gears.transform);
			Set(canvas, "gearLayoutGroup", gears);
			var chocos = Child<HorizontalLayoutGroup>(result, "Chocos");
			chocos.gameObject.AddComponent<Image>();
			Set(canvas, "chocoParent", chocos.transform);
			Set(canvas, "chocoLayoutGroup", chocos);

			var roll = Child<StaffRollCanvas>(main, "StaffRollCanvas");
			Set(roll, "scrollRect", Child(roll.gameObject, "Scroll").GetComponent<RectTransform>());
			Set(roll, "staffParent", Child(roll.gameObject, "Staffs").transform);
			var staffs = ScriptableObject.CreateInstance<StaffScriptableObject>();
			staffs.staffs = new[] { new Staff { job = "Program", names = "A,B", names_ja = "A,B" }, new Staff { job = "Art", names = "C", names_ja = "C" } };
			Set(roll, "staffSO", staffs);
			var staff = Resources.CreatePrefab("StaffAndJob", typeof(RectTransform), typeof(StaffAndJob));
			Set(staff.GetComponent<StaffAndJob>(), "job", Child<TextMeshProUGUI>(staff, "Job"));
			Set(staff.GetComponent<StaffAndJob>(), "staff", Child<TextMeshProUGUI>(staff, "Staff"));
			Set(staff.GetComponent<StaffAndJob>(), "grid", Child<GridLayoutGroup>(staff, "Grid"));
			Set(roll, "staffJobPrefab", staff.GetComponent<StaffAndJob>());
			Set(roll, "lastImage", Child(roll.gameObject, "Last").GetComponent<RectTransform>());
			Set(roll, "scrollSpeed", 10f);
			Asset("StaffRollSceneMain", main);
			SceneManager.RegisterScene("StaffRoll", () => new GameObject("StaffRollScene").AddComponent<StaffRollScene>());
		}

		/// <summary>A speech-bubble point with its bubble prefab.</summary>
		static FukidashiPoint Bubble(GameObject parent)
		{
			var bubble = Resources.CreatePrefab("Fukidashi", typeof(RectTransform), typeof(CanvasGroup), typeof(Fukidashi));
			Set(bubble.GetComponent<Fukidashi>(), "titleText", Child<TextMeshProUGUI>(bubble, "Title"));
			Set(bubble.GetComponent<Fukidashi>(), "bodyText", Child<TextMeshProUGUI>(bubble, "Body"));
			var point = Child<FukidashiPoint>(parent, "FukidashiPoint");
			Set(point, "fukidashiPrefab", bubble.GetComponent<Fukidashi>());
			return point;
		}

		static KdButton Button(GameObject parent, string name)
		{
			var button = Child<KdButton>(parent, name);
			Set(button, "texts", new LocalizeTextMeshPro[0]);
			return button;
		}

		/// <summary>A key guide (text, button, glyph and frame) showing the given text id.</summary>
		static KeyControllerInfo KeyInfo(GameObject parent, string textId)
		{
			var key = Child<KeyControllerInfo>(parent, "KeyControllerInfo");
			Set(key, "textMesh", Child<LocalizeTextMeshPro>(key.gameObject, "Text"));
			key.GetComponentInChildren<LocalizeTextMeshPro>().textId = textId;
			Set(key, "button", Button(key.gameObject, "Button"));
			var display = Child<ControllerButtonDisplay>(key.gameObject, "ButtonDisplay");
			Set(display, "buttonText", Child<TextMeshProUGUI>(display.gameObject, "Text"));
			Set(key, "buttonDisplay", display);
			Set(key, "frameRect", Child(key.gameObject, "Frame").GetComponent<RectTransform>());
			Set(key, "hLayoutGroup", Child<HorizontalLayoutGroup>(key.gameObject, "Layout"));
			Set(key, "frameImage", Child<Image>(key.gameObject, "FrameImage"));
			Set(key, "frameSprites", new Sprite[2]);
			return key;
		}

		static T Menu<T>(GameObject parent, string name) where T : SelectableMenu
		{
			var go = Child(parent, name);
			go.AddComponent<Canvas>();
			go.AddComponent<CanvasGroup>();
			go.AddComponent<GraphicRaycaster>();
			var menu = go.AddComponent<T>();
			Set(menu, "menuContent", Child(go, "Content").transform);
			return menu;
		}

		/// <summary>
		/// The GUI prefab: GUIManager with its HUD, play-time display, pause menu, level-up
		/// canvas and the portrait, and the screen effect.
		/// </summary>
		static GameObject GuiPrefab()
		{
			var gui = Resources.CreatePrefab("GUI", typeof(RectTransform), typeof(GUIManager));
			var manager = gui.GetComponent<GUIManager>();
			Set(manager, "hud", Child(gui, "HUD"));
			var time = Child(gui, "PlayTime");
			time.AddComponent<CanvasGroup>();
			Set(manager, "playTimeCanvas", time.AddComponent<TimeCanvas>());
			Set(time.GetComponent<TimeCanvas>(), "textMesh", Child<TextMeshProUGUI>(time, "Text"));

			var pause = Menu<PauseMenu>(gui, "PauseMenu");
			var content = pause.transform.Find("Content").gameObject;
			foreach (var name in new[] { "resumeButton", "optionButton", "ownSkillButton", "toTitleButton" })
				Set(pause, name, Button(content, name));
			pause.gameObject.SetActive(false);
			Set(manager, "pauseMenu", pause);

			var heroine = Resources.CreatePrefab("UIHeroine", typeof(Camera), typeof(UIHeroine));
			Set(heroine.GetComponent<UIHeroine>(), "skAnimation", Child<SkeletonAnimation>(heroine, "Spine"));
			Set(manager, "uiHeroinePrefab", heroine.GetComponent<UIHeroine>());

			Set(manager, "levelUpCanvasPrefab", LevelUpCanvasPrefab());
			return gui;
		}

		static LevelUpCanvas LevelUpCanvasPrefab()
		{
			var go = Resources.CreatePrefab("LevelUpCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup), typeof(GraphicRaycaster), typeof(LevelUpCanvas));
			var canvas = go.GetComponent<LevelUpCanvas>();
			Set(canvas, "menuContent", Child<VerticalLayoutGroup>(go, "Content").transform);

			var info = Resources.CreatePrefab("Info", typeof(RectTransform), typeof(LevelUpInfo)).GetComponent<LevelUpInfo>();
			Set(info, "lvText", Child<LocalizeTextMeshPro>(info.gameObject, "Lv"));
			Set(info, "explain", Child<LocalizeTextMeshPro>(info.gameObject, "Explain"));
			Set(info, "background", Child<Image>(info.gameObject, "Background"));
			Set(info, "emissionDuration", 0.2f);
			Set(canvas, "infoPrefab", info);

			Set(canvas, "expText", Child<TextMeshProUGUI>(go, "Exp"));
			Set(canvas, "addExpText", Child<TextMeshProUGUI>(go, "AddExp"));
			var gauge = Child(go, "Gauge");
			gauge.AddComponent<Image>();
			Set(canvas, "gauge", gauge.GetComponent<RectTransform>());
			Set(canvas, "mask", Child<Mask>(go, "Mask"));
			Set(canvas, "scrollRect", Child<KdScrollRect>(go, "Scroll"));
			Set(canvas, "chargingSoure", Child<AudioSource>(go, "Charging"));
			Set(canvas, "calcDuration", 1f);
			Set(canvas, "useBlurBackground", true);
			Set(canvas, "scrollSpeed", 1000f);

			var panel = Child<LevelUpPanel>(go, "Panel");
			Set(panel, "yellowBar", Child<Image>(panel.gameObject, "YellowBar"));
			foreach (var name in new[] { "accessaryCanvasGroup", "contentCanvasGroup", "charaCanvasGroup" })
				Set(panel, name, Child<CanvasGroup>(panel.gameObject, name));
			Set(panel, "skewImage", Child<SkewImage>(panel.gameObject, "Skew"));
			Set(panel, "startFlashRect", Child(panel.gameObject, "Flash").GetComponent<RectTransform>());
			Set(canvas, "levelUpPanel", panel);
			return canvas;
		}

		// ---- jobs ----

		[Fact]
		public void Job30_GameOverCountsStockedExpIntoRanksThenSavesAndGoesHome()
		{
			var game = NewGame(stockedExp: 60);
			Play(StageTypes.MidPoint);
			var room = new GameObject("Room");
			room.SetActive(false);
			PlayingManager.Inst.Room = room.AddComponent<MidPointRoom>();
			PlayerStatus.Current.GainGun(GunIds.Magnum);
			StageStatus.Current.PlayTime = 100;
			StageStatus.Current.isShopChanDead = true;

			PlayingManager.Inst.Player.Kill();
			Until(() => UnityEngine.Object.FindObjectOfType<LevelUpCanvas>() != null);
			// Select is ignored while the points are counted.
			Until(() => game.Exp > 0);
			Step(5);
			Assert.InRange(game.Exp, 1, 59);
			Press("<Keyboard>/enter");
			Assert.False(TransitionManager.Inst.IsTransition);
			Until(() => game.Exp == 60, 900);

			// 60 stocked points fill rank 1 (50) and run 10 into rank 2; the magnum was scattered.
			Assert.Equal(0, game.StockedExp);
			Assert.Equal(1, game.GetLevel());
			var ranks = UnityEngine.Object.FindObjectOfType<LevelUpCanvas>().GetComponentsInChildren<LevelUpInfo>();
			Assert.Equal(Consts.levelExps.Length, ranks.Length);
			Assert.Equal(new[] { "Lv1_Explain", "????" }, ranks.Take(2).Select(r => r.GetComponentsInChildren<LocalizeTextMeshPro>()[1].text));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<GameOverDropItem>(true));
			Assert.True(GameManager.Inst.IsGameOvered);

			// Then Select closes the screen and the game goes home.
			Step(60);
			Press("<Keyboard>/enter");
			Until(() => PlayingManager.Exist() && PlayingManager.Inst.Type == StageTypes.Home && PlayingManager.Inst.Player != null);
			// Saved: the slot on file holds the new exp and the flag reflected from the run.
			Assert.Equal(60, SaveManager.Inst.data.games[0].Exp);
			Assert.True(SaveManager.Inst.data.games[0].isPreviousShopChanDead);
			Assert.Null(SaveManager.Inst.data.games[0].stageStatus);
			Assert.Null(SaveManager.Inst.data.games[0].playerStatus);
			Assert.Equal(new[] { 0, 0, 0 }, game.clearNums);
			Assert.Equal(new[] { GunIds.Handgun }, PlayerStatus.Current.OwnGuns.Select(g => g.id));
			Assert.Equal(0, StageStatus.Current.PlayTime);
			NoErrors();
		}

		[Fact]
		public void Job31_ClearGoesThroughResultsAndStaffRollBackToTitle()
		{
			var game = NewGame();
			game.difficulty = Difficulty.Hard;
			game.challenge = Challenges.NoChoco;
			game.stageStatus = new StageStatus { beatBosses = new[] { true, true, true, true, true, true }, PlayTime = 100 };
			game.playerStatus = new PlayerStatus();
			game.playerStatus.AddGetHp(2);
			StaffRollScene();
			Boot();
			PlatformRunning();

			// FinalCut.Finish loads the StaffRoll scene; the results show first.
			TransitionManager.Inst.LoadLevel("StaffRoll");
			Until(() => UnityEngine.Object.FindObjectOfType<ResultCanvas>() != null);
			var roll = UnityEngine.Object.FindObjectOfType<StaffRollCanvas>(true);
			Assert.False(roll.gameObject.activeSelf);
			// The clear is counted and timed (ms), the challenge recorded, the run reset and saved.
			var saved = SaveManager.Inst.data.games[0];
			Assert.Equal(1, saved.clearNums[(int)Difficulty.Hard]);
			Assert.Equal(100000, saved.clearTimes[(int)Difficulty.Hard]);
			Assert.Equal((int)Difficulty.Hard, saved.clearChallenges[(int)Challenges.NoChoco]);
			Assert.Null(saved.stageStatus);
			// A Hard clear unlocks every difficulty's clear achievement.
			Assert.Equal(new[] { "ClearEasy", "ClearNormal", "ClearHard" }, Steamworks.SteamUserStats.AskedAchievements);

			// Next (the key info button) fades the results out and starts the credits.
			Step(60);
			UnityEngine.Object.FindObjectOfType<KeyControllerInfo>().GetComponentInChildren<KdButton>().onClick.Invoke();
			Until(() => roll.gameObject.activeSelf);
			Assert.Equal(2, roll.GetComponentsInChildren<StaffAndJob>().Length);

			// Skip ends the roll and goes back to the title.
			Press("<Keyboard>/enter");
			Until(() => SceneManager.GetActiveScene().name == "Title" && UnityEngine.Object.FindObjectOfType<TitleScene>() != null);
			Assert.Equal(StageTypes.None, GameManager.Inst.StageType);
			NoErrors();
		}

		[Fact]
		public void Job32_VrLoadoutChosenAtHomeArmsTheRematchAndItsGameOverGoesStraightHome()
		{
			NewGame(stockedExp: 40);
			Play(StageTypes.MidPoint);
			// A game over in a rematch skips the banner and level-up and returns home.
			GameManager.Inst.VirtualBossBattleType = VirtualBossBattleType.Normal;
			var room = new GameObject("Room");
			room.SetActive(false);
			PlayingManager.Inst.Room = room.AddComponent<MidPointRoom>();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.GameOver));
			Until(() => PlayingManager.Exist() && PlayingManager.Inst.Type == StageTypes.Home && !TransitionManager.Inst.IsTransition);
			Assert.Equal(40, SaveManager.Inst.Game.StockedExp);
			Assert.Null(UnityEngine.Object.FindObjectOfType<LevelUpCanvas>());

			// At home the gun changer opens the loadout: the first two rows are found guns, the
			// second already taken. Enter takes the first, down and enter drops the second.
			var game = SaveManager.Inst.Game;
			var rows = GunLoader.GetGunListIdsOrderByRare().Where(id => id != GunIds.Handgun).Take(2).ToArray();
			game.findGuns[(int)rows[0]] = game.findGuns[(int)rows[1]] = true;
			game.useVRGuns[(int)rows[1]] = true;
			var changer = new GameObject("VRUseItemChanger").AddComponent<VRUseItemChanger>();
			Set(changer, "vrUseItemCanvasPrefab", LoadoutCanvasPrefab());
			changer.Execute();
			var list = changer.GetComponentInChildren<SkillGunListCanvas>();
			Until(() => list.GetComponent<CanvasGroup>().interactable);
			Press("<Keyboard>/enter");
			Press("<Keyboard>/downArrow");
			Press("<Keyboard>/enter");
			Press("<Keyboard>/escape");
			Until(() => !changer.IsExecuting);
			Assert.True(list == null && game.hasCheckVRUse);
			Assert.True(game.useVRGuns[(int)rows[0]]);
			Assert.False(game.useVRGuns[(int)rows[1]]);

			// A strong boss 2 symbol starts the VR stage for that boss.
			var go = new GameObject("BossBattleSymbol");
			go.SetActive(false);
			var symbol = go.AddComponent<BossBattleSymbol>();
			Set(symbol, "charaSR", Child<SpriteRenderer>(go, "Chara"));
			Set(symbol, "cylinderSR", Child<SpriteRenderer>(go, "Cylinder"));
			Set(symbol, "bossSprites", new Sprite[12]);
			Set(symbol, "fukidashiPointYOffset", new float[12]);
			Set(symbol, "normalEffect", Child(go, "Normal"));
			Set(symbol, "strongEffect", Child(go, "Strong"));
			foreach (var name in new[] { "charSRMaterial", "charaSRStrongMaterial", "cylinderStrongMaterial" })
				Set(symbol, name, new Material((Shader)null));
			symbol.fukidashiPoint = Bubble(go);
			go.SetActive(true);
			symbol.Init(2, true, true);
			VrBossRoomPrefabs(2);
			symbol.Execute();
			Assert.Equal(VirtualBossBattleType.Strong, GameManager.Inst.VirtualBossBattleType);
			Assert.Equal(2, GameManager.Inst.StageNo);
			Assert.Equal(StageTypes.VrBoss, GameManager.Inst.StageType);
			Assert.True(SaveManager.Inst.data.games[0].hasPlayedVRBattle);
			Assert.True(TransitionManager.Inst.IsTransition);

			// That boss's room loads and hands the player the loadout as chosen (checked before
			// the boss staging, as the room holds no boss).
			Assert.False(PlayerStatus.Current.HasGun(rows[0]));
			Until(() => PlayingManager.Exist() && PlayingManager.Inst.Room is BossRoom && PlayerStatus.Current.HasGun(rows[0]));
			Assert.Equal("BossRoom2(Clone)", PlayingManager.Inst.Room.name);
			Assert.False(PlayerStatus.Current.HasGun(rows[1]));
			NoErrors();
		}

		/// <summary>The VR stage's assets: the entrance table (a bare door) and an empty boss room "BossRoom{stageNo}".</summary>
		static void VrBossRoomPrefabs(int stageNo)
		{
			var entrance = Resources.CreatePrefab("Entrance", typeof(Rigidbody), typeof(Entrance)).GetComponent<Entrance>();
			var door = Child<EntranceDoor>(entrance.gameObject, "Door");
			Set(door, "doorSprite", Child<SpriteRenderer>(door.gameObject, "Sprite").transform);
			Set(door, "col", Child(door.gameObject, "Col"));
			Set(entrance, "door", door);
			foreach (var name in new[] { "onObject", "offObject" }) Set(entrance, name, Child(entrance.gameObject, name));
			Set(entrance, "moveCol", Child<EntranceMoveCol>(entrance.gameObject, "MoveCol"));
			Set(entrance, "rigid", entrance.GetComponent<Rigidbody>());
			var vr = ScriptableObject.CreateInstance<VRBattleScriptableObject>();
			vr.entranceLab = entrance;
			Asset("VRBattleScriptableObject", vr);
			var bossRoom = Resources.CreatePrefab("BossRoom" + stageNo, typeof(BossRoom)).GetComponent<BossRoom>();
			bossRoom.entrancePoints = new[] { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
			Filled(bossRoom);
			Set(bossRoom, "volumeProfile", ScriptableObject.CreateInstance<VolumeProfile>());
			Set(bossRoom, "doorReplacedObject", Child(bossRoom.gameObject, "DoorReplaced"));
			Asset("BossRoom" + stageNo, bossRoom.gameObject);
		}

		/// <summary>The VR loadout list prefab with its row prefab (check mark, rarity, name, Spine icons).</summary>
		static SkillGunListCanvas LoadoutCanvasPrefab()
		{
			var item = Resources.CreatePrefab("SkillGunListItem", typeof(RectTransform), typeof(SkillGunListItem)).GetComponent<SkillGunListItem>();
			Set(item, "content", Child(item.gameObject, "Content").GetComponent<RectTransform>());
			foreach (var name in new[] { "checkSection", "iconInlineDisable" }) Set(item, name, Child(item.gameObject, name));
			foreach (var name in new[] { "checkImg", "rareImg" }) Set(item, name, Child<Image>(item.gameObject, name));
			foreach (var name in new[] { "title", "explain" }) Set(item, name, Child<LocalizeTextMeshPro>(item.gameObject, name));
			foreach (var name in new[] { "gunSkGraphic", "skillSkGraphic" }) Set(item, name, Child<SkeletonGraphic>(item.gameObject, name));
			Set(item, "rareSprites", new Sprite[10]);
			Set(item, "emissionImages", new GameObject[0]);
			var go = Resources.CreatePrefab("SkillGunListCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup), typeof(GraphicRaycaster), typeof(SkillGunListCanvas));
			var canvas = go.GetComponent<SkillGunListCanvas>();
			Set(canvas, "menuContent", Child(go, "Content").transform);
			Set(canvas, "itemPrefab", item);
			Set(canvas, "bottomLine", Child(go, "BottomLine"));
			Set(canvas, "titleText", Child<LocalizeTextMeshPro>(go, "Title"));
			Set(canvas, "allSelect", KeyInfo(go, "AllSelect"));
			return canvas;
		}

		[Fact]
		public void Job33_ChallengeMenuSavesTheChosenChallenge()
		{
			var game = NewGame();
			game.clearTimes[1] = 1000;
			Play(StageTypes.Home);
			var choice = Resources.CreatePrefab("ChoiceSetting", typeof(RectTransform), typeof(ChoiceSetting)).GetComponent<ChoiceSetting>();
			Set(choice, "title", Child<LocalizeTextMeshPro>(choice.gameObject, "Title"));
			Set(choice, "value", Child<LocalizeTextMeshPro>(choice.gameObject, "Value"));
			Set(choice, "valueRect", Child(choice.gameObject, "ValueRect").GetComponent<RectTransform>());
			var arrows = Child<ChoiceArrows>(choice.gameObject, "Arrows");
			arrows.leftArrow = Child(arrows.gameObject, "Left").GetComponent<RectTransform>();
			arrows.rightArrow = Child(arrows.gameObject, "Right").GetComponent<RectTransform>();
			Set(choice, "choiceArrows", arrows);
			var holder = new GameObject("Holder");
			holder.SetActive(false);
			var canvas = Menu<ChallengeCanvas>(holder, "ChallengeCanvas");
			Set(canvas, "choiceSettingPrefab", choice);
			var changer = Child<ChallengeChanger>(holder, "ChallengeChanger");
			Set(changer, "challengeCanvas", canvas);
			Set(changer, "arrow", Child(holder, "Arrow"));
			changer.fukidashiPoint = Bubble(holder);
			canvas.gameObject.SetActive(false);
			holder.SetActive(true);

			changer.Execute();
			Assert.True(game.hasCheckedChallenge);
			Assert.Equal(0f, Time.timeScale);
			Step(30);
			Press("<Keyboard>/rightArrow");
			Press("<Keyboard>/rightArrow");
			Press("<Keyboard>/escape");
			Until(() => Time.timeScale == 1f);
			Assert.Equal(Challenges.DashDisabled, SaveManager.Inst.data.games[0].challenge);
			NoErrors();
		}

		[Fact]
		public void Job34_PauseKeyStopsTimeAndOpensThePauseMenuUntilPressedAgain()
		{
			NewGame();
			Play(StageTypes.MidPoint);
			Step(10);

			Press("<Keyboard>/escape");
			var menu = UnityEngine.Object.FindObjectOfType<PauseMenu>();
			Assert.NotNull(menu);
			Assert.Equal(0f, Time.timeScale);
			// Player input is off except Pause; going to the title is offered at the midpoint.
			Assert.False(InputManager.Inst.MoveAction.enabled);
			Assert.True(InputManager.Inst.Pause.enabled);
			Assert.True(menu.GetComponentsInChildren<KdButton>().Last().interactable);

			Step(10);
			Press("<Keyboard>/escape");
			Until(() => Time.timeScale == 1f);
			Assert.False(menu.gameObject.activeSelf);
			Assert.True(InputManager.Inst.MoveAction.enabled);
			// Opened again: the Escape that opens it (also Cancel) does not close it.
			Step(10);
			Press("<Keyboard>/escape");
			Step(10);
			Assert.True(menu.gameObject.activeSelf);
			Assert.Equal(0f, Time.timeScale);

			// Quit guard: the game may not close during the final cut (GameManager.CanToTitle).
			GameManager.Inst.StageType = StageTypes.FinalCut;
			TransitionManager.Inst.Reload(0.1f);
			Until(() => PlayingManager.Exist() && PlayingManager.Inst.Type == StageTypes.FinalCut && PlayingManager.Inst.Player != null);
			Application.Quit();
			Assert.False(Application.HasQuit);
			NoErrors();
		}

		[Fact]
		public void Job35_PlayTimeCountsWhilePlayingAndTheStageClockStopsDuringPause()
		{
			var game = NewGame();
			Play(StageTypes.MidPoint);
			var stage0 = StageStatus.Current.PlayTime;
			var game0 = game.PlayTime;
			Step(60);
			Assert.Equal(1.0, StageStatus.Current.PlayTime - stage0, 2);
			Assert.Equal(1.0, game.PlayTime - game0, 2);

			// Paused: the run's clock stops, the save's total keeps counting.
			Press("<Keyboard>/escape");
			var stage1 = StageStatus.Current.PlayTime;
			var game1 = game.PlayTime;
			Step(60);
			Assert.Equal(stage1, StageStatus.Current.PlayTime);
			Assert.Equal(1.0, game.PlayTime - game1, 2);
			NoErrors();
		}

		[Fact]
		public void Job36_AchievementsUnlockOnlyThroughARunningPlatform()
		{
			var game = NewGame();
			game.clearChallenges[1] = game.clearChallenges[2] = game.clearChallenges[4] = 1;
			game.challenge = Challenges.BossStrong;
			Boot();
			var asked = Steamworks.SteamUserStats.AskedAchievements;
			asked.Clear();
			// Steam is not running: the manager stays off, and the challenge-clear unlock that the
			// fourth challenge clear asks for asks the platform for nothing.
			Assert.False(AchievementManager.Inst.IsInited());
			Challenge.OnClearGame();
			Assert.Empty(asked);

			// With a running platform the same unlock reaches it.
			PlatformRunning();
			Challenge.OnClearGame();
			Assert.Equal(new[] { nameof(Achievements.ChallengeClear) }, asked);
			NoErrors();
		}

		/// <summary>
		/// Stands for a platform that started (SteamAPI.Init answers false here), with nothing asked yet.
		/// </summary>
		static void PlatformRunning()
		{
			typeof(AchievementManager).GetField("isInited", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(AchievementManager.Inst, true);
			Steamworks.SteamUserStats.AskedAchievements.Clear();
		}

		[Fact]
		public void Job37_BgmCrossFadesAndResumesWhereItWasLeft()
		{
			Boot();
			var sound = SoundManager.Inst;
			var a = AudioClip.Create("A", 100f);
			var b = AudioClip.Create("B", 100f);
			sound.PlayBGM(a, 0f);
			Step(60);
			sound.PlayBGM(b, 1f);
			Step(30);
			var sources = sound.GetComponents<AudioSource>().Take(2).ToArray();
			var sa = sources.Single(x => x.clip == a);
			var sb = sources.Single(x => x.clip == b);
			Assert.InRange(sa.volume, 0.4f, 0.6f);
			Assert.InRange(sb.volume, 0.4f, 0.6f);
			Step(40);
			Assert.False(sa.isPlaying);
			Assert.Equal(1f, sb.volume);

			// A track left for a menu resumes from where it was.
			sound.ReserveBGMTime();
			sound.StopBGM();
			sound.PlayBGM(b, 0f);
			Assert.InRange(sources.Single(x => x.clip == b).time, 1.1f, 1.3f);

			// Mixer volume: half of the saved 0-100 value, in dB; 0 mutes.
			SaveManager.Inst.Global.volume.bgm = 50;
			SaveManager.Inst.Global.volume.se = 0;
			sound.UpdateAudioMixerVolume();
			var mixer = (UnityEngine.Audio.AudioMixer)typeof(SoundManager).GetField("audioMixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sound);
			mixer.GetFloat("BGMVolume", out var bgmDb);
			mixer.GetFloat("SEVolume", out var seDb);
			Assert.Equal(20 * Mathf.Log10(0.25f), bgmDb, 3);
			Assert.Equal(-80f, seDb);
			NoErrors();
		}

		[Fact]
		public void Job38_DebugClearSetEditsClearCountsAndTimes()
		{
			var game = NewGame();
			game.challenge = Challenges.BossStrong;
			Boot();
			var go = new GameObject("DebugClearSet");
			var set = go.AddComponent<DebugClearSet>();
			foreach (var name in new[] { "clearButton", "plusButton", "plus10Button", "timeButton" })
				Set(set, name, Child<Button>(go, name));
			Set(set, "text", Child<Text>(go, "Text"));
			Set(set, "inputField", Child<InputField>(go, "Input"));
			set.Init(Difficulty.Hard);
			Button ButtonOf(string name) => go.transform.Find(name).GetComponent<Button>();

			// +1: counted, given an hour when no time was set, and the challenge clear recorded.
			ButtonOf("plusButton").onClick.Invoke();
			Assert.Equal(1, game.clearNums[2]);
			Assert.Equal(3600000, game.clearTimes[2]);
			Assert.True(game.IsClear());
			Assert.Equal((int)Difficulty.Normal, game.clearChallenges[(int)Challenges.BossStrong]);
			ButtonOf("plus10Button").onClick.Invoke();
			Assert.Equal(11, game.clearNums[2]);
			// A typed time is stored as it is; clear wipes both.
			go.GetComponentInChildren<InputField>().text = "1234";
			ButtonOf("timeButton").onClick.Invoke();
			Assert.Equal(1234, game.clearTimes[2]);
			ButtonOf("clearButton").onClick.Invoke();
			Assert.Equal(0, game.clearNums[2]);
			Assert.False(game.IsClear());
			NoErrors();
		}

		// ---- rules ----

		[Fact]
		public void TimeManagerHitStopYieldsToPauseAndSlowMotionRestoresThePhysicsStep()
		{
			Boot();
			var time = TimeManager.Inst;
			// Hit-stop freezes time for its real-time length; a second one replaces the first.
			time.HitStop(0.1f);
			Assert.Equal(0f, Time.timeScale);
			Step(4);
			time.HitStop(0.1f);
			Step(4);
			Assert.Equal(0f, Time.timeScale);
			Step(4);
			Assert.Equal(1f, Time.timeScale);

			// A pause that starts during a hit-stop keeps time frozen after it ends.
			time.HitStop(0.05f);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PauseStart));
			Step(10);
			Assert.Equal(0f, Time.timeScale);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PauseEnd));
			Assert.Equal(1f, Time.timeScale);

			// Slow motion scales time and the physics step, then restores both.
			time.ToggleBossDestorySlowMotion(0.2f, 0.2f);
			Step();
			Assert.Equal(0.2f, Time.timeScale);
			Assert.Equal(0.004f, Time.fixedDeltaTime, 5);
			Step(15);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime, 5);

			// A pause that starts during slow motion keeps time frozen after it ends.
			time.ToggleBossDestorySlowMotion(0.1f, 0.2f);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PauseStart));
			Step(10);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PauseEnd));

			// Slow motion cancels a running hit-stop, so it is not cut short when the hit-stop ends.
			time.HitStop(0.2f);
			time.ToggleBossDestorySlowMotion(1f, 0.5f);
			Step(30);
			Assert.Equal(0.5f, Time.timeScale);
			Step(40);
			Assert.Equal(1f, Time.timeScale);

			// A game over ends slow motion at once.
			time.ToggleBossDestorySlowMotion(5f, 0.2f);
			Step();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.GameOver));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
			NoErrors();
		}

		[Fact]
		public void SoundManagerThrottlesRepeatsOfOneSeAndStopsThemOnGameOver()
		{
			Boot();
			var sound = SoundManager.Inst;
			var clip = AudioClip.Create("Shot", 5f);
			float[] Volumes() => sound.GetComponents<AudioSource>().Skip(2).Where(x => x.clip == clip && x.isPlaying).Select(x => x.volume).ToArray();

			// A repeat within skipSETime (the same frame) is dropped.
			sound.PlaySE(clip);
			sound.PlaySE(clip);
			Assert.Single(Volumes());
			// Repeats inside the 0.1 s window get quieter (1, 0.6, 0.25, 0.1); a fifth is dropped.
			for (int i = 0; i < 4; i++)
			{
				Step(1, 0.02f);
				sound.PlaySE(clip, 0.5f);
			}
			Assert.Equal(new[] { 1f, 0.3f, 0.125f, 0.05f }, Volumes().Select(v => (float)Math.Round(v, 3)));
			// Past the window the clip plays at full volume again.
			Step(1, 0.2f);
			sound.PlaySE(clip);
			Assert.Equal(5, Volumes().Length);
			Assert.Equal(1f, Volumes().Max());

			// A game over stops the pooled SEs.
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.GameOver));
			Assert.Empty(Volumes());
			NoErrors();
		}

		[Fact]
		public void ChallengeRulesApplyOutsideHomeAndClearsKeepTheHighestDifficulty()
		{
			var game = NewGame();
			game.challenge = Challenges.KnifeOnly | Challenges.DashDisabled;
			Play(StageTypes.Home);
			// At home no rule applies.
			Assert.False(Challenge.IsKnifeOnly());
			Assert.False(Challenge.IsDashDisabled());

			GameManager.Inst.StageType = StageTypes.MidPoint;
			TransitionManager.Inst.Reload(0.1f);
			Until(() => PlayingManager.Exist() && PlayingManager.Inst.Type == StageTypes.MidPoint && PlayingManager.Inst.Player != null);
			Assert.True(Challenge.IsKnifeOnly());
			Assert.True(Challenge.IsDashDisabled());
			Assert.False(Challenge.IsNoChoco());
			// Knife only empties the gun pool.
			GunLoader.ResetRandom();
			Assert.Equal(GunIds.None, GunLoader.GetRandomGunId());

			// Strong bosses: stages 3-4 always; the challenge adds the others but the first and last.
			game.challenge = Challenges.BossStrong;
			StageStatus.Current.stageProgress = 1;
			Assert.True(StageStatus.Current.IsStrongBoss());
			StageStatus.Current.stageProgress = 0;
			Assert.False(StageStatus.Current.IsStrongBoss());
			StageStatus.Current.stageProgress = Consts.maxStage;
			Assert.False(StageStatus.Current.IsStrongBoss());
			Assert.Equal(4, Challenge.GetCurrentChallengeNo());

			// Clears keep the highest difficulty per challenge; all four over normal earn the
			// achievement (not stored: the platform is absent).
			game.difficulty = Difficulty.Hard;
			Challenge.OnClearGame();
			game.difficulty = Difficulty.Easy;
			Challenge.OnClearGame();
			Assert.Equal((int)Difficulty.Hard, game.clearChallenges[(int)Challenges.BossStrong]);
			game.challenge = 0;
			Challenge.OnClearGame();
			Assert.Single(game.clearChallenges);
			NoErrors();
		}

		[Fact]
		public void PlayTimeStopsAtItsCapsAndWhenCountingIsOff()
		{
			var game = NewGame();
			Play(StageTypes.MidPoint);
			// The run clock stops at 10 hours, the save's total at 999 hours.
			StageStatus.Current.PlayTime = 36000 - 0.5;
			game.PlayTime = 3596400 - 0.5;
			Step(60);
			Assert.Equal(36000, StageStatus.Current.PlayTime);
			Assert.Equal(3596400, game.PlayTime);

			// With counting off (the final cut) only the save's total runs.
			StageStatus.Current.PlayTime = 10;
			game.PlayTime = 10;
			PlayingManager.Inst.IsCountPlayTime = false;
			Step(60);
			Assert.Equal(10, StageStatus.Current.PlayTime);
			Assert.Equal(11, game.PlayTime, 2);
			NoErrors();
		}
	}
}
