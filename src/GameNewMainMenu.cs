/*
 * Runs the main menu screen. Start fits the camera to narrow screens and starts the update check.
 * StartMainMenu then loads progress and opens the tabbed menu on Story. Each tab button goes
 * through ChangeMenu, which restacks the buttons, moves the selection indicator, swaps the visible
 * window and records the tab in mCurrentActiveMenu. Playing a level hides the menus and shows the
 * HUD, while pause, resume and return-to-menu coordinate Time.timeScale, the HUD and the level
 * runtime. The static self field lets other components reach the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GameNewMainMenu : MonoBehaviour
{

	public const int SCREEN_WIDTH = 1152;
	/// <summary>
	/// Set in Awake, so it is available to other scripts from their Start onward. If several
	/// instances exist, the last one to wake wins.
	/// </summary>
	public static GameNewMainMenu self;

	// Unity
	public GameObject uiBtnStore;
	public GameObject uiBtnBag;

	public GameObject uiBtnStory;
	public GameObject uiBtnRunner;
	public GameObject uiBtnChallenge;
	public GameObject uiBtnEditor;
	public GameObject uiMainMenuSelectedIndicator;
	public GameObject uiHUD;
	public GameObject uiPauseMenu;
	public GameObject uiQuitwdw;
	public Text uiMainMenuSelectionIndicatorName;

	public GameObject wdwMainMenus;
	public GameObject wdwStore;
	public GameObject wdwBag;
	public WdwStory wdwStory;
	public GameObject wdwRunner;
	public GameObject wdwChallenge;
	public GameObject wdwEditor;
	public GameObject wdwChests;

	public GameObject wdwDeleteProgress;


	public GameObject wdwSettings;
	public GameObject gWELVITRALogo;
	public GameObject gLuckyLogo;
	public Sprite tMenuElementBg;
	public Sprite tMenuSelElementBg;
	public GameObject wdwWelcomeGift;
	public GameObject gTutorialGO;
	public GameObject gBagNews;
	public Color eColorNotEnoughMoney;

	/// <summary>
	/// ChangeMenu casts these values to int as stacking positions and loops up to 6, so the
	/// declaration order is the on-screen order and the count must stay at six.
	/// </summary>
	public enum MainMenus
	{
		Store,
		Bag,
		Story,
		Runner,
		Challenge,
		Editor,
	}

	/// <summary>
	/// Starts as Story, so the first ChangeMenu(Story) turns the Story window off and straight back
	/// on.
	/// </summary>
	public MainMenus mCurrentActiveMenu = MainMenus.Story;

    // Init
    void Awake() 
	{
		self = this;
	}

	void Start () 
	{
		// Config actual mobile display
		if(Screen.width / (float)Screen.height < 1.6f)
		{
			// Screens narrower than 16:10 get a larger orthographic size so the horizontal view is
			// kept. For example, at 4:3 the ratio is 1.333, the factor is 1.6/1.333 = 1.2, and a
			// size of 5 becomes 6. The player camera is then given the same size.
			Camera.main.orthographicSize = Camera.main.orthographicSize * (1.6f / ((float)Screen.width / (float)Screen.height));
			CameraRuntime.self.gPlayerCamera.orthographicSize = Camera.main.orthographicSize;
		}


		// Set screen sleep time to 300 seconds
		Screen.sleepTimeout = 300;


		gWELVITRALogo.transform.parent.gameObject.SetActive(true);
		gWELVITRALogo.SetActive(true);
		gLuckyLogo.SetActive(false);

		GameUpdater.self.CheckUpdates();
	}

	public void BtnUpdate()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.ZenviNix.Luckyman");
	}

	public void StartMainMenu()
	{
		
		// The menu only opens when progress initialization reports success; otherwise nothing here
		// changes.
		if(GameProgress.Init())
		{
			gTutorialGO.SetActive(true);
			LogosScreenCompleted();
		}

	}

	private void LogosScreenCompleted()
	{
		// Config default menu itoms
		gWELVITRALogo.transform.parent.gameObject.SetActive(false);
		wdwMainMenus.SetActive(true);

		// Play menu songs
		SoundManager.PlayMusic( SoundManager.Songs.Menu, 1);

		// Open default tab: 2 == story
		ChangeMenu(MainMenus.Story);
		
		// The welcome gift opens on top of the Story tab just selected, and BtnWelcomeScreen
		// closes it and starts play.
		if(GameProgress.self.isItsFirstTime)
		{
			wdwWelcomeGift.SetActive(true);
		}
	}

	public void BtnWelcomeScreen()
	{
		MyTools.Deactivate(wdwWelcomeGift);
		wdwStory.BtnPlay();
	}

	public void ReenableUI()
	{
		// Refresh scrolls
		wdwMainMenus.SetActive(false);
		// The menus stay hidden for 0.5 s before TurnOnUI shows them again. Invoke runs on scaled
		// time, so it is delayed while timeScale is 0.
		Invoke("TurnOnUI",0.5f);
	}

	void TurnOnUI()
	{
		wdwMainMenus.SetActive(true);
	}

    // MonoBehaviour
	void Update () 
	{
		// Press ESCAPE to go back
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape only toggles the quit prompt while the main menus are visible, so it does
			// nothing during a level.
			if(wdwMainMenus.activeSelf)
			{
				if(uiQuitwdw.activeSelf)
				{
					uiQuitwdw.SetActive(false);
				}
				else
				{
					uiQuitwdw.SetActive(true);
				}
			}
		}

	}

	public void QuitYes()
	{
		Application.Quit();
	}

	public void QuitNo()
	{
		uiQuitwdw.SetActive(false);
	}
		
		
    // Logic
    private void ChangeMenu(MainMenus changeTo)
	{
		// Config layout
		float fGap = 103.0f;
		// Only the previously active button has its sprite reset, so exactly one button carries
		// the selected background.
		GameObject unselectedMenu = GetMainMenuBtnByIndex(mCurrentActiveMenu);
		// Set old ss unselected
		unselectedMenu.GetComponent<Image>().sprite = tMenuElementBg;
		unselectedMenu.GetComponent<Image>().SetNativeSize();
		// Set unselected anchors
		for(int i = 0; i < (int)changeTo; i++)
		{
			GetMainMenuBtnByIndex((MainMenus)i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -fGap * i );
		}
		// Set indicator anchor
		uiMainMenuSelectedIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, ((int)changeTo ) * -fGap );
		// set indicator text
		uiMainMenuSelectionIndicatorName.text = LangManager.GetTranslation( "MENU_"+changeTo.ToString() ).ToUpper();
		// Select current menu
		GameObject selectedMenu = GetMainMenuBtnByIndex(changeTo);
		selectedMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, ((int)changeTo) * -fGap );
		// Set sprite and size
		selectedMenu.GetComponent<Image>().sprite = tMenuSelElementBg;
		selectedMenu.GetComponent<Image>().SetNativeSize();
		// Set new anchor

		for(int i = ((int)changeTo)+1; i < 6; i++)
		{
			// Buttons after the selected one are pushed down an extra gap to leave room for the
			// indicator. With Story (2) selected, the y positions are Store 0, Bag -103, Story
			// -206, Runner -412, Challenge -515 and Editor -618.
			GetMainMenuBtnByIndex((MainMenus)i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -fGap*i - fGap);
		}

		GetMainMenuWdwByIndex(mCurrentActiveMenu).SetActive(false);
		GetMainMenuWdwByIndex(changeTo).SetActive(true);


		// Only the Story tab shows the chests window; the Bag tab plays its own sound and
		// refreshes the bag contents.
		switch(changeTo)
		{

		case MainMenus.Bag:
			wdwChests.SetActive(false);
			SoundManager.PlayFX( SoundManager.SFX.BagOpen );
			WdwBag.self.Refresh();
			break;
		case MainMenus.Story:
			wdwChests.SetActive(true);
			SoundManager.PlayFX( SoundManager.SFX.Click );
			break;
		default:
			wdwChests.SetActive(false);
			SoundManager.PlayFX( SoundManager.SFX.Click );
			break;
		}
		// Keep active menu index
		mCurrentActiveMenu = changeTo;
	}

	private GameObject GetMainMenuBtnByIndex(MainMenus menu)
	{
		switch(menu)
		{
		case MainMenus.Store:
			return uiBtnStore;
		case MainMenus.Bag:
			return uiBtnBag;
		case MainMenus.Story:
			return uiBtnStory;
		case MainMenus.Runner:
			return uiBtnRunner;
		case MainMenus.Challenge:
			return uiBtnChallenge;
		case MainMenus.Editor:
			return uiBtnEditor;
		default:
			return null;
		}
	}

	private GameObject GetMainMenuWdwByIndex(MainMenus menu)
	{
		switch(menu)
		{
		case MainMenus.Store:
			return wdwStore;
		case MainMenus.Bag:
			return wdwBag;
		case MainMenus.Story:
			return wdwStory.gameObject;
		case MainMenus.Runner:
			return wdwRunner;
		case MainMenus.Challenge:
			return wdwChallenge;
		case MainMenus.Editor:
			return wdwEditor;
		default:
			return null;
		}
	}

	public void BtnStore()
	{
		ChangeMenu(MainMenus.Store);
	}

	public void BtnBag()
	{
		// This cancels every pending Invoke on this component, including the SwitchIsNew blink and
		// any TurnOnUI, before the badge is hidden.
		CancelInvoke();
		gBagNews.SetActive(false);
		ChangeMenu(MainMenus.Bag);
	}

	public void BtnStory()
	{
		ChangeMenu(MainMenus.Story);
	}

	public void BtnRunner()
	{
		ChangeMenu(MainMenus.Runner);
	}

	public void BtnChallenge()
	{
		ChangeMenu(MainMenus.Challenge);
	}

	public void BtnEditor()
	{
		ChangeMenu(MainMenus.Editor);
	}

	public void BtnSettings()
	{
		wdwSettings.SetActive(true);
	}
		
	public void PlayHistoryLevel(GameProgress.LevelData levelData)
	{
		SoundManager.PlayFX( SoundManager.SFX.Click );
		// The main menus are hidden and the HUD shown before the level is built.
		wdwMainMenus.SetActive(false);
		uiHUD.SetActive(true);
		GameLevelRuntime.self.PlayLevel(levelData);
		TutorialManager.self.OnPlayLevel();

    }

	public void LevelCompleted()
	{
		wdwStory.LevelCompleted();
		BtnMenu();
	}
		
	public void BtnPause()
	{
		// Pause Timer
		Time.timeScale = 0.0f;
		uiPauseMenu.SetActive(true);
		GameLevelRuntime.self.PauseGame(true);
	}

	public void BtnResume()
	{
		// Resume Timer
		Time.timeScale = 1.0f;
		uiPauseMenu.SetActive(false);
		uiHUD.SetActive(true);
		GameLevelRuntime.self.PauseGame(false);
	}
		
	public void BtnMenu()
	{
		GameLevelRuntime.self.PauseGame(false);
		// The music is silenced before the level is destroyed, and menu music starts again at the
		// end.
		SoundManager.self.gMusicPlayer.volume = 0.0f;
		uiHUD.SetActive(false);
		uiPauseMenu.SetActive(false);
		GameLevelRuntime.self.DestroyLevel();

		TutorialManager.self.OnExitLevel();
		// timeScale is restored here because leaving from the pause menu would otherwise keep time
		// frozen at 0.
		Time.timeScale = 1.0f;
		wdwMainMenus.SetActive(true);
		SoundManager.PlayMusic( SoundManager.Songs.Menu, 1);
	}


	public void NewsOnBag()
	{
		gBagNews.SetActive(true);
		// The badge toggles every 0.5 s until BtnBag cancels it. A blink already running is
		// cancelled first, so calling this again does not stack a second repeating invoke.
		CancelInvoke("SwitchIsNew");
		InvokeRepeating("SwitchIsNew",0.5f,0.5f);
	}

	private void SwitchIsNew()
	{
		gBagNews.SetActive(!gBagNews.activeSelf);
	}

	public void BtnDeleteProgressQuestion()
	{
		// The delete-progress prompt only opens when running in the editor.
		if(Application.isEditor)
		{
			wdwDeleteProgress.SetActive(true);
		}
	}

	public void BtnDeleteProgressYes()
	{
		wdwDeleteProgress.SetActive(false);
		GameProgress.self.ResetAllProgress();
		GameProgress.self.Save();
		wdwStory.Reset();
		// Turning the menus off and on at once makes their children rerun their enable logic after
		// the reset, without the 0.5 s delay that ReenableUI uses.
		wdwMainMenus.SetActive(false);
		wdwMainMenus.SetActive(true);
	}

	public void BtnDeleteProgressNo()
	{
		wdwDeleteProgress.SetActive(false);
	}
}
