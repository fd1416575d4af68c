/*
 * Drives the options, key-config and language screens through simulated key and pad presses, then
 * asserts the saved global settings, the input bindings, the mixer and screen values, and the
 * localized texts that result. Most tests boot the title, open the options from the title menu as
 * a player would, and act on rows by selecting them with the EventSystem and pressing Enter or an
 * arrow key. Several tests then restart the game with Boot to check that the saved file or the
 * overrides are read back. SaveManager.Inst.Global persists between tests, so Dispose puts every
 * setting the tests touch back to its default, and removes the event listeners the tests
 * registered.
 */
using System;
using System.IO;
using System.Linq;
using Alvimex;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Jobs 5-8: options (opened from the title menu), key config, input scheme and key texts,
	/// localized text.
	/// </summary>
	public class OptionsInputTests : GameTest
	{
		/// <summary>
		/// Probes registered by the tests through Probe. Each probe adds itself as a KdSubject
		/// listener when constructed, so all of them are disposed at teardown to stop later tests
		/// from triggering their callbacks.
		/// </summary>
		readonly System.Collections.Generic.List<EventProbe> probes = new System.Collections.Generic.List<EventProbe>();

		public override void Dispose()
		{
			base.Dispose();
			probes.ForEach(p => p.Dispose());
			// The global settings outlive each test, so these resets give the next test the
			// defaults it expects, for example index 1 for the frame rate limit and no saved key
			// overrides.
			var g = SaveManager.Inst.Global;
			g.lang = Languages.En;
			g.keyConfigJson = null;
			g.volume = new VolumeSetting();
			g.vSyncCount = 1;
			g.targetFpsIndex = 1;
			g.qualityLevel = 1;
			g.isFullScreen = true;
			g.stickSensitivity = Consts.defaultSensitivity;
			g.leftStickDeadZone = Consts.defaultDeadZoneL;
			g.rightStickDeadZone = Consts.defaultDeadZoneR;
		}

		// ---------------- jobs ----------------

		[Fact]
		public void Job5_OptionsApplySoundDisplayAndPlayTimeAndSaveOnClose()
		{
			// Sliders are BGM, SE and Shake in that order. Choice rows are screen mode, quality,
			// VSync, FPS and play time, which the indexes below depend on.
			var options = OpenOptions();
			var sliders = options.GetComponentsInChildren<KdSlider>();
			var choices = options.GetComponentsInChildren<ChoiceSetting>();

			sliders[0].value = 100;                     // BGM
			sliders[1].value = 0;                       // SE
			Mixer.GetFloat("BGMVolume", out var bgmDb);
			Mixer.GetFloat("SEVolume", out var seDb);
			Assert.Equal(100, SaveManager.Inst.Global.volume.bgm);
			// BGM 100 is halved to 50, giving a mixer gain of 0.5, and 20·log10(0.5) is about
			// -6.02 dB.
			Assert.Equal(-6.02f, bgmDb, 2);
			Assert.True(seDb <= -80f);
			sliders[2].value = 40;                      // Shake: the title's camera takes it at once
			Assert.Equal(0.4f, (float)Field(CameraManager.Inst, "shakeGain"), 3);

			// Screen mode: Window, then the resolution dialog picks the first size.
			Move(choices[0].gameObject, "<Keyboard>/rightArrow");
			Assert.False(SaveManager.Inst.Global.isFullScreen);
			// Button 2 of the options opens the resolution dialog, and its first button picks
			// resolution index 0, which sets a 960-wide window.
			Submit(options.GetComponentsInChildren<KdButton>()[2].gameObject);
			Submit(Object.FindObjectOfType<Dialog>().GetComponentsInChildren<KdButton>()[0].gameObject);
			Assert.Equal(0, SaveManager.Inst.Global.resolutionIndex);
			Assert.Equal(960, Screen.width);
			Assert.False(Screen.fullScreen);

			// Quality, then VSync off enables the FPS row, whose choice sets the frame rate.
			Move(choices[1].gameObject, "<Keyboard>/leftArrow");
			Assert.Equal(0, SaveManager.Inst.Global.qualityLevel);
			Move(choices[2].gameObject, "<Keyboard>/leftArrow");
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.True(choices[3].interactable);
			// One step right on the FPS row selects the limit that sets the target frame rate to
			// 90.
			Move(choices[3].gameObject, "<Keyboard>/rightArrow");
			Assert.Equal(90, Application.targetFrameRate);
			Move(choices[4].gameObject, "<Keyboard>/rightArrow");
			Assert.True(SaveManager.Inst.Global.isShowPlaytime);

			// Back saves the global settings and applies the quality level.
			File.Delete(SaveFile);
			bool ended = false;
			Probe(SystemEventTypes.OptionEnd, () => ended = true);
			Submit(options.GetComponentsInChildren<OptionBackButton>()[0].gameObject);
			Assert.True(File.Exists(SaveFile));
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Assert.True(ended);
			Assert.False(options.gameObject.activeSelf);
			Assert.Empty(Errors);

			// A restart reads the file back and applies it.
			SaveManager.Inst.data = new PcSaveManager().data;
			FrameDriver.Reset();
			Boot();
			Mixer.GetFloat("BGMVolume", out bgmDb);
			Assert.Equal(-6.02f, bgmDb, 2);
			Assert.Equal(0.4f, (float)Field(CameraManager.Inst, "shakeGain"), 3);
			Assert.Empty(Errors);
		}

		[Fact]
		public void Job5_LanguageChosenOnTitleIsSavedReloadedAndReturnsToTitle()
		{
			RegisterFontSet(Languages.Ja, ("Title", "タイトル"), ("En", "English"));
			var options = OpenOptions();
			// Button 3 of the options is the language button.
			var langButton = options.GetComponentsInChildren<KdButton>()[3];
			Assert.True(langButton.interactable);

			Submit(langButton.gameObject);
			var dialog = Object.FindObjectOfType<Dialog>();
			// The dialog's language buttons are in the order of the Languages values, so casting
			// Ja to int picks its button.
			Submit(dialog.GetComponentsInChildren<KdButton>()[(int)Languages.Ja].gameObject);
			RunUntil(() => LangManager.Inst.FontSet.id == Languages.Ja);
			Assert.Equal(Languages.Ja, SaveManager.Inst.Global.lang);
			Assert.Equal("タイトル", LangManager.Inst.GetWord("Title"));
			// UI input stays disabled while the language reloads. The test then waits for the
			// title's save slot menu to be back and the options to be gone.
			Assert.False(InputManager.Inst.IsUIInputEnabled());
			RunUntil(() => Object.FindObjectOfType<SaveSlotCanvas>() != null && Object.FindObjectOfType<OptionCanvas>() == null);
			// Saved: a restart reads it back and starts in Japanese.
			SaveManager.Inst.data = new PcSaveManager().data;
			FrameDriver.Reset();
			Boot();
			Assert.Equal(Languages.Ja, LangManager.Inst.FontSet.id);
			Assert.Empty(Errors);
		}

		[Fact]
		public void Job6_KeyConfigRebindsWithSwapSavesAndReloadsAtBoot()
		{
			SaveManager.Inst.Global.keyConfigJson = null;
			var options = OpenOptions();
			var page = OpenKeyConfig(options, keyboard: true);
			var dash = Item(page, "Dash");

			// Dash takes F, which Interact held: Interact gets Dash's old Space.
			Submit(dash.gameObject);
			// While a rebind waits for a key, UI input is off, so the next key reaches the rebind
			// and does not move the menu.
			Assert.False(InputManager.Inst.IsUIInputEnabled());
			Press("<Keyboard>/f");
			Assert.Equal("<Keyboard>/f", InputManager.Inst.Dash.bindings[0].effectivePath);
			Assert.Equal("<Keyboard>/space", InputManager.Inst.Interact.bindings[0].effectivePath);
			Assert.True(InputManager.Inst.IsUIInputEnabled());
			Assert.Equal("F", Text(dash, "Value"));

			// Lets frames pass after the rebind before Back is submitted, as Rebind also does
			// before each Submit.
			Step(10);
			Submit(page.GetComponentInChildren<BackAndDefaultButton>().backButton.gameObject);
			Assert.Contains("<Keyboard>/f", SaveManager.Inst.Global.keyConfigJson);

			// A new start loads the overrides into the fresh actions.
			FrameDriver.Reset();
			Boot();
			Assert.Equal("<Keyboard>/f", InputManager.Inst.Dash.bindings[0].effectivePath);
			InputState.Set("<Keyboard>/f", 1f);
			Step();
			Assert.True(InputManager.Inst.Dash.WasPressedThisFrame());
			Assert.Empty(Errors);
		}

		[Fact]
		public void Job7_SchemeFollowsLastDeviceAndKeyTextsFollowTheScheme()
		{
			Boot();
			// An XInput pad is present but unused, so the scheme stays keyboard until a pad button
			// is pressed.
			InputSystem.AddDevice<XInputController>();
			var canvas = Object.FindObjectOfType<SaveSlotCanvas>();
			var deleteKey = (LocalizeTextMeshPro)Field(canvas, "deleteKey");
			var button = (ControllerButtonDisplay)Field(canvas, "controllerButtonDisplay");
			Assert.False(InputManager.Inst.UsingController);
			Assert.Equal("Delete Key", deleteKey.text);

			int changes = 0;
			Probe(SystemEventTypes.ControllerChange, () => changes++);
			// The first pad press switches the scheme and raises one ControllerChange. The delete
			// hint then swaps to the button display, which shows Y in its face colour.
			Press("<Gamepad>/buttonSouth");
			Assert.True(InputManager.Inst.UsingController);
			Assert.Equal(1, changes);
			Assert.True(button.gameObject.activeSelf);
			Assert.False(deleteKey.gameObject.activeSelf);
			var buttonText = button.GetComponentInChildren<TextMeshProUGUI>();
			Assert.Equal("Y", buttonText.text);
			Assert.Equal(KeyConverter.GetButtonColor("Y"), buttonText.color);
			Assert.NotEqual(Color.white, buttonText.color);

			// The mouse moving past the threshold switches back to keyboard and mouse.
			InputState.Set("<Mouse>/delta", new Vector2(4f, 3f));
			Step(2);
			InputState.Set("<Mouse>/delta", Vector2.zero);
			Assert.False(InputManager.Inst.UsingController);
			Assert.Equal(2, changes);
			Assert.True(deleteKey.gameObject.activeSelf);
			Assert.Equal("Delete Key", deleteKey.text);
			Assert.Empty(Errors);
		}

		[Fact]
		public void Job8_LocalizedTextTakesWordsAndFontFromTheLanguagesFontSet()
		{
			var fontSet = RegisterFontSet(Languages.En, ("Map", "Carte"), ("Key", "touche"));
			Boot();
			Assert.Same(fontSet, LangManager.Inst.FontSet);

			var label = new GameObject("Label");
			// The id is set while the object is inactive, and the word and font are applied once
			// it is activated, as the next asserts check.
			label.SetActive(false);
			var text = label.AddComponent<LocalizeTextMeshPro>();
			text.textId = "Map";
			label.SetActive(true);
			Assert.Equal("Carte", text.text);
			Assert.Same(fontSet.fontAssets[0], text.font);

			// An unknown id shows the id itself. In escaped text each {key} is replaced, and an
			// unknown key keeps its name without braces.
			text.SetId("NoSuchWord");
			Assert.Equal("NoSuchWord", text.text);
			text.SetEscapedText("{Map} {Key}: {Nope}");
			Assert.Equal("Carte touche: Nope", text.text);
			// The title's delete hint is built from the same table.
			var deleteKey = (LocalizeTextMeshPro)Field(Object.FindObjectOfType<SaveSlotCanvas>(), "deleteKey");
			// The title's delete hint takes "touche" for Key from the registered English table.
			Assert.Equal("Delete touche", deleteKey.text);
			Assert.Empty(Errors);
		}

		// ---------------- rules ----------------

		[Fact]
		public void KeyConverter_TextAndColourFollowBindingSchemeAndPad()
		{
			Boot();
			// Numpad keys are shown with a "Num" prefix whatever display name is passed, and
			// "Minus" becomes "-".
			Assert.Equal("Num 1", KeyConverter.ConvertKeyText("<Keyboard>/numpad1", "1"));
			Assert.Equal("Num Enter", KeyConverter.ConvertKeyText("<Keyboard>/numpadEnter", "Num Enter"));
			Assert.Equal("Q", KeyConverter.ConvertKeyText("<Keyboard>/q", "Q"));
			Assert.Equal("-", KeyConverter.ConvertKeyText("Minus"));
			Assert.Equal("Plus", KeyConverter.ConvertKeyText("Plus"));

			InputManager.Inst.Map.ApplyBindingOverride(0, "<Keyboard>/numpad5");
			Assert.Equal("Num 5", KeyConverter.GetInputDisplayText(InputManager.Inst.Map));
			// On keyboard every face label keeps its colour; unknown labels are white.
			Assert.Equal(new Color(0.81f, 0.13f, 0.14f), KeyConverter.GetButtonColor("B"));
			Assert.Equal(Color.white, KeyConverter.GetButtonColor("LB"));

			// A pad that is not XInput shows every button white.
			InputSystem.AddDevice<Gamepad>("Gamepad");
			Press("<Gamepad>/buttonEast");
			Assert.True(InputManager.Inst.UsingController);
			// On that pad the Map action's binding is shown as "Select", and face colours fall
			// back to white.
			Assert.Equal("Select", KeyConverter.GetInputDisplayText(InputManager.Inst.Map));
			Assert.Equal(Color.white, KeyConverter.GetButtonColor("A"));
			Assert.Empty(Errors);
		}

		[Fact]
		public void LangManager_LookupsAndConvertText()
		{
			RegisterFontSet(Languages.En, ("a", "x"), ("b", "{a}"));
			Boot();
			var lang = LangManager.Inst;
			Assert.True(lang.IsExist("a"));
			Assert.False(lang.IsExist("c"));
			Assert.Equal("c", lang.GetWord("c"));
			// Words are looked up per {key}, and an unknown key stays as its name, so "{c}" gives
			// "c". A lone "{" with no closing brace is left as it is.
			Assert.Equal("x-x-c", lang.ConvertText("{a}-{a}-{c}"));
			// One pass only: a word that itself holds braces is not expanded again.
			Assert.Equal("{a}", lang.ConvertText("{b}"));
			Assert.Equal("no keys {", lang.ConvertText("no keys {"));
		}

		[Fact]
		public void SoundVolume_IsHalvedToMixerDecibelsAndZeroMutes()
		{
			Boot();
			var g = SaveManager.Inst.Global;
			// Volumes are whole numbers halved before use. BGM 50 becomes 25, a gain of 0.25, or
			// about -12.04 dB.
			g.volume.bgm = 50; g.volume.se = 1;
			SoundManager.Inst.UpdateAudioMixerVolume();
			Mixer.GetFloat("BGMVolume", out var bgm);
			Mixer.GetFloat("SEVolume", out var se);
			Assert.Equal(20f * (float)Math.Log10(0.25), bgm, 3);
			// 1 / 2 is 0 in whole numbers: the lowest step already mutes.
			Assert.True(se <= -80f);
			g.volume.se = 100;
			SoundManager.Inst.UpdateAudioMixerVolume();
			Mixer.GetFloat("SEVolume", out se);
			// SE 100 halves to 50, a gain of 0.5, or about -6.02 dB.
			Assert.Equal(20f * (float)Math.Log10(0.5), se, 3);
		}

		[Fact]
		public void OptionValues_AreClampedByValidateSlidersAndChoiceEnds()
		{
			// Each field starts outside its range, and volume starts null, so Validate must clamp
			// each one and build a new volume at 50/50.
			var g = new GlobalData { lang = (Languages)99, resolutionIndex = -3, qualityLevel = 7, vSyncCount = 2, targetFpsIndex = 40, shakeGain = 300, stickSensitivity = -1, leftStickDeadZone = 500, rightStickDeadZone = -5, volume = null };
			g.Validate();
			Assert.Equal(Enum.GetValues(typeof(Languages)).Length - 1, (int)g.lang);
			Assert.Equal((0, 2, 1, Consts.fpsLimits.Length - 1, 100), (g.resolutionIndex, g.qualityLevel, g.vSyncCount, g.targetFpsIndex, g.shakeGain));
			Assert.Equal((0, Consts.deadZoneMax, 0), (g.stickSensitivity, g.leftStickDeadZone, g.rightStickDeadZone));
			Assert.Equal((50, 50), (g.volume.bgm, g.volume.se));

			// Sliders stop at 0..100; choice rows stop at their ends instead of looping.
			SaveManager.Inst.Global.vSyncCount = 0;
			SaveManager.Inst.Global.targetFpsIndex = Consts.fpsLimits.Length - 1;
			var options = OpenOptions();
			var bgm = options.GetComponentsInChildren<KdSlider>()[0];
			// The slider stops at 100, so 250 stores 100.
			bgm.value = 250;
			Assert.Equal(100, SaveManager.Inst.Global.volume.bgm);
			var fps = options.GetComponentsInChildren<ChoiceSetting>()[3];
			Move(fps.gameObject, "<Keyboard>/rightArrow");
			Assert.Equal(Consts.fpsLimits.Length - 1, SaveManager.Inst.Global.targetFpsIndex);
			// The last FPS limit and VSync on both leave the target frame rate at -1.
			Assert.Equal(-1, Application.targetFrameRate);
			// VSync on disables the FPS row and frees the frame rate.
			Move(options.GetComponentsInChildren<ChoiceSetting>()[2].gameObject, "<Keyboard>/rightArrow");
			Assert.False(fps.interactable);
			Assert.Equal(-1, Application.targetFrameRate);
			Assert.Empty(Errors);
		}

		[Fact]
		public void KeyConfig_ConflictRulesOnKeyboard()
		{
			var page = OpenKeyConfig(OpenOptions(), keyboard: true);
			var im = InputManager.Inst;

			// Fire and AimLock may share a key; leaving the shared key for one held by another
			// action empties that action instead of swapping the shared key onto it.
			Rebind(page, "Fire", "<Keyboard>/leftCtrl");
			Assert.Equal("<Keyboard>/leftCtrl", im.AimLock.bindings[0].effectivePath);
			Assert.True(im.IsAimLockAndFireAreSameKey());
			// F belongs to Interact. AimLock leaving the shared key empties Interact, which then
			// shows "NoConfig", and Fire keeps leftCtrl.
			Rebind(page, "AimLock", "<Keyboard>/f");
			Assert.Equal("<Keyboard>/leftCtrl", im.Fire.bindings[0].effectivePath);
			Assert.Equal("", im.Interact.bindings[0].effectivePath);
			Assert.Equal("NoConfig", Text(Item(page, "Interact"), "Value"));

			// Cancel taking Map's key would swap Escape onto Map: only Cancel may hold Escape.
			Rebind(page, "Cancel", "<Keyboard>/m");
			Assert.Equal("<Keyboard>/m", im.Cancel.bindings[0].effectivePath);
			Assert.Equal("", im.Map.bindings[0].effectivePath);

			// A movement key is copied to the menu's Navigate; the mouse is refused for it.
			Rebind(page, "left", "<Keyboard>/j");
			Assert.Equal("<Keyboard>/j", im.Navigate.bindings[3].effectivePath);
			Rebind(page, "up", "<Mouse>/rightButton");
			Assert.True(IsBinding(Item(page, "up")));
			Press("<Keyboard>/escape");
			Assert.Equal("<Keyboard>/w", im.MoveAction.bindings[1].effectivePath);

			// Default clears only the keyboard overrides.
			im.Dash.ApplyBindingOverride(1, "<Gamepad>/buttonSouth");
			Step(10);
			Submit(page.GetComponentInChildren<BackAndDefaultButton>().defaultButton.gameObject);
			Assert.Equal("<Mouse>/leftButton", im.Fire.bindings[0].effectivePath);
			Assert.Equal("<Keyboard>/a", im.MoveAction.bindings[3].effectivePath);
			Assert.Equal("<Gamepad>/buttonSouth", im.Dash.bindings[1].effectivePath);
			Assert.Empty(Errors);
		}

		[Fact]
		public void KeyConfig_ControllerPageRebindsDpadSticksAndDefaults()
		{
			var page = OpenKeyConfig(OpenOptions(), keyboard: false);
			var im = InputManager.Inst;
			InputSystem.AddDevice<Gamepad>("Gamepad");
			var sliders = page.GetComponentsInChildren<KdSlider>();

			// A d-pad direction on an action takes the d-pad off Move.
			Rebind(page, "Map", "<Gamepad>/dpad/up");
			Assert.Equal("<Gamepad>/dpad/up", im.Map.bindings[1].effectivePath);
			Assert.Equal("", im.MoveAction.bindings[6].effectivePath);
			// Escape cancels a pad rebind; Start cancels too.
			Rebind(page, "Dash", "<Keyboard>/escape");
			Assert.Equal("<Gamepad>/leftTrigger", im.Dash.bindings[1].effectivePath);
			Rebind(page, "Dash", "<Gamepad>/start");
			Assert.Equal("<Gamepad>/leftTrigger", im.Dash.bindings[1].effectivePath);
			// The south button (also Select) ends a rebind without starting another.
			Rebind(page, "Dash", "<Gamepad>/buttonSouth");
			Assert.Equal("<Gamepad>/buttonSouth", im.Dash.bindings[1].effectivePath);
			Assert.False(IsBinding(Item(page, "Dash")));
			Assert.True(InputManager.Inst.IsUIInputEnabled());

			// Sensitivity 12 (default 2) gives x2.0: half the stick counts as full; dead zones gate.
			sliders[0].value = 12;
			sliders[1].value = 30;
			sliders[2].value = 50;
			Assert.Equal(2f, im.StickSensitivity, 3);
			Assert.Equal("x2.0", Text(sliders[0], "Value"));
			InputState.Set("<Gamepad>/leftStick", new Vector2(0.25f, 0f));
			InputState.Set("<Gamepad>/rightStick", new Vector2(0f, 0.45f));
			Step();
			// Stick values below the dead zones of 30 and 50 give zero. The larger values below
			// pass, with Movement.x at 0.5 and Aim.y at 0.6.
			Assert.Equal(Vector2.zero, im.Movement);
			Assert.Equal(Vector2.zero, im.Aim);
			InputState.Set("<Gamepad>/leftStick", new Vector2(0.35f, 0f));
			InputState.Set("<Gamepad>/rightStick", new Vector2(0f, 0.6f));
			Step();
			Assert.Equal(0.5f, im.Movement.x, 3);
			Assert.Equal(0.6f, im.Aim.y, 3);

			// Default puts the d-pad and the stick values back.
			Step(10);
			Submit(page.GetComponentInChildren<BackAndDefaultButton>().defaultButton.gameObject);
			// Default restores Map to select, the d-pad on MoveAction, and the default stick
			// settings, which give a sensitivity of 1.
			Assert.Equal("<Gamepad>/select", im.Map.bindings[1].effectivePath);
			Assert.Equal("<Gamepad>/dpad", im.MoveAction.bindings[6].effectivePath);
			Assert.Equal((Consts.defaultSensitivity, Consts.defaultDeadZoneL), (SaveManager.Inst.Global.stickSensitivity, SaveManager.Inst.Global.leftStickDeadZone));
			Assert.Equal(1f, im.StickSensitivity, 3);
			Assert.Empty(Errors);
		}

		// ---------------- helpers ----------------

		static string SaveFile => Path.Combine(Application.persistentDataPath, "data.save");
		static AudioMixer Mixer => (AudioMixer)Field(SoundManager.Inst, "audioMixer");

		/// <summary>
		/// Reads an instance field, public or not, by name. It checks each type up the base chain,
		/// because GetField does not return private fields declared on a base class. It throws
		/// MissingFieldException when no type in the chain declares the name.
		/// </summary>
		static object Field(object target, string name)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		static void Select(GameObject row)
		{
			EventSystem.current.SetSelectedGameObject(row);
		}

		/// <summary>
		/// Selects the row in the EventSystem and presses Enter, so the press goes to that row's
		/// submit handler.
		/// </summary>
		static void Submit(GameObject row)
		{
			Select(row);
			Press("<Keyboard>/enter");
		}

		/// <summary>
		/// Selects the row and presses an arrow key. On choice rows and sliders this changes the
		/// value rather than the selection.
		/// </summary>
		static void Move(GameObject row, string key)
		{
			Select(row);
			Press(key);
		}

		/// <summary>
		/// Searches inactive children too, and throws if no text of that name exists.
		/// </summary>
		static string Text(Component row, string child) =>
			row.GetComponentsInChildren<LocalizeTextMeshPro>(true).First(t => t.name == child).text;

		/// <summary>
		/// Finds the binding row whose displayed Title text equals the given action name. The match
		/// is made on the shown text, so it depends on the words of the current language.
		/// </summary>
		static BindingItem Item(KeyConfigCanvas page, string action) =>
			page.GetComponentsInChildren<BindingItem>().First(i => Text(i, "Title") == action);

		/// <summary>
		/// A rebind is in progress exactly while the item holds a rebind operation.
		/// </summary>
		static bool IsBinding(BindingItem item) => Field(item, "rebindOperation") != null;

		/// <summary>
		/// Waits ten frames, opens the row's rebind with Enter, then presses the given control as
		/// the new binding or as a cancel.
		/// </summary>
		static void Rebind(KeyConfigCanvas page, string action, string control)
		{
			Step(10);
			Submit(Item(page, action).gameObject);
			Press(control);
		}

		/// <summary>
		/// Builds a font set for one language with three empty font assets, no materials and the
		/// given word pairs. It stores the set through Asset under "FontSet_" plus the language,
		/// and returns it so tests can compare the fonts.
		/// </summary>
		FontSetScriptableObject RegisterFontSet(Languages lang, params (string key, string word)[] words)
		{
			var fontSet = ScriptableObject.CreateInstance<FontSetScriptableObject>();
			fontSet.id = lang;
			fontSet.fontAssets = new[] { ScriptableObject.CreateInstance<TMP_FontAsset>(), ScriptableObject.CreateInstance<TMP_FontAsset>(), ScriptableObject.CreateInstance<TMP_FontAsset>() };
			fontSet.bMaterials = fontSet.ebMaterials = fontSet.rgMaterials = new Material[0];
			fontSet.words = ScriptableObject.CreateInstance<WordScriptableObject>();
			fontSet.words.wordPairs = words.Select(w => new WordPair(w.key, w.word)).ToArray();
			Asset("FontSet_" + lang, fontSet);
			return fontSet;
		}

		/// <summary>
		/// Boots the title, closes the save slot menu (Escape) and opens the options with the title
		/// menu's option button, as a player does.
		/// </summary>
		OptionCanvas OpenOptions()
		{
			// Waits until the save slot menu accepts input, closes it with Escape, then moves down
			// once to the option button and presses Enter. Before returning, it waits until the
			// options canvas is interactable.
			Boot();
			RunUntil(() => Object.FindObjectOfType<SaveSlotCanvas>()?.GetComponent<CanvasGroup>().interactable == true);
			Press("<Keyboard>/escape");
			Press("<Keyboard>/downArrow");
			Press("<Keyboard>/enter");
			var options = Object.FindObjectOfType<OptionCanvas>();
			RunUntil(() => options.GetComponent<CanvasGroup>().interactable);
			return options;
		}

		static KeyConfigCanvas OpenKeyConfig(OptionCanvas options, bool keyboard)
		{
			// Button 0 opens the controller page and button 1 the keyboard page. Single throws
			// unless exactly one key-config page exists under the options.
			Submit(options.GetComponentsInChildren<KdButton>()[keyboard ? 1 : 0].gameObject);
			return options.GetComponentsInChildren<KeyConfigCanvas>().Single();
		}

		void Probe(SystemEventTypes type, Action action) => probes.Add(new EventProbe(type, action));

		/// <summary>
		/// Listener that runs an action for one system event type and ignores the others. It
		/// registers itself in the constructor and unregisters in Dispose.
		/// </summary>
		sealed class EventProbe : Alvimex.IObserver<SystemEventData>, IDisposable
		{
			readonly SystemEventTypes type;
			readonly Action action;
			public EventProbe(SystemEventTypes type, Action action) { this.type = type; this.action = action; KdSubject.AddListener<SystemEventData>(this); }
			public void OnTrigger(SystemEventData e) { if (e.eventType == type) action(); }
			public void Dispose() => KdSubject.RemoveListener<SystemEventData>(this);
		}
	}
}
