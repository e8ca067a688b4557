// The game scene's level part: GameLevelRuntime with FileManagerRuntime and its containers, the level prefabs
// (column, tutorial column, item, decoration, checkpoint sign), the hero with its jump trigger, CameraRuntime on the
// camera with the death zones, the HUD (menu.uiHUD), the pause menu (menu.uiPauseMenu) and WdwEndOfLevelCount.
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
	partial void BuildLevel()
	{
		// The level runtime and the file runtime share one object. The four containers and both
		// signs are created at the root.
		GameObject go = Obj("GameLevelRuntime");
		GameLevelRuntime level = Add<GameLevelRuntime>(go);
		Add<FileManagerRuntime>(go);
		level.columnsContainer = Obj("Columns");
		level.itemsContainer = Obj("Items");
		level.decorationsContainer = Obj("Decorations");
		level.backgroundContainer = Obj("Background");
		Add<Background>(level.backgroundContainer);
		level.gSignStart = Drawn("SignStart", null, -10);
		level.gSignGoal = Drawn("SignGoal", null, -10);

		level.prefabColumn = EngineLoop.MakePrefab(ColumnObject<Column>());
		// The tutorial column is built on a fresh column object and given its arrow sprites plus
		// the arrow, chain and two arrow children. Only then is it made into a prefab.
		TutorialColumn tc = ColumnObject<TutorialColumn>().GetComponent<TutorialColumn>();
		tc.textureUp = Art("ColumnArrowsUp");
		tc.textureDown = Art("ColumnArrowsDown");
		Drawn("UpArrows", tc.transform, 0.52f, -0.5f);
		Drawn("DownArrows", tc.transform, 0.52f, -0.5f);
		tc.gTutorialArrow = Image("TutorialArrow", tc.transform).gameObject;
		tc.gTutorialChain = Image("TutorialChain", tc.transform).gameObject;
		level.tutorialColumnColorsPrefab = EngineLoop.MakePrefab(tc.gameObject);

		level.prefabItem = ItemPrefab();
		level.prefabDecoration = DecorationPrefab();

		// The checkpoint sign is likewise finished before MakePrefab. Its animation starts
		// disabled, and its confetti and title start hidden.
		GameObject sign = Obj("CheckPointSign");
		UICheckPointSign s = Add<UICheckPointSign>(sign);
		s.tCheckPontWhite = Art("CheckPointWhite");
		s.gSingAnimation = Add<UIAnimationEffects2>(Drawn("SignAnimation", sign.transform, 0, 1));
		s.gSingAnimation.eInAnimation = UIAnimationEffects2.AnimationsInOut.CheckPoint;
		s.gSingAnimation.enabled = false;
		// The star is a child of the animated object, so it moves with the animation.
		s.gStar = Drawn("SignStar", s.gSingAnimation.transform).GetComponent<SpriteRenderer>();
		s.gConfetti = Drawn("Confetti", sign.transform, 0, 1.5f);
		s.gConfetti.SetActive(false);
		s.gTitleCP = Drawn("TitleCheckPoint", sign.transform, 0, 2);
		s.gTitleCP.SetActive(false);
		level.pSignCheckPoint = EngineLoop.MakePrefab(sign);

		GameObject hero = Hero(null, -5, 1.5f);
		level.hero = hero;
		HeroScript h = hero.GetComponent<HeroScript>();
		h.gFeetParticles = Drawn("FeetParticles", hero.transform, 0, -0.8f);
		h.gFeetParticles.SetActive(false);
		// The dead animation goes on the canvas, not on the hero, and starts hidden. The feet
		// particles and the hero itself also start inactive.
		h.gUIDeadAnimation = Image("DeadAnimation", canvas).gameObject;
		h.gUIDeadAnimation.SetActive(false);
		hero.SetActive(false);

		// The camera runtime goes onto the existing main camera and is given both the hero and
		// that camera.
		CameraRuntime cam = Add<CameraRuntime>(mainCamera.gameObject);
		cam.hero = hero;
		cam.gPlayerCamera = mainCamera;
		// Just outside the view (17.78 x 10 units around the camera)
		DeadZone("DeadLeft", -9.4f, 0, 1, 30);
		// The left and right zones are 1 wide at ±9.4, so they span 8.9 to 9.9 from the centre,
		// just past the 8.89 half-width. The top zone is 1 high at 6, spanning 5.5 to 6.5, past
		// the 5 half-height. No bottom zone is made here.
		DeadZone("DeadRight", 9.4f, 0, 1, 30);
		DeadZone("DeadTop", 0, 6, 30, 1);

		menu.uiHUD = Hud(canvas);
		Transform hudT = menu.uiHUD.transform;
		Button("BtnPause", hudT, menu.BtnPause, 520, 280);

		menu.uiPauseMenu = Ui("WdwPauseMenu", canvas, active: false);
		Transform p = menu.uiPauseMenu.transform;
		WdwPauseMenu pause = Add<WdwPauseMenu>(menu.uiPauseMenu);
		// Three check stars are placed 60 apart, at -60, 0 and 60.
		pause.gCheckStars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			pause.gCheckStars[i] = Image("CheckStar" + i, p, -60 + 60 * i, 200).gameObject;
		}
		pause.gFOGText = Text("PauseFOG", p, "", -150, 120);
		pause.gStamp = Image("Stamp", p, 150, 200);
		pause.tStampGrey = Art("StampGrey");
		pause.tStampColor = Art("StampColor");
		pause.gCoinsGotText = Text("PauseCoinsGot", p, "", -50, 120);
		pause.gCoinsText = Text("PauseGold", p, "", 50, 120);
		pause.gGemsText = Text("PauseGems", p, "", 150, 120);
		// Resume and Menu call the menu's handlers, while Restart and CheckPoint call the level
		// runtime's.
		pause.gBtnResume = Button("BtnResume", p, menu.BtnResume, 0, 40);
		Button("BtnRestart", p, level.BtnRestart, 0, -30);
		Button("BtnMenu", p, menu.BtnMenu, 0, -100);
		pause.gBtnCheckPoint = Button("BtnCheckPoint", p, level.BtnCheckPoint, 0, -170);
		// The checkpoint button's first child is kept as the pause menu's checkpoint text.
		pause.gCheckPointText = pause.gBtnCheckPoint.transform.GetChild(0).GetComponent<Text>();

		GameObject end = Ui("WdwEndOfLevelCount", canvas, active: false);
		// The level runtime keeps the end window. The window's Continue button calls the window's
		// own handler.
		WdwEndOfLevelCount e = level.wdwEndLevelCount = Add<WdwEndOfLevelCount>(end);
		e.gCoinsText = Text("EndCoins", end.transform, "", -100, 50);
		e.gFOGText = Text("EndFOG", end.transform, "", 100, 50);
		e.gCheckLevelItem = Image("EndLevelItem", end.transform, 0, -20).gameObject;
		e.gTitle = Add<UIEndLevelTitle>(Ui("EndTitle", end.transform, 0, 200));
		e.gTitle.gTitleBar = Ui("TitleBar", e.gTitle.transform);
		e.gTitle.gUpperText = Text("EndTitleText", e.gTitle.gTitleBar.transform);
		Button("BtnContinue", end.transform, e.BtnContinue, 0, -150);
	}

	/// <summary>A trigger the hero dies in, carried by the camera.</summary>
	void DeadZone(string name, float x, float y, float w, float h)
	{
		// Each zone is a child of the camera, so it moves with the view.
		BoxCollider2D box = Add<BoxCollider2D>(Obj(name, mainCamera.transform, x, y));
		// As a trigger, the box reports overlaps without pushing bodies back.
		box.isTrigger = true;
		box.size = new Vector2(w, h);
	}
}
