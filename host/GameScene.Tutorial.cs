// The game scene's tutorial part: TutorialManager (menu.gTutorialGO, turned on by the menu) and its UI.
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
	/// <summary>
	/// Builds the tutorial root hidden under the canvas and gives it to the menu as gTutorialGO, so
	/// the menu decides when it shows. Each overlay is deactivated right after it is built and
	/// wired, so turning on the root shows none of them.
	/// </summary>
	partial void BuildTutorial()
	{
		GameObject tutorial = Ui("Tutorial", canvas, active: false);
		menu.gTutorialGO = tutorial;
		TutorialManager tm = Add<TutorialManager>(tutorial);
		tm.gMenuBlackBackground = Image("MenuBlackBackground", tutorial.transform).gameObject;
		tm.gMenuBlackBackground.SetActive(false);
		tm.gBlackCourtain = Image("BlackCourtain", tutorial.transform).gameObject;
		tm.gBlackCourtain.SetActive(false);
		// The container is inactive from the start, and the text box, its text and the
		// tap-to-continue label are its children, so hiding or showing it moves all three
		// together.
		tm.gTtboxContainer = Ui("TextBoxContainer", tutorial.transform, active: false);
		tm.gTtbox = Add<TutorialTextBox>(Image("TextBox", tm.gTtboxContainer.transform).gameObject);
		tm.gTtbox.gText = Text("TextBoxText", tm.gTtbox.transform);
		tm.gTtbox.gBtnOK = Text("TapToContinue", tm.gTtbox.transform).gameObject;
		tm.gTutorialHand = Image("TutorialHand", tutorial.transform).gameObject;
		Add<TutorialHand>(tm.gTutorialHand).gFingerShadow = Image("FingerShadow", tm.gTutorialHand.transform).gameObject;
		Add<Animator>(Ui("Animation", tm.gTutorialHand.transform));
		Button("BtnHand", tm.gTutorialHand.transform, tm.BtnHand);
		// The hand is hidden only after its shadow, animation and button children exist; they stay
		// active themselves and show when the hand does.
		tm.gTutorialHand.SetActive(false);
		tm.gFloatingText = Ui("FloatingText", tutorial.transform, active: false);
		Add<UIFloatingText>(tm.gFloatingText).ui_msg_text_ = Text("FloatingTextMsg", tm.gFloatingText.transform);
		Add<Follow>(tm.gFloatingText);
		// The ceiling columns lesson 0E puts over the level's columns
		tm.pCeilColums = EngineLoop.MakePrefab(Drawn("CeilColumns"));
	}
}
