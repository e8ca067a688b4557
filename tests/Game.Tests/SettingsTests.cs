using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
	static float Mixer(string name)
	{
		Assert.True(SoundManager.self.gMixer.GetFloat(name, out float v));
		return v;
	}

	[Fact]
	public void SoundTogglesSwitchTheMixerAndAreSavedWithTheProgress()
	{
		string data;
		using (Play p = new Play())
		{
			data = p.DataPath;
			p.Do("wait 7", "click BtnSettings");
			Assert.Equal("Music: ON", Play.Text("BtnMusicText"));
			Assert.Equal(-1.6f, Mixer("MusicVolume"), 3);
			p.Do("click BtnMusic", "click BtnFx");
			Assert.Equal("Music: OFF", Play.Text("BtnMusicText"));
			Assert.Equal("Sound: OFF", Play.Text("BtnFxText"));
			Assert.Equal("PinkBtn", Play.Find("BtnFx").GetComponent<Image>().sprite.name);
			Assert.Equal(-80f, Mixer("MusicVolume"));
			Assert.Equal(-80f, Mixer("FXVolume"));
			GameProgress.self.Save();
		}
		using (Play p = new Play(dataPath: data))
		{
			p.Do("wait 7");
			Assert.Equal(-80f, Mixer("MusicVolume"));
			Assert.Equal(-80f, Mixer("FXVolume"));
			p.Do("click BtnSettings", "click BtnMusic");
			Assert.Equal("Music: ON", Play.Text("BtnMusicText"));
			Assert.Equal("Sound: OFF", Play.Text("BtnFxText"));
			Assert.Equal(-1.6f, Mixer("MusicVolume"), 3);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void LanguageChangesTheTextsAndIsSavedWithTheProgress()
	{
		string data;
		using (Play p = new Play())
		{
			data = p.DataPath;
			p.Do("wait 7", "click BtnSettings", "click BtnLang", "click BtnSpanish", "wait 1");
			Assert.False(Play.Active("WdwLang"));
			Assert.Equal("Música: ON", Play.Text("BtnMusicText"));
			Assert.Equal("Español", Play.Text("BtnLangText"));
			Assert.Equal("Ajustes", Play.Text("SettingsTitle"));
			GameProgress.self.Save();
		}
		using (Play p = new Play(dataPath: data))
		{
			p.Do("wait 7");
			Assert.Equal("HISTORIA", Play.Text("SelectedName"));
			p.Do("click BtnSettings", "click BtnLang", "click BtnEnglish", "wait 1");
			Assert.Equal("Sound: ON", Play.Text("BtnFxText"));
			Assert.Equal("English", Play.Text("BtnLangText"));
			Assert.Equal("Settings", Play.Text("SettingsTitle"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void MenuAndLevelSongsPlayAndClicksPickUpsAndDeathPlayEffects()
	{
		using (Play p = LevelTests.Boot(9))
		{
			AudioSource music = SoundManager.self.gMusicPlayer, fx = SoundManager.self.gSFXPlayer;
			Assert.Equal("Menu", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.Equal("Click-1", fx.lastOneShot.name);
			p.Do(LevelTests.TapDot(9), "wait 1", "click BtnPlay", "wait 2");
			Assert.Equal("Egypt1", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.Equal("1", Play.Text("CoinsCounter"));
			Assert.Equal("Coin01-1", fx.lastOneShot.name);
			p.Do("wait 20");
			Assert.Equal(HeroScript.State.Dead, HeroScript.self.state);
			Assert.Equal("Dead-1", fx.lastOneShot.name);
			Assert.Equal(0f, music.volume);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
