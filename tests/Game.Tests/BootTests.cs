/*
 * Checks that booting with uninitialized global save data creates three game slots, takes the
 * language from the system language, applies the stored quality level, loads common assets, and
 * still lets the game quit with no play in progress.
 */
using Alvimex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void FirstBootAppliesSystemLanguageAndSettingsAndLoadsCommonAssets()
		{
			// Clearing this flag sends Boot down the first-boot path, which the test checks by
			// reading the language from the system setting.
			SaveManager.Inst.Global.initialized = false;
			Application.systemLanguage = SystemLanguage.Japanese;
			SaveManager.Inst.Global.qualityLevel = 2;

			Boot();

			Assert.Equal(3, SaveManager.Inst.data.games.Length);
			Assert.Equal(Languages.Ja, SaveManager.Inst.Global.lang);
			Assert.True(SaveManager.Inst.Global.initialized);
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.True(GameManager.Inst.IsCommonAssetLoaded);
			Assert.Equal(Languages.Ja, LangManager.Inst.FontSet.id);
			Assert.Empty(Errors);

			// No play in progress: the quit guard lets the game close.
			Application.Quit();
			Assert.True(Application.HasQuit);
			// The system language is set on the static Application, so it is put back to English
			// here.
			Application.systemLanguage = SystemLanguage.English;
		}
	}
}
