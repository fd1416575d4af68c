/*
 * Tests for the title's save slot menu and the save data behind it. BootTitle boots with slot 0
 * current and waits for the slot menu to take input. The tests then send keyboard presses to the
 * focused slot and check SaveManager.Inst, GameManager.Inst and a fresh PcSaveManager that reads
 * data.save back. The later tests call GameData, SaveData and GlobalData directly to check the
 * clamping in Validate, the exp levels and DeepCopy.
 */
using System;
using System.IO;
using System.Linq;
using Alvimex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>Title save slots (jobs 2, 3) and the save itself (job 4), with the data rules under them.</summary>
	public class SaveTests : GameTest
	{
		/// <summary>
		/// The file that PcSaveManager writes and a new PcSaveManager reads back.
		/// </summary>
		static string SaveFile => Path.Combine(DataPath, "data.save");

		static GameData Slot(bool created = true, int progress = -1)
		{
			var game = new GameData { saveCreated = created };
			// A negative progress keeps GameData's default stage status. Zero or more replaces it
			// with a fresh one at that progress.
			if (progress >= 0) game.stageStatus = new StageStatus { stageProgress = progress };
			game.Validate();
			return game;
		}

		/// <summary>Boots the title and waits for its save slot menu to take input.</summary>
		SaveSlot[] BootTitle()
		{
			SaveManager.Inst.SetSaveIndex(0);
			Boot();
			RunUntil(() => Object.FindObjectOfType<SaveSlotCanvas>()?.GetComponent<CanvasGroup>().interactable == true);
			// The slots come back in hierarchy order, and the tests use that index as the save
			// slot index.
			return Object.FindObjectOfType<SaveSlotCanvas>().GetComponentsInChildren<SaveSlot>();
		}

		static void Focus(SaveSlot slot) => EventSystem.current.SetSelectedGameObject(slot.gameObject);

		static Dialog OpenDialog()
		{
			var dialog = Object.FindObjectOfType<Dialog>();
			Assert.NotNull(dialog);
			// Key presses are sent only after the dialog's CanvasGroup is interactable.
			RunUntil(() => dialog.GetComponent<CanvasGroup>().interactable);
			return dialog;
		}

		[Fact]
		public void Job2_SelectOnEmptySlotCreatesAndSavesItThenLoadsStageAtHome()
		{
			SaveManager.Inst.data.games[1] = Slot(created: false);
			var slots = BootTitle();
			// Deleting the file after boot means the fresh PcSaveManager below can see only what
			// selecting the slot writes.
			File.Delete(SaveFile);
			// Escape closes the slot menu onto the title menu; Enter on its start button reopens it.
			var canvas = Object.FindObjectOfType<SaveSlotCanvas>();
			Press("<Keyboard>/escape");
			Assert.False(canvas.gameObject.activeSelf);
			Assert.Equal("Start", EventSystem.current.currentSelectedGameObject.name);
			Press("<Keyboard>/enter");
			RunUntil(() => canvas.GetComponent<CanvasGroup>().interactable);

			Focus(slots[1]);
			Press("<Keyboard>/enter");

			Assert.True(SaveManager.Inst.Game.saveCreated);
			// A new PcSaveManager reads the file, so this checks that slot 1 was written, not just
			// changed in memory.
			Assert.True(new PcSaveManager().data.games[1].saveCreated);
			Assert.Equal(StageTypes.Home, GameManager.Inst.StageType);
			RunUntil(() => SceneManager.GetActiveScene().name == "Stage");
			Assert.Empty(Errors);
		}

		[Fact]
		public void ContinuedSlotGoesToMidPointOrToLastBossRoadWhenTheLastBossIsNext()
		{
			SaveManager.Inst.data.games[0] = Slot(progress: 2);
			SaveManager.Inst.data.games[2] = Slot(progress: Consts.maxStage);
			var slots = BootTitle();
			Focus(slots[0]);
			Press("<Keyboard>/enter");
			Assert.Equal(StageTypes.MidPoint, GameManager.Inst.StageType);

			// FrameDriver is reset before each new boot of the title.
			FrameDriver.Reset();
			slots = BootTitle();
			Focus(slots[2]);
			Press("<Keyboard>/enter");
			Assert.Equal(StageTypes.LastBossRoad, GameManager.Inst.StageType);
			// progress 2 gives MidPoint, Consts.maxStage gives LastBossRoad at that stage number,
			// and 0 gives Home.
			Assert.Equal(Consts.maxStage, GameManager.Inst.StageNo);
			// A created slot that was never played (progress 0) is a new game.
			SaveManager.Inst.data.games[1] = Slot(progress: 0);
			FrameDriver.Reset();
			slots = BootTitle();
			Focus(slots[1]);
			Press("<Keyboard>/enter");
			Assert.Equal(StageTypes.Home, GameManager.Inst.StageType);
			Assert.Empty(Errors);
		}

		[Fact]
		public void Job3_DeleteKeyOnFocusedSlotConfirmedResetsSlotAndRewritesFile()
		{
			var game = Slot();
			game.PlayCount = 7;
			// Two boss bits set, so the slot shows two icons.
			game.bossPlayData.beat = BossFlags.Kani | (BossFlags)(1 << 5);
			SaveManager.Inst.data.games[2] = game;
			var slots = BootTitle();
			var icons = slots[2].transform.Find("Icons");
			Assert.Equal(2, icons.childCount);
			// The file is written first, so the rewrite after the delete can be seen.
			SaveManager.Inst.SaveGlobal();

			Focus(slots[2]);
			Press("<Keyboard>/delete");
			OpenDialog();
			Press("<Keyboard>/upArrow"); // the dialog opens on No; Yes is above it
			Press("<Keyboard>/enter");

			Assert.False(SaveManager.Inst.data.games[2].saveCreated);
			var file = new PcSaveManager().data.games[2];
			// On disk the slot is reset too: not created and PlayCount 0, down from 7.
			Assert.Equal((false, 0), (file.saveCreated, file.PlayCount));
			Assert.Null(Object.FindObjectOfType<Dialog>());
			Assert.Equal(0, icons.childCount);
			Assert.False(slots[2].transform.Find("playCountText").gameObject.activeSelf);
			Assert.Empty(Errors);
		}

		[Fact]
		public void DeleteNeedsAFocusedSlotAndAYesAnswer()
		{
			SaveManager.Inst.data.games[0] = Slot(progress: 1);
			var slots = BootTitle();
			// With no slot focused, Delete opens no dialog.
			EventSystem.current.SetSelectedGameObject(null);
			Press("<Keyboard>/delete");
			Assert.Null(Object.FindObjectOfType<Dialog>());

			Focus(slots[0]);
			Press("<Keyboard>/delete");
			OpenDialog();
			Press("<Keyboard>/enter"); // No is the default answer
			Assert.Null(Object.FindObjectOfType<Dialog>());
			Assert.True(SaveManager.Inst.data.games[0].saveCreated);

			Focus(slots[0]);
			Press("<Keyboard>/delete");
			OpenDialog();
			Press("<Keyboard>/escape"); // cancel answers No
			Assert.Null(Object.FindObjectOfType<Dialog>());
			Assert.True(SaveManager.Inst.data.games[0].saveCreated);
			Assert.Empty(Errors);
		}

		[Fact]
		public void Job4_SaveWritesFileThatANewSaveManagerLoadsBack()
		{
			new GameObject("Achievements").AddComponent<AchievementManager>();
			var save = SaveManager.Inst;
			save.data.games[1] = Slot();
			save.SetSaveIndex(1);
			save.Game.PlayCount = 12;
			save.Game.findGuns[3] = true;
			save.Game.stageStatus = new StageStatus { stageProgress = 3 };
			save.Save();
			// Written after Save, so the global settings reach the file only through SaveGlobal.
			save.Global.shakeGain = 40;
			save.SaveGlobal();

			var loaded = new PcSaveManager();

			Assert.Equal(12, loaded.data.games[1].PlayCount);
			Assert.True(loaded.data.games[1].findGuns[3]);
			Assert.Equal(3, loaded.data.games[1].stageStatus.stageProgress);
			Assert.Equal(40, loaded.Global.shakeGain);
			Assert.Equal(loaded.data.games[0].PlayCount, loaded.Game.PlayCount); // slot 0 is current after a load
			// shakeGain goes back to 100 so that later tests start from that value.
			save.Global.shakeGain = 100;
			Assert.Empty(Errors);
		}

		[Fact]
		public void LoadClampsOutOfRangeValuesAndReplacesACorruptFile()
		{
			new GameObject("Achievements").AddComponent<AchievementManager>();
			var save = SaveManager.Inst;
			save.SetSaveIndex(0);
			save.Global.shakeGain = 500;
			save.Global.volume = null;
			save.SaveGlobal();
			var loaded = new PcSaveManager();
			// shakeGain 500 loads as 100, and a null volume loads with bgm 50.
			Assert.Equal(100, loaded.Global.shakeGain);
			Assert.Equal(50, loaded.Global.volume.bgm);
			// Validate puts the shared settings back in range before the corrupt-file part.
			save.Global.Validate();

			// A 4-byte file that cannot be read: the load deletes it, logs exactly one error and
			// starts with three empty slots.
			File.WriteAllBytes(SaveFile, new byte[] { 1, 2, 3, 4 });
			var fresh = new PcSaveManager();
			Assert.False(File.Exists(SaveFile));
			Assert.Single(Errors);
			Assert.Equal(3, fresh.data.games.Length);
			Assert.All(fresh.data.games, g => Assert.False(g.saveCreated));
			Assert.NotNull(fresh.Game);
			fresh.SaveGlobal();
			Assert.Equal(3, new PcSaveManager().data.games.Length);
		}

		[Fact]
		public void ValidateFillsMissingPartsAndClampsSettings()
		{
			var data = new SaveData { games = new[] { new GameData() } };
			data.Validate();
			Assert.NotNull(data.global);
			// One game is filled up to three, and every game gets clearChallenges.
			Assert.Equal(3, data.games.Length);
			Assert.All(data.games, g => Assert.NotNull(g.clearChallenges));

			var kept = new GameData { clearNums = null };
			kept.clearChallenges = new() { [2] = 1 };
			var full = new SaveData { global = new GlobalData(), games = new[] { kept, new GameData(), new GameData() } };
			full.Validate();
			// Slots that are already there are kept as the same objects, with only their null
			// parts filled in.
			Assert.Same(kept, full.games[0]);
			Assert.Equal(3, kept.clearNums.Length);
			Assert.Equal(1, kept.clearChallenges[2]);

			var high = new GlobalData
			{
				lang = (Languages)99, resolutionIndex = 99, qualityLevel = 9, vSyncCount = 5, targetFpsIndex = 99, shakeGain = 101,
				stickSensitivity = 999, leftStickDeadZone = 999, rightStickDeadZone = 999, volume = new VolumeSetting { bgm = 150, se = 101 },
			};
			high.Validate();
			Assert.Equal(Enum.GetValues(typeof(Languages)).Length - 1, (int)high.lang);
			Assert.Equal(Consts.resolutionSet.Length - 1, high.resolutionIndex);
			// Values above range are clamped to the top: quality 2, vSync 1, last fps index, shake
			// 100.
			Assert.Equal((2, 1, Consts.fpsLimits.Length - 1, 100), (high.qualityLevel, high.vSyncCount, high.targetFpsIndex, high.shakeGain));
			Assert.Equal((Consts.sensitivityMax, Consts.deadZoneMax, Consts.deadZoneMax), (high.stickSensitivity, high.leftStickDeadZone, high.rightStickDeadZone));
			Assert.Equal((100, 100), (high.volume.bgm, high.volume.se));

			var low = new GlobalData
			{
				lang = (Languages)(-1), resolutionIndex = -1, qualityLevel = -1, vSyncCount = -1, targetFpsIndex = -1, shakeGain = -1,
				stickSensitivity = -1, leftStickDeadZone = -1, rightStickDeadZone = -1, volume = new VolumeSetting { bgm = -5, se = -1 },
			};
			low.Validate();
			// Every value below range is clamped to 0.
			Assert.Equal((0, 0, 0, 0, 0, 0), ((int)low.lang, low.resolutionIndex, low.qualityLevel, low.vSyncCount, low.targetFpsIndex, low.shakeGain));
			Assert.Equal((0, 0, 0, 0, 0), (low.stickSensitivity, low.leftStickDeadZone, low.rightStickDeadZone, low.volume.bgm, low.volume.se));
		}

		[Fact]
		public void ExpGivesLevelsByRunningTotalsAndValuesAreCapped()
		{
			var game = new GameData();
			int Level(int exp) { game.Exp = exp; return game.GetLevel(); }
			// The thresholds are running totals: 50 reaches level 1, 130 and 219 stay on 2, 220
			// reaches 3, and 3720 reaches the top level 10.
			Assert.Equal(0, Level(49));
			Assert.Equal(1, Level(50));
			Assert.Equal(2, Level(130));
			Assert.Equal(2, Level(219));
			Assert.Equal(3, Level(220));
			Assert.Equal(9, Level(3719));
			Assert.False(game.IsExpMax());
			Assert.Equal(10, Level(3720));
			Assert.True(game.IsExpMax());

			game.Exp = 20000;
			game.StockedExp = -5;
			game.PlayCount = 100000;
			game.PlayTime = 4000000;
			// Exp is capped at 10000, StockedExp at 0..10000, PlayCount at 99999, and PlayTime at
			// 3596400 (999 × 3600).
			Assert.Equal((10000, 0, 99999, 3596400d), (game.Exp, game.StockedExp, game.PlayCount, game.PlayTime));
			game.Exp = -1;
			game.StockedExp = 12000;
			Assert.Equal((0, 10000), (game.Exp, game.StockedExp));
		}

		[Fact]
		public void DeepCopyAndSaveKeepTheCurrentGameApartFromTheSlots()
		{
			new GameObject("Achievements").AddComponent<AchievementManager>();
			var original = Slot(progress: 1);
			original.findGuns[2] = true;
			original.clearTimes[1] = 300;
			// The copy has its own arrays, stage status and boss data, so none of the edits below
			// reach the original.
			var copy = original.DeepCopy();
			copy.findGuns[2] = false;
			copy.clearTimes[1] = 0;
			copy.stageStatus.stageProgress = 4;
			copy.bossPlayData.beat = BossFlags.Kani;
			Assert.True(original.findGuns[2]);
			Assert.Equal(300, original.clearTimes[1]);
			Assert.Equal(1, original.stageStatus.stageProgress);
			Assert.Equal((BossFlags)0, original.bossPlayData.beat);
			Assert.True(copy.useVRGuns[1]);

			var save = SaveManager.Inst;
			save.data.games[2] = original;
			save.SetSaveIndex(2);
			save.Game.PlayCount = 5;
			// save.Game is separate from the stored slot until Save copies it in.
			Assert.Equal(0, save.data.games[2].PlayCount); // not stored until Save
			save.Save();
			save.Game.PlayCount = 6;
			Assert.Equal(5, save.data.games[2].PlayCount);
			// Selecting the slot again reloads it from the stored data.
			save.SetSaveIndex(2);
			Assert.Equal(5, save.Game.PlayCount); // unsaved changes are dropped
		}

		[Fact]
		public void ExpLevelBonusesAddUpAndHardModeGetsNone()
		{
			BootTitle();
			GameManager.Inst.StageType = StageTypes.Dungeon;
			// Its Awake reads the stage type, so StageType is set before it is created.
			new GameObject("Stage").AddComponent<PlayingManager>(); // the Stage scene's manager (its Awake reads the stage type)

			PlayerStatus Init(int exp, Difficulty difficulty = Difficulty.Normal)
			{
				var game = SaveManager.Inst.Game;
				game.Exp = exp;
				game.difficulty = difficulty;
				game.stageStatus = new StageStatus();
				game.playerStatus = new PlayerStatus();
				game.playerStatus.Init();
				return game.playerStatus;
			}

			var none = Init(0);
			Assert.Equal((0, 0, 0, 0, 0, 100), (none.InstantHp, none.knifeDamageAdd, none.Money, none.ShopDiscount, none.revivableHp, none.DamagePercent));
			Assert.Equal(Consts.defaultMaxHp, none.MaxHp);
			int baseAmmo = none.EquipedGun.ammo;

			// 3720 exp is level 10, which gives every bonus: 1 instant hp, knife +5, 20 money, 20%
			// discount, revivable hp 3, damage 120%, +1 max hp, +100 ammo and the boss-chest flag.
			var top = Init(3720);
			Assert.Equal((1, 5, 20, 20, 3, 120), (top.InstantHp, top.knifeDamageAdd, top.Money, top.ShopDiscount, top.revivableHp, top.DamagePercent));
			Assert.Equal((Consts.defaultMaxHp + 1, Consts.defaultMaxHp + 1), (top.MaxHp, top.Hp));
			Assert.Equal(baseAmmo + 100, top.EquipedGun.ammo);
			Assert.Equal(0.2f, top.maxAmmoUpRate, 3);
			Assert.True(StageStatus.Current.expBonusHpPlusBossTreasure);

			// Exp 120 is level 2, which gives only 1 instant hp and +50 ammo.
			var two = Init(120); // level 2: the first two bonuses only
			Assert.Equal((1, baseAmmo + 50, 0, 0), (two.InstantHp, two.EquipedGun.ammo, two.knifeDamageAdd, two.Money));
			Assert.False(StageStatus.Current.expBonusHpPlusBossTreasure);

			// On Hard the same exp gives no bonus.
			var hard = Init(3720, Difficulty.Hard);
			Assert.Equal((0, 0, 0, 100, baseAmmo), (hard.InstantHp, hard.Money, hard.revivableHp, hard.DamagePercent, hard.EquipedGun.ammo));
			Assert.Empty(Errors);
			// Slot 0 is made current again for the tests that follow.
			SaveManager.Inst.SetSaveIndex(0);
		}
	}
}
