// The game's scene, built in code as the engine would load it from the scene and prefab files (not written):
// one object per manager and window, the fields the code dereferences wired, the buttons wired to their handlers.
// Each area of the game builds its part in its own file (GameScene.<Area>.cs).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public partial class GameScene : SceneBuilder
{
	/// <summary>
	/// Fields set by Make before any Build* call, so each area's builder can parent its objects to
	/// the canvas, the managers or the main menus, and wire fields of the menu.
	/// </summary>
	Transform canvas;
	GameObject managers;
	Camera mainCamera;
	GameNewMainMenu menu;
	Transform mainMenus;

	/// <summary>
	/// A new instance per build keeps those fields from carrying over between scenes; Shell runs
	/// this after EngineLoop.Reset and then runs the first frame.
	/// </summary>
	public static void Build()
	{
		new GameScene().Make();
	}

	void Make()
	{
		// Every object of the scene is created between BeginScene and EndScene, the area builders
		// included.
		EngineLoop.BeginScene();

		GameObject cam = Obj("Main Camera", null, 4.76f, 3.6f);
		// Obj placed the camera at z 0; z -10 puts it in front of the objects, which all sit at z
		// 0.
		cam.transform.position = new Vector3(4.76f, 3.6f, -10f);
		cam.tag = "MainCamera";
		mainCamera = Add<Camera>(cam);
		Add<AudioSource>(cam);
		Add<Grayscale>(cam).enabled = false;
		Add<MotionBlur>(cam).enabled = false;
		Add<EventSystem>(Obj("EventSystem"));
		canvas = Canvas("Canvas");

		managers = Obj("Managers");
		Add<LangManager>(managers).eEditorCurrentLanguaje = SystemLanguage.English;
		GameUpdater updater = Add<GameUpdater>(managers);
		Add<CardManager>(managers).tBgGrey = Art("BgGrey");
		Add<HandBagManager>(managers);
		Add<ChestManager>(managers);
		GameProgress progress = Add<GameProgress>(managers);
		SoundManager sound = Add<SoundManager>(managers);
		sound.gMixer = new AudioMixer("Mixer", "MasterVolume", "MusicVolume", "FXVolume");
		sound.gMusicPlayer = Add<AudioSource>(Obj("MusicPlayer", managers.transform));
		sound.gSFXPlayer = Add<AudioSource>(Obj("SFXPlayer", managers.transform));

		GameObject game = Obj("GameManager");
		menu = Add<GameNewMainMenu>(game);
		menu.tMenuElementBg = Art("MenuElementBg");
		menu.tMenuSelElementBg = Art("MenuSelElementBg");
		menu.eColorNotEnoughMoney = Color.red;

		// Logo screen, shown while the game updates and loads
		Transform logos = Ui("LogoScreen", canvas).transform;
		// Public fields of GameNewMainMenu whose names end in "Logo": index 0 gets the studio
		// logo, index 1 the game logo. With fewer than two such fields, the indexing throws
		// IndexOutOfRangeException.
		FieldInfo[] logoFields = typeof(GameNewMainMenu).GetFields().Where(f => f.Name.EndsWith("Logo")).ToArray();
		logoFields[0].SetValue(menu, Image("StudioLogo", logos).gameObject);
		logoFields[1].SetValue(menu, Image("GameLogo", logos).gameObject);
		updater.uiCheckingForUpdatesText = Text("CheckingForUpdates", logos, "...").gameObject;
		// Built active and then hidden, unlike the update window, which is inactive from creation
		// through active: false.
		updater.uiCheckingForUpdatesText.SetActive(false);
		updater.wdwUpdateApp = Ui("WdwUpdateApp", logos, active: false);
		Button("BtnUpdate", updater.wdwUpdateApp.transform, menu.BtnUpdate);

		// The main menus: tabs, their windows, the status bar
		menu.wdwMainMenus = Ui("MainMenus", canvas, active: false);
		mainMenus = menu.wdwMainMenus.transform;
		Transform tabs = Ui("Tabs", mainMenus, -480, 250).transform;
		menu.uiBtnStore = Button("BtnStore", tabs, menu.BtnStore).gameObject;
		menu.uiBtnBag = Button("BtnBag", tabs, menu.BtnBag).gameObject;
		// A child of the Bag tab, offset 40,40, so it appears on that button once the menu turns
		// it on.
		menu.gBagNews = Image("BagNews", menu.uiBtnBag.transform, 40, 40).gameObject;
		menu.gBagNews.SetActive(false);
		menu.uiBtnStory = Button("BtnStory", tabs, menu.BtnStory).gameObject;
		menu.uiBtnRunner = Button("BtnRunner", tabs, menu.BtnRunner).gameObject;
		menu.uiBtnChallenge = Button("BtnChallenge", tabs, menu.BtnChallenge).gameObject;
		menu.uiBtnEditor = Button("BtnEditor", tabs, menu.BtnEditor).gameObject;
		menu.uiMainMenuSelectedIndicator = Image("SelectedIndicator", tabs).gameObject;
		// A child of the indicator, so the tab name moves wherever the indicator is placed.
		menu.uiMainMenuSelectionIndicatorName = Text("SelectedName", menu.uiMainMenuSelectedIndicator.transform);
		Button("BtnSettings", mainMenus, menu.BtnSettings, 520, 290);
		Button("BtnDeleteProgressQuestion", mainMenus, menu.BtnDeleteProgressQuestion, 520, -290);
		// GameProgress's counters sit under MainMenus, so they show only while the main menus do.
		progress.gStatusGold = Text("StatusGold", mainMenus, "", 200, 290);
		progress.gStatusGems = Text("StatusGems", mainMenus, "", 350, 290);
		menu.wdwRunner = Ui("WdwRunner", mainMenus, active: false);
		Text("RunnerSoon", menu.wdwRunner.transform, "");
		menu.wdwEditor = Ui("WdwEditor", mainMenus, active: false);

		// The quit, delete-progress and welcome windows hang from the canvas, not from MainMenus,
		// so they can show while the main menus are hidden. Each yes button is at -80 and each no
		// button at 80.
		menu.uiQuitwdw = Ui("WdwQuit", canvas, active: false);
		Button("QuitYes", menu.uiQuitwdw.transform, menu.QuitYes, -80);
		Button("QuitNo", menu.uiQuitwdw.transform, menu.QuitNo, 80);
		menu.wdwDeleteProgress = Ui("WdwDeleteProgress", canvas, active: false);
		Button("BtnDeleteProgressYes", menu.wdwDeleteProgress.transform, menu.BtnDeleteProgressYes, -80);
		Button("BtnDeleteProgressNo", menu.wdwDeleteProgress.transform, menu.BtnDeleteProgressNo, 80);
		menu.wdwWelcomeGift = Ui("WdwWelcomeGift", canvas, active: false);
		Button("BtnWelcomeScreen", menu.wdwWelcomeGift.transform, menu.BtnWelcomeScreen);

		// These run after the managers and the menu exist, since the area builders wire fields of
		// both; the tutorial, for one, sets menu.gTutorialGO.
		BuildStory();
		BuildLevel();
		BuildBag();
		BuildChests();
		BuildStore();
		BuildSettings();
		BuildTutorial();
		BuildChallenge();

		EngineLoop.EndScene();
	}

	/// <summary>
	/// Partial methods: any one without an implementation is removed together with its call in
	/// Make.
	/// </summary>
	partial void BuildStory();
	partial void BuildLevel();
	partial void BuildBag();
	partial void BuildChests();
	partial void BuildStore();
	partial void BuildSettings();
	partial void BuildTutorial();
	partial void BuildChallenge();
}
