/*
 * Runs one level at play time: PlayLevel tears down the previous level, loads the level file,
 * places the camera, hero, start and goal signs and checkpoint signs, and sets the state to Play
 * or PlayTutorial. Update reads input by state and sends taps on columns to the Column component
 * or to TutorialManager. Columns, items and decorations live in fixed-size arrays, each filled up
 * to a length counter, and are spaced by gridSize. Checkpoint respawn, coin combo sounds and level
 * completion all rely on the order of items in the items array. Other objects reach this component
 * through the static self set in Awake.
 */
using UnityEngine;
using GameAnalyticsSDK;


public class GameLevelRuntime : MonoBehaviour {

    /// <summary>
    /// Stop before a level is built or after teardown, Play for normal input, PlayTutorial to send
    /// input to TutorialManager, Pause to ignore input in Update.
    /// </summary>
    public enum State
    {
        Stop,
        Play,
        PlayTutorial,
        Pause
    }

    /// <summary>
    /// Scales hero and camera velocity and shortens the coin combo window, because CollectedCoin
    /// divides the reset time by it.
    /// </summary>
    public float levelSpeed = 1.0f;
    /// <summary>
    /// World distance between neighbouring columns, so column i sits at x = i * 1.04 after
    /// RepositionColumnsAndItems.
    /// </summary>
    public const float gridSize = 1.04f;
    /// <summary>
    /// Set in Awake, so other scripts can use it from their Start onward.
    /// </summary>
    public static GameLevelRuntime self;
    public GameObject hero;
    HeroScript heroScript;
    public GameObject prefabColumn;
    public GameObject prefabDecoration;
    public GameObject prefabItem;


    private Vector3 dragOffset;
    /// <summary>
    /// Stays -1 when nothing is selected, and OnChangeEditElements sets it back to -1.
    /// </summary>
    public int currentSelected = -1;

    /// <summary>
    /// Selects which array and prefab Add works on.
    /// </summary>
    public enum Editing { columns, items, decoration } ;
    /// <summary>
    /// Fixed-capacity storage: only the first columnsLength slots are live, and every loop in this
    /// class stops at the counter, not at the array length.
    /// </summary>
    public GameObject[] columns;
    public int columnsLength = 0;

    public GameObject[] decorations;
    public int decorationsLength = 0;

    public GameObject[] items;
    public int itemsLength = 0;

    public string backgroundName;

    public GameObject columnsContainer;
    public GameObject decorationsContainer;
    public GameObject itemsContainer;
    public GameObject backgroundContainer;

    public Editing currentEditing;

    FileManagerRuntime fileManagerRuntime;
	public GameObject gSignStart;
	public GameObject gSignGoal;
    public GameObject pSignCheckPoint;
    public GameObject tutorialColumnColorsPrefab;
    public GameObject tutorialColumnHeightLinePrefab;
    public GameObject tutorialColumnUIPrefab;
    public WdwEndOfLevelCount wdwEndLevelCount;

    /// <summary>
    /// Position of the last checkpoint reached, counted among checkpoint items only, not an index
    /// into items.
    /// </summary>
    public int mLastCheckpointGotten = 0;
    /// <summary>
    /// Each paid respawn raises it, which raises the next checkpoint cost.
    /// </summary>
    public int mCheckPointRetriesMade = 0;
    public GameProgress.LevelData mCurrentLevelData;

    /// <summary>
    /// Consecutive coins picked up inside the combo window, which sets the pitch of the next coin
    /// sound.
    /// </summary>
    int mCoinCombo = 0;
    float mCoinTimePast = 0f;
    public float eCoinComboResetTimeMultiplier = 1.7f;

    static public float cameraVelocity = 0.5f; // units by second

    public State state_ = State.Stop;
    /// <summary>
    /// Holds the state to go back to when the game is unpaused.
    /// </summary>
    private State prev_state_ = State.Stop;

	/// <summary>
	/// Pausing twice or unpausing while not paused only logs a message, so the saved state is never
	/// overwritten by Pause.
	/// </summary>
	public void PauseGame(bool pause)
	{
		if(pause)
		{
			if(state_ == State.Pause)
			{
				Debug.Log("Trying to Pause the game again when in state "+state_);
				return;
			}
			prev_state_ = state_;
			state_ = State.Pause;
		}
		else
		{
			if(state_ != State.Pause)
			{
				Debug.Log("Trying to UnPause the game again when in state "+state_);
			}
			else
			{
				state_ = prev_state_;
				// Ensures that a second unpause finds the state no longer in Pause and is
				// rejected.
				prev_state_ = State.Pause;
			}
		}
	}


    void Awake()
    {
        self = this;
    }

    Camera theMainCamera;

    /// <summary>
    /// Caches Camera.main and the components used every frame, so hero and FileManagerRuntime must
    /// sit where these lookups expect them.
    /// </summary>
    void Start()
    {
        theMainCamera = Camera.main;
        currentEditing = Editing.columns;
		state_ = State.Stop;
        heroScript = hero.GetComponent<HeroScript>();
        fileManagerRuntime = GetComponent<FileManagerRuntime>();
    }

	/// <summary>
	/// Adds a tutorial overlay to every column not in the Fixed state, passing its index and
	/// column, then snaps all columns and items back onto the grid.
	/// </summary>
	public void PutTutorialColumns()
	{
		for(int c = 0; c < columnsLength; c++)
		{
			if(columns[c].GetComponent<Column>().state != Column.State.Fixed)
			{
				GameObject column = Instantiate(tutorialColumnColorsPrefab);
                column.GetComponent<TutorialColumn>().Set(this, c, columns[c], false, false, false);
			}
		}
        RepositionColumnsAndItems();
	}

    void Update()
    {
        // Editor-only debug keys: F doubles and S halves the level speed and pushes it to both
        // hero and camera, so 1.0 becomes 2.0 or 0.5.
        if (Application.isEditor == true)
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                levelSpeed = levelSpeed * 2;
                heroScript.SetVelocity(levelSpeed);
                theMainCamera.GetComponent<CameraRuntime>().velocity = levelSpeed;
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                levelSpeed = levelSpeed / 2;
                heroScript.SetVelocity(levelSpeed);
                theMainCamera.GetComponent<CameraRuntime>().velocity = levelSpeed;
            }
        }

        bool overGameObject = false;

        // Touch or Click?
        if (Input.touchCount > 0)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0))
            {
                overGameObject = true;
            }
            else
            {
                overGameObject = false;
            }
        }
        else
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                overGameObject = true;
            }
            else
            {
                overGameObject = false;
            }
        }

        switch (state_)
        {
            case State.Play:
                // The combo timer only runs in the two play states, so time spent paused does not
                // break a coin combo.
                mCoinTimePast += Time.deltaTime;
                // Clicks over UI are ignored here so that button presses do not also touch the
                // column behind them.
                if (Input.GetMouseButtonDown(0) == true && overGameObject == false)
                {
                    Ray ray = theMainCamera.ScreenPointToRay(Input.mousePosition);
                    // A 2D raycast from the screen point finds the first collider along the ray;
                    // only objects tagged "Column" react.
                    RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
                    if (hit.collider != null)
                    {
                        switch (hit.collider.gameObject.tag)
                        {
                            case "Column":
                                {
                                    hit.collider.gameObject.GetComponent<Column>().Touched(GetPreviousColumn(hit.collider.gameObject));
                                }
                                break;
                        }
                    }
                }

                // Music pitch is updated only while the camera scrolls and the hero is neither
                // dead nor falling.
                if (CameraRuntime.self.state == CameraRuntime.State.Move &&
                    heroScript.state != HeroScript.State.Dead &&
                    heroScript.state != HeroScript.State.Falling)
                {
                    SoundManager.MusicPitchUpdate();
                }
            break;
            
            case State.PlayTutorial:
                mCoinTimePast += Time.deltaTime;
                // In the tutorial every press and release goes to TutorialManager, even over UI
                // and without a raycast.
                if (Input.GetMouseButtonDown(0)) 
                {
                    TutorialManager.self.OnTouchGameObject();

                }
                if (Input.GetMouseButtonUp(0))
                {
                    TutorialManager.self.OnDragColumn();
                }
                break;

            case State.Pause:
                break;

        }
    }

    /// <summary>
    /// Picks a coin sound that rises with the combo. With levelSpeed 1 the combo resets after more
    /// than 1.7 s without a coin; with levelSpeed 2, after 0.85 s.
    /// </summary>
    public void CollectedCoin()
    {
        if (mCoinTimePast > eCoinComboResetTimeMultiplier / levelSpeed)
        {
            mCoinCombo = 0;
        }

        // Combo 0 plays Coin01 and combo 6 plays Coin07; from combo 7 on the sound stays at
        // Coin08.
        if (mCoinCombo > 6)
        {
            SoundManager.PlayFX(SoundManager.SFX.Coin08, false, 1.0f);
        }
        else
        {
            try
            {
                // Enum.Parse throws if no SFX member has the built name; the empty catch then
                // skips the sound without stopping the combo count.
                SoundManager.PlayFX((SoundManager.SFX)System.Enum.Parse(typeof(SoundManager.SFX), "Coin0" + (mCoinCombo + 1)), false, 1.0f);
            }
            catch
            {
            }
        }
        ++mCoinCombo;

        mCoinTimePast = 0f;
    }

    /// <summary>
    /// Counts FireOfGod items first so the result array has exactly one slot per fire, in
    /// items-array order, the same order MarkTakenItems reads back.
    /// </summary>
    public void LevelCompleted()
    {
        int n = 0;
        for (int c = 0; c < itemsLength; ++c)
        {
            if (items[c].GetComponent<Item>().type == Item.Types.FireOfGod)
            {
                n++;
            }
        }

        bool[] picked = new bool[n];
        n = 0;
        for (int c = 0; c < itemsLength; ++c)
        {
            
            if (items[c].GetComponent<Item>().type == Item.Types.FireOfGod)
            {   
                // A fire item that is no longer active counts as picked up.
                if (items[c].gameObject.activeSelf) 
                    picked[n] = false;
                else
                    picked[n] = true;

                n++;
            }
        }	

        GameProgress.self.LevelCompleted(picked);
        CameraRuntime.StopScroll();
        // Tweens the camera over 0.5 s to the last column's x minus the camera's starting x
        // offset, keeping its height and depth.
        MyTween.MoveTo(Camera.main.gameObject,new Vector3(columns[columnsLength-1].transform.position.x - CameraRuntime.initialPosition.x, 
                                                          Camera.main.transform.position.y,
                                                          Camera.main.transform.position.z),0.5f);
       
        wdwEndLevelCount.StartAnimation();
    }

    /// <summary>
    /// Linear search over the live columns, returning -1 when the object is not one of them.
    /// </summary>
    public int FindColumnIndex(GameObject column)
    {
        for (int c = 0; c < columnsLength; ++c)
        {
            if (columns[c] == column)
            {
                return c;
            }
        }

        return -1;
    }

    /// <summary>
    /// The first column returns itself as its own previous column, and an unknown object gives
    /// null.
    /// </summary>
    GameObject GetPreviousColumn(GameObject column)
    {
        for (int c = 0; c < columnsLength; ++c)
        {
            if (columns[c] == column)
            {
                return columns[c == 0 ? 0 : c - 1];
            }
        }

        return null;
    }

    /// <summary>
    /// Puts the same tutorial overlay as PutTutorialColumns on one column, without repositioning
    /// anything.
    /// </summary>
    void InsertTutorialColumn(int index)
    {
        GameObject column = Instantiate(tutorialColumnColorsPrefab);
        column.GetComponent<TutorialColumn>().Set(this, index, columns[index], false, false, false);
    }

    /// <summary>
    /// The order matters: combo and music reset, then DestroyLevel clears the old level before
    /// loading the file, and only after loading are columns and items read to place the hero, signs
    /// and checkpoints.
    /// </summary>
    public void PlayLevel(GameProgress.LevelData levelData)
    {
        mCoinCombo = 0;
        mCoinTimePast = 0f;

        SoundManager.PlayMusic(levelData.song, 1.0f);

        mCurrentLevelData = levelData;

        DestroyLevel();

        mLastCheckpointGotten = 0;
        mCheckPointRetriesMade = 0;
        GameProgress.self.SetCurrentLevel(levelData);

        string file = levelData.filename;

        // Outside the editor, sends a start event whose last value is the number of fires not yet
        // saved; for godfire {true,false,false} that is 2.
        if (Application.isEditor == false)
        {
            int n = levelData.godfire.Length;
            for (int c = 0; c < levelData.godfire.Length; ++c)
            {
                if (levelData.godfire[c])
                {
                    --n;
                }
            }

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, levelData.name, levelData.completed.ToString(), levelData.item.ToString(), n);
        }

        fileManagerRuntime.LoadLevelRuntime(file);

        // Removes any running camera tween, such as the one from LevelCompleted, so it does not
        // pull the camera away from its reset position.
        if (theMainCamera.GetComponent<MyTween>())
        {
            Destroy(theMainCamera.GetComponent<MyTween>());
        }
        theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.Start;
        theMainCamera.GetComponent<CameraRuntime>().velocity = levelSpeed;
        theMainCamera.transform.position = CameraRuntime.initialPosition;
        backgroundContainer.GetComponent<Background>().ChangeBackgroundByName(backgroundName);

        hero.transform.position = Vector3.zero;
        // The hero starts on the first checkpoint item in array order, 0.5 right of and 0.81 above
        // its column at z = -1. That checkpoint is hidden so it gets no sign later.
        foreach (GameObject item in items)
        {
            if (item != null)
            {
                if (item.GetComponent<Item>().type == Item.Types.CheckPoint)
                {
                    hero.transform.position = new Vector3(columns[item.GetComponent<Item>().positionInColumns].transform.position.x + 0.5f,
                                                          columns[item.GetComponent<Item>().positionInColumns].transform.position.y + 0.81f,
                                                          -1.0f);

                    if (item.GetComponent<Item>().isBetweenColumns)
                    {
                        // Items between columns shift the hero left by half a grid step, 0.52.
                        hero.transform.position += gridSize * 0.5f * Vector3.left;
                    }

                    item.SetActive(false);
                    break;
                }
            }
        }

        // An x still at 0 means no checkpoint moved the hero, so it falls back to the first column
        // plus the hero's pivot offset.
        if (hero.transform.position.x == 0)
        {
            hero.transform.position = columns[0].transform.position + HeroScript.PIVOT_COLUMN_OFFSET;
        }

        gSignStart.SetActive(true);
        gSignGoal.SetActive(true);
		// The start sign goes on the second column and the goal half a step right of the seventh
		// column from the end, so a level needs at least seven columns.
		gSignStart.transform.position = columns[1].transform.position + new Vector3(0,0,0);
		gSignGoal.transform.position = columns[columnsLength-7].transform.position + new Vector3(gridSize*0.5f,0,0);
        hero.SetActive(true);
        HeroScript.Reset(levelSpeed);
        HeroScript.StartWalk();
        HUD.self.Reset();

        // Marks saved fires and the owned level item before the checkpoint signs are made.
        MarkTakenItems();
        for (int c = 0; c < itemsLength; ++c)
        {
            // Each remaining active checkpoint gets a sign child placed at its column's height,
            // and its own sprite is hidden so only the sign shows.
            if (items[c].GetComponent<Item>().type == Item.Types.CheckPoint && items[c].activeSelf == true)
            {
                GameObject check = Instantiate(pSignCheckPoint,
                                               new Vector3(items[c].transform.position.x, columns[items[c].GetComponent<Item>().positionInColumns].transform.position.y, items[c].transform.position.z),
                                               items[c].transform.rotation,
                                               items[c].transform) as GameObject;
                check.name = "CheckPointSign";
                check.SetActive(true);
                items[c].GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        state_ = State.Play;
        HandBagIngame.self.ResetCoolDowns();
        // A tutorial index of 0 or more overrides Play with PlayTutorial and starts that tutorial.
        if (levelData.tutorial >= 0)
        {
            PutTutorialColumns();
            state_ = State.PlayTutorial;
            TutorialManager.self.gameObject.SetActive(true);
            TutorialManager.self.PlayTutorial(levelData.tutorial);
        }

    }

    /// <summary>
    /// Mutes music before rebuilding the current level from its level data, then closes the menu
    /// through BtnResume.
    /// </summary>
    public void BtnRestart()
    {
        SoundManager.self.gMusicPlayer.volume = 0;
        PlayLevel(GameProgress.GetLevelData(GameProgress.self.currentLevel));
        GameNewMainMenu.self.BtnResume();
    }


    /// <summary>
    /// Cost is the country's base cost plus its increase times the retries made: with base 10,
    /// increase 5 and 2 retries it is 20.
    /// </summary>
    public int GetCheckPointCost()
    {
        return WdwStore.checkpont_base_cost[(int)GameProgress.CurrentLevelData().country] + WdwStore.checkpont_retry_increase[(int)GameProgress.CurrentLevelData().country] * mCheckPointRetriesMade;
    }

    /// <summary>
    /// Death only opens the pause menu, from which the player restarts or buys a checkpoint.
    /// </summary>
    public void HeroHasDead()
    {
        GameNewMainMenu.self.BtnPause();
    }

    /// <summary>
    /// Stores the checkpoint's position among checkpoint items: in items [coin, CP, fire, CP],
    /// touching the second CP stores 1. BtnCheckPoint uses the same counting to find it again.
    /// </summary>
    public void GotCheckPoint(GameObject cp)
    {
        int n = 0;
        for (int c=0; c < itemsLength; ++c)
        {
            if (items[c].GetComponent<Item>().type == Item.Types.CheckPoint)
            {
                if (items[c] == cp)
                {
                    mLastCheckpointGotten = n;
                    break;
                }
                ++n;
            }
        }
        cp.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Does nothing unless the player has enough gems. The cost is read before
    /// mCheckPointRetriesMade is raised, so the charge and the analytics event use the same price.
    /// </summary>
    public void BtnCheckPoint()
    {
        if (GameProgress.self.gems >= GetCheckPointCost())
        {
            mCoinCombo = 0;

            SoundManager.self.gMusicPlayer.volume = 0;

            GameProgress.self.gems -= GetCheckPointCost();
            GameProgress.self.Save();

            GameProgress.LevelData data = GameProgress.GetLevelData(GameProgress.self.currentLevel);

            if (!Application.isEditor)
            {
                int n = data.godfire.Length;
                for (int c = 0; c < data.godfire.Length; ++c)
                {
                    if (data.godfire[c])
                    {
                        --n;
                    }
                }

                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Gems", GetCheckPointCost(), data.name, mCheckPointRetriesMade.ToString());
            }
            mCheckPointRetriesMade++;

            Debug.Log("Respawn CheckPoint="+mLastCheckpointGotten);
            string file = data.filename;
            // Reloads the level with the extra flag set, then marks taken items again so saved
            // fires and the level item stay taken.
            fileManagerRuntime.LoadLevelRuntime(file, true);
            MarkTakenItems();

            theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.Start;
            theMainCamera.GetComponent<CameraRuntime>().velocity = levelSpeed;
            backgroundContainer.GetComponent<Background>().ChangeBackgroundByName(backgroundName);

            hero.transform.position = Vector3.zero;
            int checkPointNumber = 0;
            // Walks checkpoint items in array order, counting as GotCheckPoint did, until it
            // reaches the stored checkpoint.
            foreach (GameObject item in items)
            {
                if (item != null)
                {
                    if (item.GetComponent<Item>().type == Item.Types.CheckPoint)
                    {
                        if (checkPointNumber == mLastCheckpointGotten)
                        {
                            hero.transform.position = new Vector3(columns[item.GetComponent<Item>().positionInColumns].transform.position.x + 0.5f,
                                                                    columns[item.GetComponent<Item>().positionInColumns].transform.position.y + 0.81f,
                                                                    -1.0f);

                            if (item.GetComponent<Item>().isBetweenColumns)
                            {
                                hero.transform.position += gridSize * 0.5f * Vector3.left;
                            }
                                                        
                            // cam
                            theMainCamera.transform.position = new Vector3(item.transform.position.x, CameraRuntime.initialPosition.y, CameraRuntime.initialPosition.z);

                            break;
                        }
                        else
                        {
                            ++checkPointNumber;
                        }
                    }
                }
            }
            hero.SetActive(true);
            HeroScript.Reset(levelSpeed);
            HeroScript.StartWalk();
            HUD.self.Reset();
            state_ = State.Play;
            HandBagIngame.self.ResetCoolDowns();
            // Tutorial levels go back to PlayTutorial after a respawn, the same as in PlayLevel.
            if (data.tutorial >= 0)
            {
                PutTutorialColumns();
                state_ = State.PlayTutorial;
                TutorialManager.self.gameObject.SetActive(true);
                TutorialManager.self.PlayTutorial(data.tutorial);
            }

            GameNewMainMenu.self.BtnResume();

        }
    }

    /// <summary>
    /// Marks the fires already saved and an owned level item as taken, at the level's start and after a respawn.
    /// </summary>
    void MarkTakenItems()
    {
        // savedFires is indexed by the FireOfGod item's position among fire items only, so it must
        // have at least as many entries as there are fires in the level.
        bool[] savedFires = GameProgress.self.GetCurrentFOG();

        int fogIndex = 0;
        for (int c = 0; c < itemsLength; ++c)
        {
            if (items[c].GetComponent<Item>().type == Item.Types.FireOfGod)
            {
                if (savedFires[fogIndex])
                {
                    items[c].GetComponent<Item>().isTaken = true;
                }
                fogIndex++;
            }

            // Every item that counts as the level item is marked taken once the player owns it,
            // wherever it sits.
            if (items[c].GetComponent<Item>().IsLevelItem() == true && GameProgress.self.GetHasLevelItem() == true)
            {
                items[c].GetComponent<Item>().isTaken = true;
            }
        }
    }

    /// <summary>
    /// Resets the level: cards off, signs parked at x = -10, camera back to start and stopped,
    /// state Stop, level objects deleted and the hero parked and hidden.
    /// </summary>
    public void DestroyLevel()
    {
        HandBagIngame.self.DeactivateAllCards();
		gSignStart.transform.position = new Vector3 (-10, 0, 0);
		gSignGoal.transform.position = new Vector3 (-10, 0, 0);
		theMainCamera.transform.position = CameraRuntime.initialPosition;
        theMainCamera.GetComponent<CameraRuntime>().state = CameraRuntime.State.Stop;
        state_ = State.Stop;

        fileManagerRuntime.DeleteAllLevel();

        hero.transform.position = new Vector3(-5.0f, 1.5f, -1);
        hero.SetActive(false);
        hero.GetComponent<HeroScript>().state = HeroScript.State.Stop;

        // Also destroys any children left under the columns container after DeleteAllLevel.
        foreach (Transform t in columnsContainer.transform)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Creates one object of the chosen kind and raises its counter. Nothing is added once the
    /// array is full.
    /// </summary>
    public void Add(Editing type)
    {
        switch (type)
        {
            case Editing.columns:
                {
                    if (columnsLength < columns.Length)
                    {
                        columns[columnsLength] = Instantiate(prefabColumn);
                        columns[columnsLength].transform.SetParent(columnsContainer.transform);
                        // New columns go right of the last one: the fourth (columnsLength 3) sits
                        // at local x 3.12.
                        columns[columnsLength].transform.localPosition = Vector3.right * gridSize * columnsLength;
                        columns[columnsLength].name = "Column";
                        columnsLength++;
                    }
                }
                break;
            case Editing.decoration:
                {
                    if (decorationsLength < decorations.Length)
                    {
                        decorations[decorationsLength] = Instantiate(prefabDecoration);
                        // Decorations get a 2D box collider, which 2D raycasts need to hit them.
                        decorations[decorationsLength].AddComponent<BoxCollider2D>();
                        decorations[decorationsLength].name = "Decoration";
                        decorations[decorationsLength].transform.SetParent(decorationsContainer.transform);
                        decorationsLength++;
                    }
                }
                break;
            case Editing.items:
                {
                    if (itemsLength < items.Length)
                    {
                        items[itemsLength] = Instantiate(prefabItem);
                        items[itemsLength].transform.SetParent(itemsContainer.transform);
                        items[itemsLength].transform.localPosition = Vector3.zero;
                        items[itemsLength].name = "Item";
                        itemsLength++;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Switching the edited kind clears the selection, so an index from one array is never used on
    /// another.
    /// </summary>
    public void OnBtnColumns()
    {
        currentEditing = Editing.columns;
        OnChangeEditElements();
    }

    public void OnBtnItems()
    {
        currentEditing = Editing.items;
        OnChangeEditElements();
    }

    public void OnBtnDecoration()
    {
        currentEditing = Editing.decoration;
        OnChangeEditElements();
    }

    public void OnChangeEditElements()
    {
        currentSelected = -1;
    }

    /// <summary>
    /// Snaps columns to x = i * gridSize, keeping y and z. An item in column 3 goes to 3.64, or to
    /// 3.12 if it sits between columns.
    /// </summary>
    public void RepositionColumnsAndItems()
    {
        for (int i = 0; i < columnsLength; i++)
        {
            columns[i].transform.position = new Vector3(i * gridSize, columns[i].transform.position.y, columns[i].transform.position.z);
        }

        for (int i = 0; i < itemsLength; i++)
        {
            if (items[i].GetComponent<Item>().isBetweenColumns)
            {
                items[i].transform.position = new Vector3(items[i].GetComponent<Item>().positionInColumns * gridSize, items[i].transform.position.y, items[i].transform.position.z);
            }
            else
            {
                items[i].transform.position = new Vector3(items[i].GetComponent<Item>().positionInColumns * gridSize + gridSize * 0.5f, items[i].transform.position.y, items[i].transform.position.z);
            }
        }
    }
}
