/*
 * Checks the sound, language and music behavior of the game scene. It covers the mixer levels and
 * button texts of the sound toggles, the translated texts, and whether both settings come back
 * from the save on a second boot with the same data folder. Some cases boot from a copy of
 * Assets/Resources that Resources changes first and that Play makes the working directory. The
 * changed copies feed odd inputs: a language file with empty keys, an effect clip whose name
 * carries a decimal volume, and a short music intro. Other cases call SoundManager, FadeAudioClip
 * and MyTween directly and step time with waits.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// Asserts that the mixer exposes the parameter before returning its value, so a missing name
	/// fails here instead of giving a default.
	/// </summary>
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
			// Music on reads -1.6, compared to three decimals, and off reads -80, as checked
			// below.
			Assert.Equal(-1.6f, Mixer("MusicVolume"), 3);
			p.Do("click BtnMusic", "click BtnFx");
			Assert.Equal("Music: OFF", Play.Text("BtnMusicText"));
			Assert.Equal("Sound: OFF", Play.Text("BtnFxText"));
			// The Fx button's sprite changes along with its text when sound is off.
			Assert.Equal("PinkBtn", Play.Find("BtnFx").GetComponent<Image>().sprite.name);
			Assert.Equal(-80f, Mixer("MusicVolume"));
			Assert.Equal(-80f, Mixer("FXVolume"));
			GameProgress.self.Save();
		}
		using (Play p = new Play(dataPath: data))
		{
			p.Do("wait 7");
			// Both levels come back off from the save before any click.
			Assert.Equal(-80f, Mixer("MusicVolume"));
			Assert.Equal(-80f, Mixer("FXVolume"));
			p.Do("click BtnSettings", "click BtnMusic");
			Assert.Equal("Music: ON", Play.Text("BtnMusicText"));
			Assert.Equal("Sound: OFF", Play.Text("BtnFxText"));
			// Turning music on again restores -1.6 while sound stays off.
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
			// The final wait lets the language window close and the texts refresh.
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
			// The saved language is applied at boot, so the menu title is already in Spanish.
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
			// Tapping dot 9 and playing it switches the song and picks up the first coin.
			p.Do(LevelTests.TapDot(9), "wait 1", "click BtnPlay", "wait 2");
			Assert.Equal("Egypt1", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.Equal("1", Play.Text("CoinsCounter"));
			Assert.Equal("Coin01-1", fx.lastOneShot.name);
			// Twenty seconds without input let the hero die, which plays the death effect and
			// silences the music.
			p.Do("wait 20");
			Assert.Equal(HeroScript.State.Dead, HeroScript.self.state);
			Assert.Equal("Dead-1", fx.lastOneShot.name);
			Assert.Equal(0f, music.volume);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	/// <summary>A working directory holding a copy of Assets/Resources, changed by the case before the start.</summary>
	static string Resources(Action<string> change)
	{
		// Every file is copied under the same relative path inside the copy's Assets/Resources, so
		// the change reaches only this case.
		string dir = Play.NewTemp("res"), res = Path.Combine(Play.Root, "Assets", "Resources");
		foreach (string f in Directory.GetFiles(res, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, "Assets", "Resources", Path.GetRelativePath(res, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		// The change runs after the copy is done and works on the copied Resources folder.
		change(Path.Combine(dir, "Assets", "Resources"));
		return dir;
	}

	[Fact]
	public void ALanguageKeyWithNoTextDoesNotStopTheOtherTexts()
	{
		// Puts an empty "{NOTHING}" key before the file's text and a "{LAST}" key at its very end,
		// with no line break after it.
		string dir = Resources(res => File.WriteAllText(res + "/lang/English.txt", "{NOTHING}\n" + File.ReadAllText(res + "/lang/English.txt") + "{LAST}"));
		using (Play p = new Play(workDir: dir).Do("wait 7", "click BtnSettings"))
		{
			// The texts after the empty key are read, and the empty keys read as nothing
			Assert.Equal("Settings", Play.Text("SettingsTitle"));
			// Both keys must translate to empty strings.
			Assert.Empty(LangManager.GetTranslation("NOTHING") + LangManager.GetTranslation("LAST"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void EffectVolumesInTheClipNamesReadTheSameWhereTheDecimalMarkIsAComma()
	{
		// The jump clip is renamed so that its name carries 0.8, the volume the effect should play
		// at.
		string dir = Resources(res => File.Move(res + "/sfx/Jump-1.wav", res + "/sfx/Jump-0.8.wav"));
		using (Play p = new Play(workDir: dir).Do("wait 7"))
		{
			AudioSource fx = SoundManager.self.gSFXPlayer;
			// The sound hub starts again as on a device whose numbers read "0,8"
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// SoundManager's private Start runs again through reflection, so the clip names
				// are read under the German culture.
				typeof(SoundManager).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SoundManager.self, null);
				SoundManager.PlayFX(SoundManager.SFX.Jump, true);
				Assert.Equal(0.8f, fx.volume, 3);
			}
			finally
			{
				// The culture is set in finally, so later tests don't read numbers under de-DE
				// even when the assert fails.
				CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			}
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void ASongsIntroPlayedFasterGoesOnToItsLoopWhenTheIntroEnds()
	{
		// An intro of 2 s: a header giving 1000 bytes a second and 2000 bytes of data
		string dir = Resources(res =>
		{
			using (BinaryWriter w = new BinaryWriter(File.Create(res + "/music/Menu-intro.wav")))
			{
				w.Write("RIFF".ToCharArray()); w.Write(36); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
				w.Write((short)1); w.Write((short)1); w.Write(1000); w.Write(1000); w.Write((short)1); w.Write((short)8);
				w.Write("data".ToCharArray()); w.Write(2000);
			}
		});
		using (Play p = new Play(workDir: dir).Do("wait 7"))
		{
			AudioSource music = SoundManager.self.gMusicPlayer;
			Assert.Equal("Menu-intro", music.clip.name);
			// At pitch 2 the 2-second intro lasts 1 second: at 0.6 s the intro still plays, and by
			// 1.8 s the loop has taken over.
			SoundManager.PlayMusic(SoundManager.Songs.Menu, 2f);
			p.Do("wait 0.6");
			Assert.Equal("Menu-intro", music.clip.name);
			Assert.Equal(2f, music.pitch);
			p.Do("wait 1.2");
			Assert.Equal("Menu", music.clip.name);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void AFadeInAndAPitchTweenOfTheMusicMoveFromTheirStartValues()
	{
		using (Play p = new Play().Do("wait 7"))
		{
			AudioSource music = SoundManager.self.gMusicPlayer;
			// The volume is checked near halfway after 0.5 s and near 0.5 at the end, and the
			// component is gone once the fade is done.
			FadeAudioClip.In(music.gameObject, 0f, 0.5f, 1f, 0f);
			p.Do("wait 0.5");
			Assert.InRange(music.volume, 0.2f, 0.3f);
			p.Do("wait 1");
			Assert.InRange(music.volume, 0.45f, 0.5f);
			Assert.Null(music.GetComponent<FadeAudioClip>());
			// The pitch moves to 2 over 1 s: midway it lies between 1.4 and 1.6, and at the end it
			// is exactly 2.
			MyTween.AudioPlayerTo(music.gameObject, music, "pitch", 2f, 1f);
			p.Do("wait 0.5");
			Assert.InRange(music.pitch, 1.4f, 1.6f);
			p.Do("wait 1");
			Assert.Equal(2f, music.pitch);
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}
}
