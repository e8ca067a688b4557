/*
 * Runs scripted, step-by-step tutorial lessons inside a level, plus small hand-pointer tutorials
 * in the main menu. PlayTutorial resets everything and runs step 0 of a lesson. RunNextStep
 * performs the current step of mTutorialIndex, increments mTutorialStep, and usually leaves a wait
 * condition in state. Update polls the frame-based conditions, while EndWaitTime (through Invoke),
 * OnTextBoxClicked and OnTouchGameObject end the other waits, and each then calls RunNextStep
 * again. Lesson 0 chains into sub-lessons 101 to 104 by setting the step to -1 before the
 * increment. OnExitLevel tears the lesson down and shows any pending menu tutorial again.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour {

	/// <summary>
	/// Screen-pixel distance, measured against Input.mousePosition in OnDragColumn, beyond which a
	/// press on a column counts as a drag.
	/// </summary>
	const int kMaxDistanceDragging = 40;
	/// <summary>
	/// Lesson ids selected through mTutorialIndex. The value -1 matches no case in RunNextStep, so
	/// once a lesson sets it the sequencer stops reacting.
	/// </summary>
	const int kTutorial_None = -1;
	const int kTutorial_0    = 0;
	const int kTutorial_1    = 1;
	const int kTutorial_2    = 2;
	const int kTutorial_3    = 3;
	const int kTutorial_4    = 4;
	const int kTutorial_5    = 5;
	const int kTutorial_6    = 6;
	const int kTutorial_7    = 7;
	const int kTutorial_8    = 8;
	const int kTutorial_9    = 9;
	const int kTutorial_10   = 10;
	const int kTutorial_11   = 11;
	const int kTutorial_12   = 12;
	/// <summary>
	/// kTutorial_0A shares the value 0 with kTutorial_0, so Reset's default index and
	/// PlayTutorial(0) both start here. The later sub-lessons use ids 101 to 104, which cannot
	/// collide with the lesson ids 0 to 12.
	/// </summary>
	const int kTutorial_0A = 0;
	const int kTutorial_0B = 101;
	const int kTutorial_0C = 102;
	const int kTutorial_0D = 103;
	const int kTutorial_0E = 104;
	const float kLowerLimitTutorial = 0.5f;
	const float kHigherLimitTutorial = 7.2f;
	public const int kLevelIndexTutorialExtended = 0;
	public const int kLevelIndexTutorialBasic = 1;
	public const int kLevelIndexTutorialJumper = 3;
	/// <summary>
	/// Column indexes into GameLevelRuntime.self.columns that each part of lesson 0 focuses on.
	/// RunNextStep also reads the column just before each one as its left neighbour, so every value
	/// must be at least 1.
	/// </summary>
	const int kColumIndexTutorial_0A = 6;
	const int kColumIndexTutorial_0B = 9;
	const int kColumIndexTutorial_0C = 12;
	const int kColumIndexTutorial_0D = 16;
	const int kColumIndexTutorial_0E = 20;
	const float kLowerLimitTutorial_0A = 2.50f;
	const float kHigherLimitTutorial_0A = 5.64f;
	const float kLowerLimitTutorial_0B = 1.56f;
	const float kHigherLimitTutorial_0B = 4f;
	const float kLowerLimitTutorial_0C_1st = 3f;
	const float kLowerLimitTutorial_0C_2nd = 3.8f;
	const float kHigherLimitTutorial_0C_1st = 4f;
	const float kHigherLimitTutorial_0C_2nd = 4f;
	const float kLowerLimitTutorial_0D = 1.40f;
	const float kHigherLimitTutorial_0D = 2.08f;
	const float kAnchorLimitTutorial_0B = 6f;
	const float kOriginColumn_0A = 5.64f;
	const float kOriginColumn_0B = 2.08f;
	const float kOriginColumn_0C = 2.08f;
	/// <summary>
	/// Column indexes for lesson 1. 1A and 1B are the columns the player must touch there, while
	/// 1C, 1D and 1E only get arrow helpers switched on.
	/// </summary>
	const int kColumIndexTutorial_1A = 6;
	const int kColumIndexTutorial_1B = 8;
	const int kColumIndexTutorial_1C = 10;
	const int kColumIndexTutorial_1D = 13;
	const int kColumIndexTutorial_1E = 15;
	const float kLowerLimitTutorial_1A = 2.50f;
	const float kHigherLimitTutorial_1A = 5.64f;
	const float kLowerLimitTutorial_1B = 1.56f;
	const float kHigherLimitTutorial_1B = 4f;
	const float kLowerLimitTutorial_1C_1st = 3f;
	const float kLowerLimitTutorial_1C_2nd = 3.8f;
	const float kHigherLimitTutorial_1C_1st = 4f;
	const float kHigherLimitTutorial_1C_2nd = 4f;
	const float kLowerLimitTutorial_1D = 1.40f;
	const float kHigherLimitTutorial_1D = 2.08f;
	const float kAnchorLimitTutorial_1B = 6f;
	const float kOriginColumn_1A = 5.64f;
	const float kOriginColumn_1B = 2.08f;
	const float kOriginColumn_1C = 2.08f;
	/// <summary>
	/// Column the hero must reach in lesson 3 before the drag-on-slot demonstration starts.
	/// </summary>
	const int kColumIndexTutorialJumper = 3;

	/// <summary>
	/// Singleton reference set in Awake; the last instance to wake overwrites it.
	/// </summary>
	public static TutorialManager self;
	public GameObject gTtboxContainer;
	public TutorialTextBox gTtbox;
	public GameObject gBlackCourtain;
	public GameObject gTutorialHand;
	/// <summary>
	/// Prefab instantiated at the start of sub-lesson 0E and kept in mCeilColumns so OnExitLevel
	/// can destroy it.
	/// </summary>
	public GameObject pCeilColums;
	public GameObject gBtnNextLesson;
	public GameObject gBtnPrevLesson;
	public GameObject gMenuBlackBackground;
	
	private GameObject mCeilColumns;

	/// <summary>
	/// mTutorialIndex picks the lesson and mTutorialStep the step inside it. RunNextStep increments
	/// the step after every call, so between calls it names the step that will run next.
	/// </summary>
	private int mTutorialIndex;
	private int mTutorialStep;
	/// <summary>
	/// Current wait condition. The code that owns this wait resets it to kNone and then calls
	/// RunNextStep.
	/// </summary>
	private StateInTuto state;
	/// <summary>
	/// Column and height that the active wait condition refers to, written by MustClickOnColumn,
	/// WaitLuckyOnColumn and WaitForColumnHeight.
	/// </summary>
	private int mWaitForColumnIndex;
	private float mWaitForColumnHeight;
	public GameObject gFloatingText;
	private bool floating_text_enabled_;
	private MenuTutorials mCurrentMenuTutorial = MenuTutorials.None;

	// Floating text and click on column variables.
	int column_index_ = -1;
	/// <summary>
	/// Column the camera must reach during a scroll wait. Update compares the camera x with this
	/// index times gridSize and sets it back to 0 once reached.
	/// </summary>
	int scroll_column_index_ = -1;
	/// <summary>
	/// Press data recorded by OnTouchGameObject when a column press is accepted: the screen point
	/// used to place floating text, and the raw mouse position that OnDragColumn measures against.
	/// ResetDragVariables clears both.
	/// </summary>
	Vector3 click_on_column_position_ = Vector3.zero;
	Vector3 mouse_position_on_column_ = Vector3.zero;
	/// <summary>
	/// Gate for touches on columns: OnTouchGameObject ignores column taps while this is kDisabled.
	/// </summary>
	enum StateInput
	{
		kDisabled = 0,
		kEnabled
	}

	StateInput state_input_;

	/// <summary>
	/// Camera position captured in Start; MoveCameraTo offsets from it rather than from the current
	/// position.
	/// </summary>
	Vector3 initial_camera_position_;

	/// <summary>
	/// Speed handed to WriteOnTextBox for most messages; a few steps pass 0 instead.
	/// </summary>
	static float TEXT_SPEED = 300;
	/// <summary>
	/// Camera velocity saved by WaitScrollMoveTo and restored by Update when the scroll target is
	/// reached.
	/// </summary>
	float camera_vel_x_;
	/// <summary>
	/// Set by DraggingOnSlot and polled by Update in kWaitDragOnSlot; Reset clears it.
	/// </summary>
	bool drag_on_slot_;
	/// <summary>
	/// Set the first time ColumnHasBeenAnchored runs; nothing in this class clears it.
	/// </summary>
	bool column_is_anchored_;

	bool click_on_column_;
	GameObject selected_column_;

	/// <summary>
	/// Set true on each call inside sub-lesson 0E. Set false when 0E or lesson 1 ends, in Reset,
	/// and on every call inside 0A.
	/// </summary>
	bool lucky_is_on_column_tuto_0E_;

	bool has_to_go_down_msg_;

	/// <summary>
	/// Disabling also stops the floating text currently shown. Enabling only sets the flag that
	/// OnTouchGameObject checks before showing any tap message.
	/// </summary>
	void EnableFloatingText(bool enable)
	{
		if(!enable)
		{
			gFloatingText.GetComponent<UIFloatingText>().Stop();
		}

		floating_text_enabled_ = enable;
	}

	bool isFloatingTextEnabled()
	{
		return floating_text_enabled_;
	}

	/// <summary>
	/// Menu-side tutorials, independent of the in-level lesson index; mCurrentMenuTutorial holds
	/// the one that is pending.
	/// </summary>
	public enum MenuTutorials : int
	{
		None = -1,
		FirstChest = 0,
		BagUnlocked
	}

	void EnableInputOnColumn()
	{
		state_input_ = StateInput.kEnabled;
	}

	void DisableInputOnColumn()
	{
		state_input_ = StateInput.kDisabled;
	}

	void Awake()
	{
		self = this;
	}

	// Use this for initialization
	void Start () {
		// May show the bag tutorial at once. The camera start position is cached afterwards for
		// MoveCameraTo.
		StartMenuTutorials();
		initial_camera_position_ = CameraRuntime.initialPosition;
	}

	/// <summary>
	/// Brings the sequencer back to lesson 0, step 0, with no wait armed. Cancelling the pending
	/// EndWaitTime first stops a timer from an earlier lesson from calling RunNextStep into the new
	/// one. The hero stays hidden until a step calls HeroEnable.
	/// </summary>
	public void Reset ()
	{
		CancelInvoke ("EndWaitTime");
		state = StateInTuto.kNone;
		EnableFloatingText(false);
		DisableInputOnColumn();
		mWaitForColumnIndex = 0;
		mTutorialIndex = kTutorial_0;
		mTutorialStep = 0;
		drag_on_slot_ = false;
		lucky_is_on_column_tuto_0E_ = false;
		has_to_go_down_msg_ = false;
		HeroScript.self.gameObject.SetActive(false);
	}

	public void PlayTutorial (int index)
	{
		Reset ();
		// Primes the floating text with message 0, anchored on the first column, before the chosen
		// lesson starts.
		gFloatingText.GetComponent<UIFloatingText>().SetText(0,
	                                                          UIFloatingText.FTStyle.kInfo,
	                                                          GameLevelRuntime.self.columns[0],
	                                                          Vector3.zero);

		// Reset set index 0. Overwriting it here and calling RunNextStep directly starts step 0 of
		// the requested lesson without waiting for any condition.
		mTutorialIndex = index;
		RunNextStep ();
	}
	
	// Update is called once per frame
	void Update () {
		// Polls the frame-based waits. kWaitTime, kWaitText and kWaitClickOnColumn fall to the
		// default branch because EndWaitTime, OnTextBoxClicked and OnTouchGameObject end them.
		bool isOnCondition = false;
		switch(state)
		{
		case StateInTuto.kWaitForColumnHeightGreater:
			// WaitForColumnHeight already chose the direction, so only one side is checked. For
			// example, a column moving from 1.0 toward a target of 2.5 passes here on the first
			// frame its y is at least 2.5.
			if (GameLevelRuntime.self.columns[mWaitForColumnIndex].transform.position.y >= mWaitForColumnHeight) {
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitForColumnHeightLesser:
			if (GameLevelRuntime.self.columns[mWaitForColumnIndex].transform.position.y <= mWaitForColumnHeight) {
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitLuckyOnColumn:
			// The hero counts as on the column once its x is 0.52 world units past the column's x
			// position.
			if (HeroScript.self.transform.position.x >= GameLevelRuntime.self.columns[mWaitForColumnIndex].transform.position.x + 0.52f)
			{
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitLuckyAtEnd:
			if (HeroScript.self.hasReachedEndOfLevel())
			{
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitLuckyFalling:
			if (HeroIsFalling())
			{
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitDragOnSlot:
			if (drag_on_slot_)
			{
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitScrollToRight:
			// The target is scroll_column_index_ times gridSize; with index 6 and a grid size of
			// 1, the wait ends once camera x reaches 6. The saved velocity is then restored, the
			// scroll stopped and the saved value cleared before the next step runs.
			if(CameraRuntime.self.transform.position.x >= (scroll_column_index_ * GameLevelRuntime.gridSize))
			{
				scroll_column_index_ = 0;
				CameraRuntime.self.velocity = camera_vel_x_;
				camera_vel_x_ = 0;
				ScrollStop();
				isOnCondition = true;
			}
			break;
		case StateInTuto.kWaitScrollToLeft:
			if(CameraRuntime.self.transform.position.x <= (scroll_column_index_ * GameLevelRuntime.gridSize))
			{
				scroll_column_index_ = 0;
				CameraRuntime.self.velocity = camera_vel_x_;
				camera_vel_x_ = 0;
				ScrollStop();
				isOnCondition = true;
			}
			break;
		default:
			break;
		}

		// Clearing state before RunNextStep means a step that arms no new wait leaves the
		// sequencer idle instead of firing again on the next frame.
		if (isOnCondition) {
			state = StateInTuto.kNone;
			RunNextStep();
		}
	}

	// ############################################################################
	void RunNextStep ()
	{
		// Runs one step of the current lesson and then increments mTutorialStep. A step normally
		// ends by arming a wait through WaitTime, WriteOnTextBox, MustClickOnColumn or another
		// wait helper, and whatever ends that wait calls this method again. column_bottom_height
		// is the y of the focused column's left neighbour, recomputed on every call, and is used
		// as the target height for the touched column.
		float column_bottom_height = 0;
		switch(mTutorialIndex)
		{
		// Lesson 0, first part. After an intro text the hero walks past column 4 and the player
		// taps column 6, which keeps moving for a second. After the falling cue the column is
		// touched again until it matches column 5's height, then slowed to 0.6 and watched until
		// it reaches 2.5.
		case kTutorial_0A:
			column_index_ = kColumIndexTutorial_0A;
			column_bottom_height = GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column>().transform.position.y;
			lucky_is_on_column_tuto_0E_ = false;
			switch (mTutorialStep) {
			case 0:
				MoveCameraTo (0);
				DisableGadgets ();
				FadeOut (0.6f);
				// With disableOnClick true the text box arms kWaitText, so step 1 only runs once
				// OnTextBoxClicked is received.
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1A_FIRST_LESSON"), TEXT_SPEED, false, true);
				break;
			case 1:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1A_TOUCH_THE_COLUMN"), TEXT_SPEED);
				break;
			case 2:
				FadeIn ();
				HeroEnable ();
				HeroWalk ();
				// Step 3 runs when the hero's x passes column 4's x by 0.52.
				WaitLuckyOnColumn (4);
				break;
			case 3:
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				// OnTouchGameObject calls ColumnMove and RunNextStep only for a tap on this exact
				// column; taps on other columns are not acted on while this wait is armed.
				MustClickOnColumn (column_index_);
				break;
			case 4:
				// Sube
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				// The column keeps the motion from the tap for this one second; step 5 then stops
				// it.
				WaitTime (1f);
				break;
			case 5:
				ColumnStop (column_index_);
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToForeground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToForeground ();
				FadeOut (0.8f);
				WaitTime (1f);
				break;
			case 6:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1A_LEFT_LEDGE_L"), TEXT_SPEED);
				SwitchColumnHelpers (column_index_, false, true, false);
				EnableFloatingText (true);
				break;
			case 7:
				FadeIn ();
				// Step 8 runs on the first frame HeroScript reports the hero as falling.
				HeroWaitToBeFalling ();
				break;
			case 8:
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToBackground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToBackground ();
				// A second Touched call on the same column. After 0.1 seconds, step 9 picks the
				// wait direction from the column's height at that moment.
				ColumnMove (column_index_);
				EnableInputOnColumn ();
				WaitTime (0.1f);
				break;
			case 9:
				// column_bottom_height is column 5's current y, so the wait ends when column 6
				// reaches the same level.
				WaitForColumnHeight (column_index_, column_bottom_height);
				break;
			case 10:
				// Scales the current vertical speed; for example, 2 units per second becomes 1.2.
				ColumnChangeVelocity (column_index_, 0.6f);
				DisableInputOnColumn ();
				EnableFloatingText (false);
				SwitchColumnHelpers (column_index_, false, false, false);
				WaitTime (0.1f);
				break;
			case 11:
				FadeOut (0.6f);
				// Passing false for disableOnClick leaves the text box without kWaitText, so the
				// height wait on the next line is the only condition that advances.
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1A_PILLAR_DOWNING"), TEXT_SPEED, false, false);
				WaitForColumnHeight (column_index_, 2.5f);
				break;
			case 12:
				HeroStop ();
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_CONGRATULATIONS"), 0, false, false);
				WaitTime (1f);
				break;
			case 13:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1A_LUCKYMAN_GOES_AHEAD"), TEXT_SPEED);
				break;
			case 14:
				FadeIn ();
				// Setting the step to -1 makes the increment below yield 0, so after the
				// one-second wait sub-lesson 0B starts at its step 0.
				mTutorialStep = -1;
				mTutorialIndex = kTutorial_0B;
				WaitTime (1f);
				break;
			}
			mTutorialStep++;
			break; // kTutorial_0
		// Lesson 0, second part. The camera scrolls to column 6 at ten times its speed, then the
		// player taps column 9 and repeats the match-the-left-neighbour exercise, which ends once
		// the column reaches height 4.
		case kTutorial_0B:
			column_index_ = kColumIndexTutorial_0B;
			column_bottom_height = GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column>().transform.position.y;
			switch (mTutorialStep) {
			case 0:
				// Target is kColumIndexTutorial_0B - 3 = 6. The ratio 10 makes WaitScrollMoveTo
				// multiply the camera speed by ten and arm kWaitScrollToRight.
				WaitScrollMoveTo (kColumIndexTutorial_0B - 3, 10);
				break;
			case 1:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_TOUCH_THE_COLUMN_GO_AHEAD"), TEXT_SPEED);
				FadeOut (0.6f);
				break;
			case 2:
				HeroEnable ();
				HeroWalk ();
				FadeIn ();
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 3:
				// Sube
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				WaitTime (1f);
				break;
			case 4:
				ColumnStop (column_index_);
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToForeground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToForeground ();
				FadeOut (0.8f);
				WaitTime (1f);
				break;
			case 5:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1B_LEFT_LEDGE_H"), TEXT_SPEED);
				SwitchColumnHelpers (column_index_, false, true, false);
				EnableFloatingText (true);
				break;
			case 6:
				FadeIn ();
				WaitTime (1f);
				break;
			case 7:
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToBackground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToBackground ();
				ColumnMove (column_index_);
				EnableInputOnColumn ();
				WaitTime (0.1f);
				break;
			case 8:
				WaitForColumnHeight (column_index_, column_bottom_height);
				break;
			case 9:
				ColumnChangeVelocity (column_index_, 0.6f);
				DisableInputOnColumn ();
				EnableFloatingText (false);
				SwitchColumnHelpers (column_index_, false, false, false);
				WaitTime (0.1f);
				break;
			case 10:
				FadeOut (0.6f);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1B_PILLAR_UPPING"), TEXT_SPEED, false, false);
				WaitForColumnHeight (column_index_, 4f);
				break;
			case 11:
				HeroStop ();
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1B_LUCKYMAN_GOES_AHEAD"), 0, false, false);
				WaitTime (1.5f);
				break;
			case 12:
				mTutorialStep = -1;
				mTutorialIndex = kTutorial_0C;
				WaitTime (0.1f);
				break;
			}
			mTutorialStep++;
			break;
		// Lesson 0, third part, on the pair of columns 12 and 13. Column 12 is first moved to the
		// height of column 11, then the player taps column 13, which is watched until it reaches
		// 4.
		case kTutorial_0C:
			column_index_ = kColumIndexTutorial_0C;
			// Step 6 moves the focus to the second column with column_index_++. Because
			// column_index_ is rebuilt from the constant on every call, steps 7 and later add 1
			// again; for example, step 8 works on column 13 and its neighbour 12.
			if(mTutorialStep > 6){
				column_index_++;
			}
			column_bottom_height = GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column>().transform.position.y;
			switch (mTutorialStep) {
			case 0:
				WaitScrollMoveTo (kColumIndexTutorial_0C - 2, 10);
				break;
			case 1:
				// column_index_ + 1 is also a TutorialColumn, so both columns of the pair come to
				// the foreground together.
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToForeground ();
				GameLevelRuntime.self.columns[column_index_ + 1].GetComponent<TutorialColumn> ().MoveToForeground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToForeground ();
				FadeOut (0.8f);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1C_TRY_TWO_COLUMNS"), TEXT_SPEED);
				break;
			case 2:
				SwitchColumnHelpers (column_index_, false, true, false);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1C_LOOK_AT_LEFT_PILLAR"), TEXT_SPEED);
				break;
			case 3:
				HeroEnable ();
				HeroWalk ();
				FadeIn ();
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToBackground ();
				GameLevelRuntime.self.columns[column_index_ + 1].GetComponent<TutorialColumn> ().MoveToBackground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToBackground ();
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 4:
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				// column_bottom_height is column 11's y here, so the wait ends when column 12
				// reaches that level.
				WaitForColumnHeight (column_index_, column_bottom_height);
				break;
			case 5:
				ColumnChangeVelocity (column_index_, 0.5f);
				FadeOut (0.65f);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1C_TOUCH_NOW_SECOND_COL"), TEXT_SPEED, false, false);
				// Fixed three-second delay. The column keeps moving at the reduced speed until
				// step 6 stops it.
				WaitTime (3f);
				break;
			case 6:
				ColumnStop (column_index_);
				SwitchColumnHelpers (column_index_, false, false, false);
				SwitchColumnHelpers (column_index_ + 1, false, true, false);
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToForeground ();
				GameLevelRuntime.self.columns[column_index_ + 1].GetComponent<TutorialColumn> ().MoveToForeground ();
				FadeOut (0.8f);
				column_index_++;
				ShowHand (column_index_);
				EnableInputOnColumn ();
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1C_TOUCH_NOW_LEFT_IS_H"), TEXT_SPEED, false, false);
				MustClickOnColumn (column_index_);
				break;
			case 7:
				// Sube
				ColumnChangeVelocity (column_index_, 1.5f);
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToBackground ();
				// column_index_ - 1 is the first column of the pair, which is also a
				// TutorialColumn, hence GetComponent<TutorialColumn> here instead of Column.
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<TutorialColumn> ().MoveToBackground ();
				FadeIn ();
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_WELL_DONE"), 0, false, false);
				WaitTime (1f);
				break;
			case 8:
				EnableFloatingText (false);
				SwitchColumnHelpers (column_index_, false, false, false);
				SwitchColumnHelpers (column_index_ - 1, false, false, false);
				WaitForColumnHeight (column_index_, 4f);
				break;
			case 9:
				HeroStop ();
				DisableInputOnColumn ();
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_VERY_GOOD"), 0, false, false);
				WaitTime (1f);
				break;
			case 10:
				mTutorialStep = -1;
				mTutorialIndex = kTutorial_0D;
				WaitTime (0.1f);
				break;
			}
			mTutorialStep++;
			break;
		// Lesson 0, fourth part, on column 16. The column is moved 0.5 above column 15 and then
		// through heights 2.9 and 1.4, after which the coin item is brought forward. A final tap
		// moves the column level with column 15 while the hero heads for column 17.
		case kTutorial_0D:
			column_index_ = kColumIndexTutorial_0D;
			column_bottom_height = GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column>().transform.position.y;
			switch (mTutorialStep) {
			case 0:
				FadeOut (0.6f);
				WaitScrollMoveTo (kColumIndexTutorial_0D - 2, 10);
				break;
			case 1:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1D_SECOND_LESSON"), TEXT_SPEED);
				break;
			case 2:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1D_FIND_OUT_COIN"), TEXT_SPEED);
				break;
			case 3:
				FadeOut (0.8f);
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToForeground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToForeground ();
				
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 4:
				ColumnChangeVelocity (column_index_, 1.5f);
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				WaitTime (0.1f);
				break;
			case 5:
				SwitchColumnHelpers (column_index_, false, true, false);
				// Waits until column 16 is 0.5 above its left neighbour; with column 15 at y 2.0,
				// this ends at 2.5.
				WaitForColumnHeight (column_index_, column_bottom_height + 0.5f);
				break;
			case 6:
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1D_U_CAN_DOWN"), TEXT_SPEED);
				break;
			case 7:
				WaitTime (1f);
				Debug.Log ("Startwait");
				break;
			case 8:
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 9:
				ColumnChangeVelocity (column_index_, 1.5f);
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				SwitchColumnHelpers (column_index_, false, false, false);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1D_U_R_ABOUT_TO_DISCOVER"), TEXT_SPEED, false, false);
				// Two successive height waits, 2.9 here and 1.4 in step 10, split the movement so
				// that a second message can be shown partway.
				WaitForColumnHeight (column_index_, 2.9f);
				break;
			case 10:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1D_WHAT_WILL_BE"), TEXT_SPEED, false, false);
				WaitForColumnHeight (column_index_, 1.4f);
				break;
			case 11:
				// items[1] is the item that ItemCoinMoveToForeground and ItemCoinMoveToBackground
				// handle.
				ItemCoinMoveToForeground ();
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1D_COIN_FOUND_OUT"), TEXT_SPEED);
				break;
			case 12:
				FadeIn ();
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_TOUCH_THE_COLUMN_GO_AHEAD"), TEXT_SPEED, false, false);
				WaitTime (0.1f);
				break;
			case 13:
				HeroEnable ();
				HeroWalk ();
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 14:
				// Sube
				ColumnChangeVelocity (column_index_, 1.5f);
				ItemCoinMoveToBackground ();
				GameLevelRuntime.self.columns[column_index_].GetComponent<TutorialColumn> ().MoveToBackground ();
				GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column> ().MoveToBackground ();
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				SwitchColumnHelpers (column_index_, false, true, false);
				EnableFloatingText (false);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_VERY_GOOD"), 0, false, false);
				WaitForColumnHeight (column_index_, column_bottom_height);
				break;
			case 15:
				ColumnChangeVelocity (column_index_, 0.5f);
				// kColumIndexTutorial_0C + 5 is 17, the column just after 16.
				WaitLuckyOnColumn (kColumIndexTutorial_0C + 5);
				break;
			case 16:
				HeroStop ();
				SwitchColumnHelpers (column_index_, false, false, false);
				ColumnStop (column_index_);
				HideTextBox ();
				// HideTextBox arms no text wait, so WaitTime(0.1) alone leads into step 0 of
				// sub-lesson 0E.
				mTutorialStep = -1;
				mTutorialIndex = kTutorial_0E;
				WaitTime (0.1f);
				break;
			}
			mTutorialStep++;
			break;
		// Lesson 0, last part, on column 20. Ceiling columns are spawned and the camera scrolls
		// while the items from index 2 on are shown. The player then taps column 20 twice, and the
		// hero walks to the end of the level.
		case kTutorial_0E:
			column_index_ = kColumIndexTutorial_0E;
			column_bottom_height = GameLevelRuntime.self.columns[column_index_ - 1].GetComponent<Column>().transform.position.y;
			lucky_is_on_column_tuto_0E_ = true;
			switch (mTutorialStep) {
			case 0:
				FadeOut (0.6f);
				// Parenting the instance to the columns container places it alongside the level
				// columns.
				mCeilColumns = Instantiate(pCeilColums);
				mCeilColumns.transform.parent = GameLevelRuntime.self.columnsContainer.transform;
				WaitScrollMoveTo (17, 10);
				break;
			case 1:
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1E_FOGS"), TEXT_SPEED);
				break;
			case 2:
				FadeOut (0.7f);
				ItemFOGMoveToForeground ();
				WaitScrollMoveTo (21, 10);
				break;
			case 3:
				WaitTime (1f);
				break;
			case 4:
				WaitTime (0.5f);
				break;
			case 5:
				ItemFOGMoveToBackground ();
				FadeOut (0.6f);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1E_THIRD_LESSON"), TEXT_SPEED);
				break;
			case 6:
				FadeIn ();
				HeroEnable ();
				// The hero is placed at column 17 before walking, so this part starts there
				// whatever position 0D left it in.
				HeroMoveToColumn (kColumIndexTutorial_0C + 5);
				HeroWalk ();
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 7:
				ColumnChangeVelocity (column_index_, 1.5f);
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				WaitForColumnHeight (column_index_, column_bottom_height + 0.5f);
				break;
			case 8:
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_TOUCH_TO_DOWN"), TEXT_SPEED, false, false);
				WaitTime (0.1f);
				break;
			case 9:
				EnableInputOnColumn ();
				EnableFloatingText (true);
				ShowHand (column_index_);
				MustClickOnColumn (column_index_);
				break;
			case 10:
				WaitTime (1f);
				Debug.Log ("Startwait");
				break;
			case 11:
				ColumnChangeVelocity (column_index_, 1.2f);
				HideTextBox ();
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				SwitchColumnHelpers (column_index_, false, false, false);
				// Step 12 runs once HeroScript reports that the end of the level has been reached.
				HeroWaitAtEndOfLevel ();
				HeroMoveToForeground ();
				break;
			case 12:
				FadeOut (0.6f);
				ColumnStop (column_index_);
				WriteOnTextBox (LangManager.GetTranslation ("TUTORIAL_1E_YOU_CAN_PLAY"), TEXT_SPEED);
				break;
			case 13:
				FadeOut (1f);
				DisableGadgets ();
				SwitchColumnHelpers (column_index_, false, false, false);
				WaitTime (3f);
				break;
			case 14:
				HideTextBox();
				HeroMoveToBackground ();
				lucky_is_on_column_tuto_0E_ = false;
				// Index -1 has no case in RunNextStep and no wait is armed, so the sequencer stays
				// idle until PlayTutorial is called again.
				mTutorialIndex = kTutorial_None;
				mTutorialStep = -1;
				break;
			}
			mTutorialStep++;
			break;
		// Lesson 1 teaches on columns 6 and 8, with their left neighbours 5 and 7. It then lets
		// the hero walk to the end of the level with arrow helpers on columns 10 and 11.
		case kTutorial_1:
			switch (mTutorialStep) {
			case 0:
				Debug.Log("TUTO1-Step "+mTutorialStep);
				column_index_ = kColumIndexTutorial_1A;
				MoveCameraTo(0);
				FadeIn ();
				WriteOnTextBox (LangManager.GetTranslation("TUTO_MSG_EXPLAIN_1"), TEXT_SPEED, false, true);
				break;
			case 1:
				ScrollStop();
				SwitchColumnHelpers (kColumIndexTutorial_1A, false, true, false);
				FadeOut (0.7f);
				WriteOnTextBox (LangManager.GetTranslation("TUTO_MSG_EXPLAIN_2"), TEXT_SPEED, false, false);
				HeroEnable ();
				EnableFloatingText (true);
				GameLevelRuntime.self.columns[5].GetComponent<Column> ().MoveToForeground ();
				GameLevelRuntime.self.columns[6].GetComponent<TutorialColumn> ().MoveToForeground ();

				HeroMoveToForeground();
				
				
				EnableInputOnColumn ();
				ShowHand (kColumIndexTutorial_1A);
				MustClickOnColumn (kColumIndexTutorial_1A);
				break;
			case 2:
				DisableInputOnColumn ();
				ColumnChangeVelocity (kColumIndexTutorial_1A, 2f);
				gTutorialHand.SetActive (false);
				// After the tap the column's vertical speed is doubled, and the lesson waits until
				// it reaches 2.5 before asking for the second tap.
				WaitForColumnHeight (kColumIndexTutorial_1A, 2.5f);
				break;
			case 3:
				ColumnStop(kColumIndexTutorial_1A);
				WriteOnTextBox (LangManager.GetTranslation ("TUTO_MSG_EXPLAIN_3"), TEXT_SPEED, false, false);
				EnableInputOnColumn ();
				ShowHand (kColumIndexTutorial_1A);
				MustClickOnColumn (kColumIndexTutorial_1A);
				break;
			case 4:
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				ColumnChangeVelocity (kColumIndexTutorial_1A, 1.5f);
				WriteOnTextBox (LangManager.GetTranslation ("TUTO_MSG_EXPLAIN_4"), TEXT_SPEED, false, false);
				// Step 5 runs when the hero passes column 7.
				WaitLuckyOnColumn (7);
				break;
			case 5:
				ColumnStop(kColumIndexTutorial_1A);
				DisableInputOnColumn ();
				WaitScrollMoveTo (kColumIndexTutorial_1A, 5);
				break;
			case 6:
				GameLevelRuntime.self.columns[5].GetComponent<Column> ().MoveToBackground ();
				GameLevelRuntime.self.columns[6].GetComponent<TutorialColumn> ().MoveToBackground ();
				SwitchColumnHelpers (kColumIndexTutorial_1A, false, false, false);
				
				GameLevelRuntime.self.columns[7].GetComponent<Column> ().MoveToForeground ();
				GameLevelRuntime.self.columns[8].GetComponent<TutorialColumn> ().MoveToForeground ();
				SwitchColumnHelpers (kColumIndexTutorial_1B, false, true, false);
				EnableInputOnColumn ();
				ShowHand (kColumIndexTutorial_1B);
				MustClickOnColumn (kColumIndexTutorial_1B);
				break;
			case 7:
				gTutorialHand.SetActive (false);
				DisableInputOnColumn ();
				// The hero must pass column 9 before the lesson continues.
				WaitLuckyOnColumn (9);
				break;
			case 8:
				FadeIn ();
				EnableInputOnColumn ();
				ColumnStop(kColumIndexTutorial_1B);
				SwitchColumnHelpers (kColumIndexTutorial_1B, false, false, false);
				GameLevelRuntime.self.columns[7].GetComponent<Column> ().MoveToBackground ();
				GameLevelRuntime.self.columns[8].GetComponent<TutorialColumn> ().MoveToBackground ();
				HeroMoveToBackground ();
				SwitchColumnHelpers (kColumIndexTutorial_1C, false, true, false);
				SwitchColumnHelpers (11, false, true, false);
				


				WaitTime (0.1f);
				break;
			case 9:
				HideTextBox ();
				// With the text box hidden, scrolling resumes and the lesson waits for the end of
				// the level.
				ScrollStart();
				HeroWaitAtEndOfLevel ();
				break;
			case 10:
				HeroMoveToForeground();
				WaitTime (0.1f);
				break;
			case 11:
				HeroMoveToBackground();
				
				// Lesson 1 ends the same way as sub-lesson 0E: index -1, the step back to 0 after
				// the increment, and no wait armed.
				mTutorialIndex = kTutorial_None;
				mTutorialStep = -1;
				lucky_is_on_column_tuto_0E_ = false;
				break;
			}
			mTutorialStep++;
			break;
		// Lesson 3 teaches the slot drag. The hero walks to column 3 and stops, the hand shows the
		// drag, and the lesson waits until DraggingOnSlot is called.
		case kTutorial_3:
			column_index_ = kColumIndexTutorialJumper;
			switch (mTutorialStep) {
			case 0:
				FadeOut (0.6f);
				
				WriteOnTextBox (LangManager.GetTranslation("TUTORIAL_LEARN_POWERUP"), TEXT_SPEED);
				break;
			case 1:
				FadeIn ();
				HeroEnable ();
				HeroWalk ();
				EnableFloatingText (true);
				WaitLuckyOnColumn (column_index_);
				break;
			case 2:
				HeroStop ();
				FadeOut (0.75f);
				ShowHandDragging ();
				// Update advances once drag_on_slot_ is true. Reset clears the flag, so a drag
				// from an earlier run does not count.
				MustDragOnSlot ();
				break;
			case 3:
				FadeIn ();
				HeroWalk ();
				gTutorialHand.SetActive (false);
				EnableInputOnColumn ();

				WaitTime (3f);
				break;
			case 4:
				HeroWaitAtEndOfLevel ();
				break;
			case 5:
				HeroMoveToBackground();
				
				mTutorialIndex = kTutorial_None;
				mTutorialStep = -1;
				break;
			}
			mTutorialStep++;
			break;
		// Every other lesson id from 2 to 12 shares one free-play script. It enables the hero and
		// column input, waits for the end of the level, then brings the hero to the foreground for
		// 0.1 seconds.
		case kTutorial_2:
		case kTutorial_4:
		case kTutorial_5:
		case kTutorial_6:
		case kTutorial_7:
		case kTutorial_8:
		case kTutorial_9:
		case kTutorial_10:
		case kTutorial_11:
		case kTutorial_12:
			switch (mTutorialStep) {
			case 0:
				// Only lesson 2 gets arrow helpers, on columns 5, 7, 9, 10, 13, 16, 12, 15, 18 and
				// 19.
				if (mTutorialIndex == kTutorial_2) {
					SwitchColumnHelpers (5, false, true, false);
					SwitchColumnHelpers (7, false, true, false);
					SwitchColumnHelpers (9, false, true, false);
					SwitchColumnHelpers (kColumIndexTutorial_1C, false, true, false);
					SwitchColumnHelpers (kColumIndexTutorial_1D, false, true, false);	
					SwitchColumnHelpers (kColumIndexTutorial_0D, false, true, false);	
					SwitchColumnHelpers (kColumIndexTutorial_0C, false, true, false);	
					SwitchColumnHelpers (kColumIndexTutorial_1E, false, true, false);	
					SwitchColumnHelpers (kColumIndexTutorial_1E + 3, false, true, false);	
					SwitchColumnHelpers (kColumIndexTutorial_1E + 4, false, true, false);	
				}
				HeroEnable();
				HeroWalk();

				EnableInputOnColumn();
				EnableFloatingText(true);
				WaitTime (0.1f);
				break;
			case 1:
				HeroWaitAtEndOfLevel ();
				break;
			case 2:
				HeroMoveToForeground();
				WaitTime (0.1f);
				break;
			case 3:
				HeroMoveToBackground();
				
				mTutorialIndex = kTutorial_None;
				mTutorialStep = -1;
				break;
			}
			mTutorialStep++;
			break;
		}
	}


	/// <summary>
	/// Turns off every tutorial aid: column input, hand, floating text, hero, text box and
	/// scrolling.
	/// </summary>
	private void DisableGadgets()
	{
		DisableInputOnColumn ();
		gTutorialHand.SetActive (false);
		EnableFloatingText (false);
		HeroStop ();
		HeroDisable ();
		HideTextBox();
		ScrollStop ();
		// column_index_ starts at -1, so a call before any lesson has picked a column skips the
		// helper switch.
		if (column_index_ > 0) {
			SwitchColumnHelpers(column_index_, false, false, false);
		}
	}


	// ############################################################################
	// TEXT BOX
	// ############################################################################
	private void HideTextBox()
	{
		MyTools.Deactivate (gTtboxContainer);
	}

	/// <summary>
	/// Shows the text box and writes the text. Only when disableOnClick is true does it arm
	/// kWaitText, so that a click advances the lesson; with false, the caller must arm another wait
	/// or the lesson does not move on.
	/// </summary>
	private void WriteOnTextBox(string text, float speed, bool skippable = false, bool disableOnClick = true, float duration = 0)
	{
		MyTools.Activate (gTtboxContainer);
		if(disableOnClick)
		{
			state = StateInTuto.kWaitText;
		}
		gTtbox.WriteText (text, speed, skippable, disableOnClick, duration);
	}

	/// <summary>
	/// Forwards a touch to the text box while it is on screen and returns true, so
	/// OnTouchGameObject treats the touch as consumed.
	/// </summary>
	bool TouchOnTextBox()
	{
		if (gTtbox.isOnScreen) {
			gTtbox.OnTouch ();
			return true;
		} else {
			return false;
		}
	}

	// ############################################################################
	// CONDITIONS
	// ############################################################################
	private void MustClickOnColumn (int index)
	{
		// Arms the click wait; OnTouchGameObject compares the tapped column's index with
		// mWaitForColumnIndex.
		state = StateInTuto.kWaitClickOnColumn;
		mWaitForColumnIndex = index;
	}

	void MustDragOnSlot()
	{
		state = StateInTuto.kWaitDragOnSlot;
	}


	private void WaitTime (float seconds)
	{
		state = StateInTuto.kWaitTime;
		// Invoke names the method by string, so EndWaitTime must keep that exact name; Reset and
		// OnExitLevel cancel it with the same string.
		Invoke ("EndWaitTime", seconds);
	}

	private void WaitLuckyOnColumn(int columnIndex)
	{
		state = StateInTuto.kWaitLuckyOnColumn;
		mWaitForColumnIndex = columnIndex;
	}

	private void EndWaitTime ()
	{
		// Target of WaitTime's Invoke: clears the wait and runs the next step.
		state = StateInTuto.kNone;
		RunNextStep ();
	}


	// ############################################################################
	// SHOW OR HIDE HAND
	// ############################################################################
	void WaitScrollToLeft()
	{
		state = StateInTuto.kWaitScrollToLeft;
	}

	void WaitScrollToRight()
	{
		state = StateInTuto.kWaitScrollToRight;
	}

	private void ShowHand(int columnIndex)
	{
		// Moves the hand to the column's screen point, shifts it by 60 and 30 in anchored units,
		// and restarts the TutorialHand clip from time 0 on any child named Animation.
		gTutorialHand.GetComponent<RectTransform> ().position = Camera.main.WorldToScreenPoint (GameLevelRuntime.self.columns[columnIndex].transform.position);
		gTutorialHand.GetComponent<RectTransform>().anchoredPosition += new Vector2(60, 30);
		gTutorialHand.SetActive(true);
		foreach(Transform child in gTutorialHand.transform)
		{
			if(child.name == "Animation")
			{
				child.GetComponent<Animator>().Play("TutorialHand", 0, 0);
			}
		}
	}

	private void ShowHandDragging()
	{
		// Unlike ShowHand, the drag hand uses a fixed anchored position and the
		// TutorialHandPowerUp clip.
		gTutorialHand.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 330);
		gTutorialHand.SetActive(true);
		foreach(Transform child in gTutorialHand.transform)
		{
			if(child.name == "Animation")
			{
				child.GetComponent<Animator>().Play("TutorialHandPowerUp", 0, 0);
			}
		}
	}

	public void DraggingOnSlot()
	{
		// Public entry that sets the flag Update reads in kWaitDragOnSlot.
		drag_on_slot_ = true;
	}


	// ############################################################################
	// CAMERA
	// ############################################################################
	private void MoveCameraTo (int columns)
	{
		// Places the camera a whole number of grid cells to the right of its start; 0 puts it back
		// at the captured start position.
		Vector3 cp = initial_camera_position_;
		Camera.main.transform.position = new Vector3(cp.x + columns * GameLevelRuntime.gridSize, 
		                                             cp.y,
		                                             cp.z);
	}

	// ############################################################################
	// PRESS
	// ############################################################################	
	public void OnTextBoxClicked ()
	{
		// Clicks count only while a text wait is armed; at other times a click on the box does not
		// advance anything here.
		if (state == StateInTuto.kWaitText) {
			state = StateInTuto.kNone;
			RunNextStep ();
		}
	}

	public void OnDragColumn ()
	{
		// If OnTouchGameObject recorded a column press and the pointer has since moved more than
		// 40 pixels, message 13 is shown at the press point. For example, a move of 30 by 30
		// pixels is about 42.4 and triggers it. The drag data is cleared in both branches.
		if (!click_on_column_) {
			ResetDragVariables();
		} else {
			if((mouse_position_on_column_ - Input.mousePosition).magnitude > kMaxDistanceDragging)
			{
				gFloatingText.GetComponent<UIFloatingText>().SetText(
					13, 
					UIFloatingText.FTStyle.kInfo, 
					selected_column_, 
					click_on_column_position_);
			}
			ResetDragVariables();
		}
	}

	void ResetDragVariables()
	{
		click_on_column_ = false;
		click_on_column_position_ = Vector3.zero;
		mouse_position_on_column_ = Vector3.zero;
		selected_column_ = null;
	}


	public void OnTouchGameObject ()
	{
		// Handles a tap. The text box gets it first, then a 2D raycast finds the object under the
		// pointer. A column tap is refused with an error message when the column is Fixed or
		// already anchored. Otherwise it is taken as the lesson's required tap when the index
		// matches, or the column is moved freely with a warning message.
		GameObject col = null;
		int ind = -1;
		int floating_text_index = -1;
		bool next_step = false;
		// This object may be a column or an item
		if (TouchOnTextBox ()) {
			// A touch the text box consumes also drops any recorded column press.
			ResetDragVariables();
			return;
		}
			
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Casts a 2D ray from the 3D ray's origin along its direction; only the first collider hit
		// is used.
		RaycastHit2D hit2D = Physics2D.Raycast (ray.origin, ray.direction);
		if (hit2D.collider == null) {
			// A touch on empty space clears the recorded press and stops here.
			ResetDragVariables();
			return;
		}
		col = hit2D.collider.gameObject;
		ind = GameLevelRuntime.self.FindColumnIndex (hit2D.collider.gameObject);
		// The message anchor combines the column's x with the touch's y at z -2, and is then
		// converted to screen space for the floating text.
		Vector3 worldPosition = new Vector3 (hit2D.transform.position.x, 
		                                    ray.origin.y,
		                                    -2f);
		// The column branch below runs only while column input is enabled and the hit object is
		// tagged Column; other hits do nothing.
		worldPosition = Camera.main.WorldToScreenPoint (worldPosition);
		// Column
		if (state_input_ != StateInput.kDisabled)
		if(col.tag == "Column") 
		{
			
			

			// Column in invalid state
			if(col.GetComponent<Column>().state == Column.State.Fixed)
			{
				// A Fixed column gets error message 2, shown only while floating text is enabled;
				// the press is not recorded.
				if(isFloatingTextEnabled())
				{
					floating_text_index = 2;
					gFloatingText.GetComponent<UIFloatingText>().SetText(
						floating_text_index, 
						UIFloatingText.FTStyle.kError, 
						col, 
						worldPosition);
				}
				ResetDragVariables();
				return;
			}

			// Column has already been anchored.
			if(GameLevelRuntime.self.columns[ind].GetComponent<TutorialColumn>().isAnchored())
			{
				// An already anchored column gets error message 4 and is not moved.
				if(isFloatingTextEnabled())
				{
					floating_text_index = 4;
					gFloatingText.GetComponent<UIFloatingText>().SetText(
						floating_text_index, 
						UIFloatingText.FTStyle.kError, 
						col, 
						worldPosition);
				}
				ResetDragVariables();
				return;
			}

			// ############################################################################
			// CLICK ON COLUM
			// ############################################################################
			click_on_column_ = true;
			click_on_column_position_ = worldPosition;
			mouse_position_on_column_ = Input.mousePosition;
			selected_column_ = col;
			// While a click wait is armed, only the awaited column moves. Taps on other columns
			// are recorded as presses but otherwise not acted on.
			if (state == StateInTuto.kWaitClickOnColumn) {
				if (ind == mWaitForColumnIndex) {
					ColumnMove(ind);
					state = StateInTuto.kNone;
					next_step = true;
				}
			}
			else
			{
				// Free play: every accepted tap moves the column.
				ColumnMove(ind);

				// Floating text
				if(!GameLevelRuntime.self.columns[ind].GetComponent<TutorialColumn>().StateHasChanged())
				{
					// If the tap did not change the column's state, a warning explains why:
					// message 6 while dropping, 5 while rising, with the later check winning if
					// both hold. If neither holds, the index stays -1.
					if(GameLevelRuntime.self.columns[ind].GetComponent<TutorialColumn>().isDropping())
					{
						floating_text_index = 6;
					}
					if(GameLevelRuntime.self.columns[ind].GetComponent<TutorialColumn>().isRising())
					{
						floating_text_index = 5;
					}
					if(isFloatingTextEnabled())
					{
						gFloatingText.GetComponent<UIFloatingText>().SetText(
							floating_text_index, 
							UIFloatingText.FTStyle.kWarning, 
							col, 
							worldPosition);
					}
				}
			}
			// The next step runs only after ColumnMove has been called for the awaited column.
			if (next_step) {		
				RunNextStep();
			}
		} else {

		}
		
		
	}
	
	void ColumnMove (int index)
	{
		// Touched receives the left neighbour, so index must be at least 1.
		GameLevelRuntime.self.columns[index].GetComponent<TutorialColumn>().Touched (GameLevelRuntime.self.columns[index - 1]);
	}

	void ColumnStop (int index)
	{
		GameLevelRuntime.self.columns[index].GetComponent<TutorialColumn>().Stop ();
	}
	
	void ColumnChangeVelocity (int index, float ratio)
	{
		// Only the vertical component is scaled and the horizontal velocity is kept; for example,
		// a vertical speed of -1 with ratio 1.5 becomes -1.5.
		Vector3 vel = GameLevelRuntime.self.columns[index].GetComponent<TutorialColumn>().GetComponent<Rigidbody2D> ().velocity;
		vel.y = vel.y * ratio;
		GameLevelRuntime.self.columns[index].GetComponent<TutorialColumn>().GetComponent<Rigidbody2D> ().velocity = vel;
	}


	// ############################################################################
	// FADE
	// ############################################################################
	void FadeOut (float alpha_limit = 1f)
	{
		// This must be an ensure macro or something like this.
		if (alpha_limit < 0) {
			alpha_limit = 0;
		}

		if (alpha_limit > 1) {
			alpha_limit = 1;
		}
		// Fades the black curtain toward alpha_limit; 0.6 leaves the scene partly visible.
		FadeUIGameObject.In(gBlackCourtain, 1f, 0f, new Color(0f, 0f, 0f, alpha_limit));
	}

	void FadeIn ()
	{
		FadeUIGameObject.Out(gBlackCourtain);
	}

	// ############################################################################
	// COLUMN HELPER
	// ############################################################################
	void SwitchColumnHelpers(int columnIndex, bool texture, bool arrow, bool chain)
	{
		// Helper flags are left untouched while the level is in its Stop state.
		if(GameLevelRuntime.self.state_ != GameLevelRuntime.State.Stop)
		{
			TutorialColumn column = GameLevelRuntime.self.columns[columnIndex].GetComponent<TutorialColumn>();
			column.isColumnHelpTextureActive = texture;
			column.isArrowActive = arrow;
			column.isChainActive = chain;
		}
	}

	// ############################################################################
	// COLUMNS HEIGHT
	// ############################################################################
	void WaitForColumnHeight (int columnIndex, float height)
	{
		mWaitForColumnIndex = columnIndex;
		mWaitForColumnHeight = height;
		// Picks the wait direction from the current height. At exactly the target it chooses
		// kWaitForColumnHeightLesser, which Update satisfies on its next frame.
		if (GameLevelRuntime.self.columns[columnIndex].transform.position.y < height) {
			state = StateInTuto.kWaitForColumnHeightGreater;
		} else {
			state = StateInTuto.kWaitForColumnHeightLesser;
		}
	}

	void ResetColumnToHeight(int columnIndex, float height)
	{
		GameLevelRuntime.self.columns[columnIndex].GetComponent<TutorialColumn>().ResetToHeight (height);
	}

	// ############################################################################
	// HERO
	// ############################################################################
	void HeroStop()
	{
		HeroScript.StopWalk ();
	}

	void HeroWalk ()
	{
		// For these lesson ids the hero is lifted 0.1 world units before walking starts; the other
		// ids start walking from where the hero stands.
		switch (mTutorialIndex) {
		case kTutorial_0A:
		case kTutorial_1:
		case kTutorial_3:
		case kTutorial_0B:
		case kTutorial_0C:
		case kTutorial_0D:
		case kTutorial_0E:
			Vector3 pos = HeroScript.self.transform.position;
			pos.y += 0.1f;
			HeroScript.self.transform.position = pos;
			break;
		}

		HeroScript.StartWalk ();
	}

	void HeroMoveToColumn(int columnIndex)
	{
		HeroScript.self.MoveToColumn (columnIndex);
	}

	void HeroWaitAtEndOfLevel()
	{
		// Update advances when HeroScript reports that the end of the level has been reached.
		state = StateInTuto.kWaitLuckyAtEnd;
	}

	void HeroWaitToBeOnFloor()
	{
		state = StateInTuto.kWaitLuckyOnFloor;
	}

	void HeroWaitToBeFalling()
	{
		state = StateInTuto.kWaitLuckyFalling;
	}

	void HeroEnable()
	{
		HeroScript.self.gameObject.SetActive (true);
	}

	void HeroDisable()
	{
		HeroScript.self.gameObject.SetActive (false);
	}

	bool HeroIsDead()
	{
		return HeroScript.self.isDead ();
	}

	void HeroMoveToForeground()
	{
		HeroScript.self.MoveToForeground ();
	}

	void HeroMoveToBackground()
	{
		HeroScript.self.MoveToBackground ();
	}

	bool HeroIsOnFloor()
	{
		return HeroScript.self.isOnFloor ();
	}

	bool HeroIsFalling()
	{
		return HeroScript.self.isFalling ();
	}

	public bool HeroCanBeRespawned()
	{
		// Always reports false.
		return false;
	}

	// ############################################################################
	// SCROLL
	// ############################################################################	
	void ScrollStart ()
	{
		CameraRuntime.StartScroll ();
	}
	
	void ScrollStop ()
	{
		CameraRuntime.StopScroll ();
	}

	void WaitScrollMoveTo(int to_column_index, float ratio)
	{
		// Saves the current camera speed, scales it by ratio and starts scrolling; a negative
		// ratio arms the left wait instead. For example, speed 0.5 with ratio 10 scrolls at 5
		// until Update restores 0.5.
		scroll_column_index_ = to_column_index;
		camera_vel_x_ = CameraRuntime.self.velocity;
		CameraRuntime.self.velocity *= ratio;
		if(ratio < 0){
			WaitScrollToLeft();
		}
		else{
			WaitScrollToRight();
		}
		ScrollStart ();
	}


	// ############################################################################
	// ITEMS
	// ############################################################################	
	void ItemFOGMoveToForeground()
	{
		int items_size =  GameLevelRuntime.self.itemsLength;
		// Starts at index 2, leaving items 0 and 1 alone; item 1 is moved by the coin helpers
		// instead.
		for(int i = 2; i < items_size; i++){
			GameLevelRuntime.self.items[i].GetComponent<Item>().MoveToForeground();
		}
	}

	void ItemFOGMoveToBackground()
	{
		int items_size =  GameLevelRuntime.self.itemsLength;
		for(int i = 2; i < items_size; i++){
			GameLevelRuntime.self.items[i].GetComponent<Item>().MoveToBackground();
		}
	}

	void ItemCoinMoveToForeground()
	{
		GameLevelRuntime.self.items[1].GetComponent<Item>().MoveToForeground();
	}
	void ItemCoinMoveToBackground()
	{
		GameLevelRuntime.self.items[1].GetComponent<Item>().MoveToBackground();
	}

	public void OnExitLevel()
	{
		// Tears down any running lesson when leaving the level. It turns the aids off and cancels
		// a pending EndWaitTime so no step runs after exit. It then destroys the ceiling columns,
		// fades the curtain out and shows any pending menu tutorial again.
		DisableGadgets ();
		HideTextBox ();
		gTutorialHand.SetActive (false);
		mTutorialIndex = kTutorial_None;
		mTutorialStep = -1;
		CancelInvoke ("EndWaitTime");
		state = StateInTuto.kNone;
		if (mCeilColumns != null) {
			Destroy (mCeilColumns);
		}
		mTutorialIndex = kTutorial_None;
		FadeIn ();
		ActivateMenuTutorials ();
	}

	public void OnPlayLevel()
	{
		DeactivateMenuTutorials ();
	}

	public void LevelCompleted(int level)
	{
		// Completing tutorial level 1 or 2 queues the matching menu tutorial. Deactivating before
		// activating rebuilds the hand and background for the new value.
		switch(level)
		{
		case (int)GameInterface.Level.kTutorial1:
			mCurrentMenuTutorial = MenuTutorials.FirstChest;
			// Restart
			DeactivateMenuTutorials ();
			ActivateMenuTutorials ();
			break;
		case (int)GameInterface.Level.kTutorial2:
			mCurrentMenuTutorial = MenuTutorials.BagUnlocked;
			// Restart
			DeactivateMenuTutorials ();
			ActivateMenuTutorials ();
			break;
		}
	}

	void ActivateMenuTutorials()
	{
		switch (mCurrentMenuTutorial) {
			case MenuTutorials.FirstChest:
				gTutorialHand.SetActive (true);
				// Fixed anchored UI positions for the hand pointer in the menu.
				gTutorialHand.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (674, 189);
				gMenuBlackBackground.SetActive (true);
				break;
			case MenuTutorials.BagUnlocked:
				gTutorialHand.SetActive (true);
				gTutorialHand.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (63, 684);
				gMenuBlackBackground.SetActive (true);
				// The bag tutorial also flags card 0 as new and lets the main menu show its bag
				// notice.
				CardManager.self.cards [0].mIsNew = true;
				GameNewMainMenu.self.NewsOnBag ();
				break;
			default:
				break;
		}

	}

	void DeactivateMenuTutorials()
	{
		switch (mCurrentMenuTutorial) {
		case MenuTutorials.FirstChest:
			gTutorialHand.SetActive (false);
			gMenuBlackBackground.SetActive (false);
			break;
		case MenuTutorials.BagUnlocked:
			gTutorialHand.SetActive (false);
			gMenuBlackBackground.SetActive (false);
			break;
		default:
			break;
		}

	}

	public void BtnHand()
	{
		// Handler for the menu hand button. It performs the action the hand points at and clears
		// the pending menu tutorial.
		switch (mCurrentMenuTutorial) {
		case MenuTutorials.FirstChest:
			DeactivateMenuTutorials ();
			mCurrentMenuTutorial = MenuTutorials.None;
			WdwChest.self.BtnClickPileChest(0);
			break;
		case MenuTutorials.BagUnlocked:
			// Places card 0 into handbag slot 2 before opening the bag. With slot 2 no longer
			// kDisabled, the check in StartMenuTutorials stops matching.
			HandBagManager.self.slots [2].state = HandBagManager.HandbagSlot.State.kInUse;
			HandBagManager.self.slots [2].card = CardManager.self.cards [0];
			CardManager.self.cards [0].state = Card.State.kInHandbag;
			GameNewMainMenu.self.BtnBag ();
			DeactivateMenuTutorials ();
			mCurrentMenuTutorial = MenuTutorials.None;
			break;
		default:
			break;
		}
	}
	
	void StartMenuTutorials()
	{
		// Shows the bag tutorial at start once the player has unlocked a level past tutorial 2
		// while handbag slot 2 is still disabled.
		if(GameProgress.GetLastUnlockedLevel() >= (int)GameInterface.Level.kTutorial2 + 1 && HandBagManager.self.slots[2].state == HandBagManager.HandbagSlot.State.kDisabled)
		{
			mCurrentMenuTutorial = MenuTutorials.BagUnlocked;
			ActivateMenuTutorials ();
		}
	}

	public void ColumnHasBeenAnchored (int column_index)
	{
		// Shows info message 4 on the anchored column the first time only.
		if (!column_is_anchored_)
		{
			column_is_anchored_ = true;
			gFloatingText.GetComponent<UIFloatingText>().SetText(
				4, 
				UIFloatingText.FTStyle.kInfo, 
				GameLevelRuntime.self.columns[column_index], 
				Camera.main.WorldToScreenPoint(GameLevelRuntime.self.columns[column_index].transform.position));
		}
	}

	public void HeroHasBeenDead ()
	{

	}

	// ############################################################################
	public enum StateInTuto
	{
		/// <summary>
		/// kNone means no wait is armed; with it, the Update poll, OnTextBoxClicked and the column
		/// click check all leave the sequencer where it is.
		/// </summary>
		kNone = 0,
		kHand,
		kWaitTime,
		kWaitClick,
		kWaitClickOnColumn,
		kWaitText,
		kWaitForColumnHeightGreater,
		kWaitForColumnHeightLesser,
		kWaitLuckyOnColumn,
		kWaitLuckyAtEnd,
		kWaitLuckyOnFloor,
		kWaitLuckyFalling,
		kWaitDragOnSlot,
		kWaitScrollToLeft,
		kWaitScrollToRight
	};
}
