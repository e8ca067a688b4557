// The game scene's settings part: WdwSettings (menu.wdwSettings, inside the main menus so that ReenableUI
// re-runs its Refresh), its language window, and the sound details of SoundManager's players.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public partial class GameScene
{
	partial void BuildSettings()
	{
		// The music player loops its song; both players feed the mixer's groups (Card copies the effects' one).
		SoundManager sound = managers.GetComponent<SoundManager>();
		sound.gMusicPlayer.loop = true;
		sound.gMusicPlayer.outputAudioMixerGroup = new AudioMixerGroup("Music");
		sound.gSFXPlayer.outputAudioMixerGroup = new AudioMixerGroup("FX");

		menu.wdwSettings = Ui("WdwSettings", mainMenus, active: false);
		Transform w = menu.wdwSettings.transform;
		WdwSettings s = Add<WdwSettings>(menu.wdwSettings);
		s.tGreenBtn = Art("GreenBtn");
		s.tPinkBtn = Art("PinkBtn");
		Textt title = Ui("SettingsTitle", w, 0, 220).AddComponent<Textt>();
		title.enableTranslation = true;
		title.langKeyword = "SETTINGS";
		s.gMusicBtn = Button("BtnMusic", w, s.BtnMusic, 0, 100);
		s.gMusicText = Label(s.gMusicBtn);
		s.gFXBtn = Button("BtnFx", w, s.BtnFx, 0, 0);
		s.gFXText = Label(s.gFXBtn);
		s.gLangText = Label(Button("BtnLang", w, s.BtnLang, 0, -100));
		Button("BtnClose", w, s.BtnClose, 300, 200);

		s.wdwLang = Ui("WdwLang", w, active: false);
		Button("BtnEnglish", s.wdwLang.transform, s.BtnEnglish, 0, 50);
		Button("BtnSpanish", s.wdwLang.transform, s.BtnSpanish, 0, -50);
		Button("BtnCloseLangWdw", s.wdwLang.transform, s.BtnCloseLangWdw, 300, 200);
	}

	static Text Label(Button b)
	{
		return b.transform.GetChild(0).GetComponent<Text>();
	}
}
