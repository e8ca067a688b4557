/*
 * Boots the game scene through Play and checks the main menu: a first and a second boot on one
 * data folder, the tab buttons, the Escape quit dialog, progress deletion that only an editor
 * build offers, and two animation components added by hand. Each case drives the scene with typed
 * commands, mostly starting with "wait 7" to get past the logo, and reads names and texts back
 * through Play's static finders. Two Play scopes that share a data folder are how a saved file
 * reaches a second boot.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void FirstBootCreatesTheSaveAndASecondBootLoadsIt()
	{
		string data;
		// The first boot gets a fresh temporary folder, and its path is kept so the second boot
		// below reads the same save.
		using (Play p = new Play())
		{
			data = p.DataPath;
			Assert.True(Play.Active("LogoScreen"));
			p.Do("wait 7");
			Assert.False(Play.Active("LogoScreen"));
			Assert.Equal("STORY", Play.Text("SelectedName"));
			Assert.True(Play.Active("WdwStory"));
			Assert.Equal("Menu", SoundManager.self.gMusicPlayer.clip.name);
			Assert.True(Play.Active("WdwWelcomeGift"));
			// There is exactly one .sav file after the first boot, although the case has not
			// called Save yet.
			Assert.Single(Directory.GetFiles(data, "*.sav"));
			GameProgress.self.gold = 77;
			GameProgress.self.Save();
		}
		// This boot uses the same folder, so the 77 gold saved above must come back and the
		// welcome gift must not be offered again.
		using (Play p = new Play(dataPath: data))
		{
			p.Do("wait 7");
			Assert.Equal("77", Play.Text("StatusGold"));
			Assert.Equal("1", Play.Text("StatusGems"));
			Assert.False(Play.Active("WdwWelcomeGift"));
			// On a fresh save only the first world entry is unlocked and the second stays locked.
			Assert.False(GameProgress.self.userWorld[0].locked);
			Assert.True(GameProgress.self.userWorld[1].locked);
		}
	}

	[Theory]
	[InlineData("BtnStore", "STORE", "WdwStore")]
	[InlineData("BtnBag", "BAG", "WdwBag")]
	[InlineData("BtnRunner", "RUNNER", "WdwRunner")]
	[InlineData("BtnChallenge", "CHALLENGE", "WdwChallenge")]
	[InlineData("BtnEditor", "EDITOR", "WdwEditor")]
	public void TabsSwitchTheWindowAndTheTitle(string button, string title, string window)
	{
		using (Play p = new Play())
		{
			// Each tab shows its own window and title and hides the story window.
			p.Do("wait 7", "click " + button);
			Assert.Equal(title, Play.Text("SelectedName"));
			Assert.True(Play.Active(window));
			Assert.False(Play.Active("WdwStory"));
			p.Do("click BtnStory");
			Assert.True(Play.Active("WdwStory"));
			Assert.False(Play.Active(window));
			p.Do("click BtnSettings");
			Assert.True(Play.Active("WdwSettings"));
			// The count stays 0 only if no scene script threw during the clicks.
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void EscapeTogglesTheQuitDialog()
	{
		using (Play p = new Play())
		{
			p.Do("wait 7", "key Escape");
			Assert.True(Play.Active("WdwQuit"));
			p.Do("key Escape");
			Assert.False(Play.Active("WdwQuit"));
			// QuitNo closes the dialog without setting Shell.Quit, and only QuitYes sets it.
			p.Do("key Escape", "click QuitNo");
			Assert.False(Play.Active("WdwQuit"));
			Assert.False(p.Shell.Quit);
			p.Do("key Escape", "click QuitYes");
			Assert.True(p.Shell.Quit);
		}
	}

	[Fact]
	public void DeleteProgressOnlyInTheEditor()
	{
		using (Play p = new Play())
		{
			// Outside an editor build the question button opens no window.
			p.Do("wait 7", "click BtnDeleteProgressQuestion");
			Assert.False(Play.Active("WdwDeleteProgress"));
		}
		// isEditor sets Application.isEditor while the scene is built, unlike editor, which builds
		// the editor scene instead.
		using (Play p = new Play(isEditor: true))
		{
			p.Do("wait 7");
			GameProgress.self.gold = 500;
			GameProgress.self.Save();
			p.Do("click BtnDeleteProgressQuestion", "click BtnDeleteProgressNo");
			Assert.Equal("500", Play.Text("StatusGold"));
			p.Do("click BtnDeleteProgressQuestion", "click BtnDeleteProgressYes");
			Assert.False(Play.Active("WdwDeleteProgress"));
			// After confirming, gold drops from 500 to 5, and the Load below shows that the reset
			// was also written to the save.
			Assert.Equal("5", Play.Text("StatusGold"));
			GameProgress.self.Load();
			Assert.Equal(5, GameProgress.self.gold);
		}
	}

	[Fact]
	public void AButtonThatFadesOutAndZoomsBackInIsOpaqueAgain()
	{
		using (Play p = new Play().Do("wait 7"))
		{
			GameObject store = Play.Find("BtnStore");
			UIAnimationEffects fx = store.AddComponent<UIAnimationEffects>();
			fx.eOnEnable = UIAnimationEffects.AnimationsInOut.ZoomIn;
			fx.eOnDisable = UIAnimationEffects.AnimationsInOut.FadeOut;
			// The short wait lets the component handle the enable before the deactivation.
			p.Do("wait 0.1");
			MyTools.Deactivate(store);
			p.Do("wait 1.5");
			Assert.False(Play.Active("BtnStore"));
			MyTools.Activate(store);
			p.Do("wait 1.5");
			// After fading out and zooming back in, the image's alpha must be 1 again.
			Assert.Equal(1f, store.GetComponent<Image>().color.a);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void AnAnimatedBadgeNeverShownCanBeHidden()
	{
		using (Play p = new Play().Do("wait 7"))
		{
			GameObject badge = new GameObject("Badge");
			badge.SetActive(false);
			badge.AddComponent<UIAnimationEffects2>().eOutAnimation = UIAnimationEffects2.AnimationsInOut.FadeOut;
			// Deactivating an object that was never active must leave it inactive and throw
			// nothing.
			MyTools.Deactivate(badge);
			p.Do("wait 1");
			Assert.False(badge.activeSelf);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
