using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Map window for level selection. It handles drag-to-scroll with inertia, the level selector
/// panel, and the star animation after a level is completed.
/// </summary>
public class WdwStory : MonoBehaviour {
	
	/*
	************************************************** ATRIBUTES 
	*/
    private enum MouseState {
		/// <summary>
		/// DownLock keeps a tap from moving the map until the pointer has moved more than 0.4 world
		/// units.
		/// </summary>
		Normal,			// Sin tocar la pantalla
		DownLock,		// Tocando pero sin intentar mover
		Down,			// Tocando e intentando mover
		Inertia			// Al retirar de pulsar...
	}
    
	#region VARIABLES
	/// <summary>
	/// Assigned in Awake. If several instances exist, the last one to wake is kept.
	/// </summary>
	public static WdwStory self;                // Singleton
    public Sprite           tStampActive;       // Sprite de stamp activo
    public Sprite           tStampGrey;         // Sprite de gris del stamp
    public GameObject       pMapDot;            // Prefab para generar
    public GameObject       gMap;               // Contenedor de los mapdots
    public GameObject       gLuckyFace;         // Suerte cara
    public Text             gRegionName;        // Stamps in the stamp album
    public Text             gLevelName;         // On the level-selector title
    public GameObject       gCheckLevelCompleted;
    public Text             gTextFOG;
    public GameObject       gCheckFOG;
    public GameObject       gCheckLevelItem;
    public Image            gStamp;             // Stamp selected on level-selector
    public GameObject[]     gStars;             // Stars for level completed, fogs and item
    public GameObject       wdwArkSlotsFull;    // Ventana de el arca llena
    public GameObject       wdwChestOpen;       // Papel de abrir el cofre       
    public GameObject       gLevelSelector;     // El selector del nivel que se usa para todo

    /// <summary>
    /// Starts at 0. The setter deselects mMapDots[_mCurrentLevel] first, so mMapDots must be filled
    /// before the first assignment.
    /// </summary>
    private int             _mCurrentLevel;     // Level on the selector
    private GameProgress.LevelData mCurrentLevelData;// The data of the level in the selector
    public GameObject[]     mMapDots;           // All the available levels
    
    // MOVEMENT
    private MouseState                      mMouseState;
    private Vector3                         mDragCameraInitialPos;
    private Vector3                         mDragMouseInitialPosition;
    private float                           mMouseSpeed;

    // ANIMATIONS
    private int mStarAnimationStep = -1;
    private bool inited = false;
    private Vector3 mCameraPositionOnDisable = Vector3.zero;
    #endregion

    /*
	************************************************** PROPERTIES 
	*/
    #region PROPERTIES
    /// <summary>
    /// Get and Set the current level. Here it sets the selected item
    /// </summary>
    /// <value>The current level.</value>
    int mCurrentLevel {
        get {
            return _mCurrentLevel;
        }
        // Each assignment moves the selection mark and tweens the camera toward the new dot.
        set {
            mMapDots[_mCurrentLevel].GetComponent<UIMapDotNew>().isSelected = false;
            _mCurrentLevel = value;
            mMapDots[_mCurrentLevel].GetComponent<UIMapDotNew>().isSelected = true;
            TryCenterMapOnSelectedLevel();
        }
    }
	#endregion

	/*
	************************************************** MONOBEHAVIOUR FUNCTIONS
	*/
    #region MONOBEHAVIOUR_FUNCTIONS
    void Awake () {
        self = this;
    }
    
	// Use this for initialization
	void Start () {
        // OnEnable also calls Start, and Unity runs OnEnable before Start. The first enable
        // therefore does this setup, and this guard makes Unity's own Start call do nothing.
        if(!inited) {
            MapGenerator.self.Init();
            mMapDots = MapGenerator.self.mLevelDots;
            // Places the camera immediately, 2 units right of the last unlocked dot and clamped to
            // the map bounds.
            Camera.main.transform.position = CameraPositionClamp( new Vector3(mMapDots[GameProgress.GetLastUnlockedLevel()].transform.position.x + 2f, Camera.main.transform.position.y, Camera.main.transform.position.z));
            mCurrentLevel = GameProgress.GetLastUnlockedLevel();
            mCurrentLevelData = GameProgress.GetLevelData(mCurrentLevel);
            // Moving it to the last sibling draws it above the other UI siblings.
            gLuckyFace.transform.SetAsLastSibling();
			Refresh();
            inited = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// I need this to not move the map when using the stamp slot and the chest
		bool tIsOverWindow = false;
		// Touch input checks finger id 0, and mouse input uses the default pointer. A press over
		// UI does not start a drag.
		if(Input.touchCount > 0) {
			if(EventSystem.current.IsPointerOverGameObject(0)) {
				tIsOverWindow = true;
			}
			else {
				tIsOverWindow = false;
			}
		}
		else {
			if(EventSystem.current.IsPointerOverGameObject()) {
				tIsOverWindow = true;
            }
            else {
				tIsOverWindow = false;
			}
		}
        switch (mMouseState) {
            case MouseState.Normal:
			    // Clicar para mover camara
			    if(Input.GetMouseButtonDown(0) && !tIsOverWindow) {
				    mDragMouseInitialPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    mDragCameraInitialPos = Camera.main.transform.position;
				    mMouseState = MouseState.DownLock;
			    }
                break;
            case MouseState.DownLock:
			    if(Input.GetMouseButtonUp(0)) {
				    mMouseState = MouseState.Normal;
				    break;
			    }
			    if((Camera.main.ScreenToWorldPoint(Input.mousePosition) - mDragMouseInitialPosition).magnitude > 0.4f) {
				    mMouseState = MouseState.Down;
				    break;
			    }
                break;
            case MouseState.Down:
                // Temporarily holds the camera x from before this frame. It becomes the per-frame
                // delta that inertia uses.
                mMouseSpeed = Camera.main.transform.position.x;
                // The camera is reset to the drag start before ScreenToWorldPoint runs, so the
                // mouse world point is measured from the starting view and camera motion does not
                // feed back into the drag.
                Camera.main.transform.position = mDragCameraInitialPos;
                Camera.main.transform.position = CameraPositionClamp(mDragCameraInitialPos + (mDragMouseInitialPosition.x - Camera.main.ScreenToWorldPoint(Input.mousePosition).x)*Vector3.right);
                
                mMouseSpeed = Camera.main.transform.position.x - mMouseSpeed;
                
                // Release and start inertia move
			    if(Input.GetMouseButtonUp(0)) {
				    mMouseState = MouseState.Inertia;
				    break;
			    }
                break;
            case MouseState.Inertia:
                if(Input.GetMouseButtonDown(0) && !tIsOverWindow) {
				    mDragMouseInitialPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    mDragCameraInitialPos = Camera.main.transform.position;
				    mMouseState = MouseState.DownLock;
				    break;
			    }
                // Speed decays by a fraction of Time.deltaTime each frame. At 60 fps, 0.5 units
                // per frame falls below 0.02 in about 3 seconds.
                mMouseSpeed = mMouseSpeed - mMouseSpeed * Time.deltaTime;
                if(Mathf.Abs(mMouseSpeed) < 0.02f) {
                    mMouseState = MouseState.Normal;
                }
                else {
                    Camera.main.transform.position = CameraPositionClamp(Camera.main.transform.position + Vector3.right * mMouseSpeed);
                }
			    break;
        }
	}
	
	//Disables map dragging
	Vector3 CameraPositionClamp(Vector3 position) {
		// Hitting either map edge also sets the state to Normal, which ends any drag or inertia in
		// progress.
		if(position.x < MapGenerator.minCamXPosition) {
			position = new Vector3(MapGenerator.minCamXPosition, position.y, position.z);
            mMouseState = MouseState.Normal;
		}
		if(position.x > MapGenerator.maxCamXPosition) {
			position = new Vector3(MapGenerator.maxCamXPosition, position.y, position.z);
            mMouseState = MouseState.Normal;
		}
		return position;
	}

    // ESTO SE HACE SIEMPRE 
    void OnEnable () {		
		Start();
        // Skipped while the star animation runs, because the animation calls Refresh when it ends.
        if(mStarAnimationStep < 0) {
            Refresh();
        }
        MapGenerator.self.ShowMap();
        mMouseState = MouseState.Normal;
        // Vector3.zero means no position has been stored yet. On later enables the camera returns
        // to where it was when the window was disabled.
        if(mCameraPositionOnDisable != Vector3.zero) {
            Camera.main.transform.position = mCameraPositionOnDisable;
        }
	}

    void OnDisable () {
        MapGenerator.self.HideMap();
        // Camera.main can be null while the scene is being torn down.
        if(Camera.main != null) {
            mCameraPositionOnDisable = Camera.main.transform.position;
        }
	}
    #endregion

    /*
    ************************************************** METHODS
    */
    #region METHODS
    public void Reset () {
        mCurrentLevel = GameProgress.GetLastUnlockedLevel();
        mCurrentLevelData = GameProgress.GetLevelData(mCurrentLevel);
    }

    public void Refresh () {
		// Refresh mapdots
        for(int i = 0; i < GameProgress.world.Length; i++) {
			// The loop runs over GameProgress.world.Length, so mMapDots and userWorld need at
			// least that many entries.
			mMapDots[i].GetComponent<UIMapDotNew>().Set(GameProgress.self.userWorld[i].locked, GameProgress.self.userWorld[i].completed, GameProgress.self.userWorld[i].hasAllFogs, GameProgress.self.userWorld[i].item);
            if(i == mCurrentLevel) {
                // Passing false keeps the selector's local offset and scale under each dot.
                gLevelSelector.transform.SetParent(mMapDots[i].transform, false); //false so I don't have to reset it's scale for each level
                gLevelSelector.SetActive(true);
            }
		}
        // Refresh menu on page level selector
        gLevelName.text = LangManager.GetTranslation ("LN_" + mCurrentLevelData.name);

        // CHECK if level completed
        if(mCurrentLevelData.completed) {
            gCheckLevelCompleted.SetActive(true);
        }
        else {
            gCheckLevelCompleted.SetActive(false);
        }

        // CHECK FOGS COUNT
        int tFogsFound = 0;
        for(int i = 0; i < mCurrentLevelData.godfire.Length; i++) {
            if(mCurrentLevelData.godfire[i] == true) {
                tFogsFound++;
            }
        }
        // Shows the check when every fog of the level is found. Otherwise it shows the count, for
        // example "2/3".
        if(tFogsFound >= GameProgress.world[mCurrentLevel].godfire.Length) {
            gCheckFOG.SetActive(true);
            gTextFOG.gameObject.SetActive(false);
        }
        else {
            gCheckFOG.SetActive(false);
            gTextFOG.gameObject.SetActive(true);
            gTextFOG.text = tFogsFound + "/" + GameProgress.world[mCurrentLevel].godfire.Length;
        }

        // CHECK ITEM
        if(mCurrentLevelData.item) {
            gCheckLevelItem.SetActive(true);
        }
        else {
            gCheckLevelItem.SetActive(false);
        }

        // Stars for level-selector
        if(mCurrentLevelData.completed) {
            // Star 0 marks completion, star 1 marks all fogs and star 2 marks the item.
            gStars[0].SetActive(true);
        }
        else {
            gStars[0].SetActive(false);
        }
        if(mCurrentLevelData.hasAllFogs) {
            gStars[1].SetActive(true);
        }
        else {
            gStars[1].SetActive(false);
        }
        if(mCurrentLevelData.item) {
            gStars[2].SetActive(true);
        }
        else {
            gStars[2].SetActive(false);
        }
    }

    public void BtnNewMapDot(int index) {
        // Taps are ignored while a chest is open. Locked levels, and any tap during the star
        // animation, play the denied sound.
        if(!wdwChestOpen.activeSelf) { // Look if a chest is open
            if(mStarAnimationStep < 0 && !GameProgress.self.userWorld[index].locked) {
                SoundManager.PlayFX(SoundManager.SFX.Click);
                mCurrentLevel = index;
                mCurrentLevelData = GameProgress.GetLevelData(index);
                Refresh();
            }
            else {
                SoundManager.PlayFX(SoundManager.SFX.AccessDenied);
            }
        }
    }

    // Called when playing a level by pressing on a point <- NOT USED ANY MORE
    public void BtnMapDot(int index) {
        if(mStarAnimationStep < 0 && !GameProgress.self.userWorld[index].locked) {
            mCurrentLevel = index;
            mCurrentLevelData = GameProgress.GetLevelData(index);
            Refresh();
        }
    }
    
    public void GoToLevelPage(int index) {
    }
    
    public void BtnPlay() {
        // Chests are full and you wont be able to get Silver Chest
        if(!mCurrentLevelData.completed && !ChestManager.self.HasFreeSlots()) {
            wdwArkSlotsFull.SetActive(true);
        }
        else {
            GameNewMainMenu.self.PlayHistoryLevel(mCurrentLevelData);
        }
    }

    public void BtnPlayConfirm() {
        wdwArkSlotsFull.SetActive(false);
        GameNewMainMenu.self.PlayHistoryLevel(mCurrentLevelData);
        SoundManager.PlayFX(SoundManager.SFX.Click);
    }

    public void BtnPlayNo() {
        wdwArkSlotsFull.SetActive(false);
        SoundManager.PlayFX(SoundManager.SFX.Click);
    }

    /// <summary>
    /// Step machine driven by Invoke with the method name, so renaming this method breaks the
    /// chain. Step -1 means idle, steps 0 to 2 reveal the stars, step 3 moves to the next unlocked
    /// level and step 4 finishes.
    /// </summary>
    private void StarAnimation() {
        switch (mStarAnimationStep) {
        case 0:
            MyTools.ForceActivate(gStars[0]);
            mStarAnimationStep++;
            Invoke("StarAnimation", 0.5f);
            break;
        case 1:
            // The second star depends on the remaining fire of god count, not on the selected
            // level's data.
            if(GameProgress.self.GetRemainingFireOfGod() <= 0) {
                MyTools.ForceActivate(gStars[1]);
                mStarAnimationStep++;
                Invoke("StarAnimation", 0.5f);
            }
            else {
                mStarAnimationStep++;
                StarAnimation();
            }
            break;
        case 2:
            if(GameProgress.self.userWorld[mCurrentLevel].item) {
                MyTools.ForceActivate(gStars[2]);
                mStarAnimationStep++;
                Invoke("StarAnimation", 2f);
            }
            else {
                mStarAnimationStep++;
                Invoke("StarAnimation", 1.5f);
            }
            break;
        case 3:
            // Advances only when a next level exists and is unlocked. The setter then tweens the
            // camera to it.
            if(GameProgress.self.userWorld.Length > mCurrentLevel + 1 && GameProgress.self.userWorld[mCurrentLevel + 1].locked == false) {
                mCurrentLevel++;
                mCurrentLevelData = GameProgress.GetLevelData(mCurrentLevel);
                mStarAnimationStep++;
                MyTools.Deactivate(gLevelName.transform.parent.gameObject);
                Invoke("StarAnimation", 0.2f);
            }
            else {
                mStarAnimationStep = -1;
                Refresh();
            }
            break;
        case 4:
            mStarAnimationStep = -1;
            Refresh();
            MyTools.Activate(gLevelName.transform.parent.gameObject);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Starts the animation at step 3, so no stars are revealed here, only the move to the next
    /// unlocked level.
    /// </summary>
    public void LevelCompleted() {
        // You new level should be visible, so let's center it a little. The value is hardcoded ugly
        TryCenterMapOnSelectedLevel(false);

        mStarAnimationStep = 3;
        StarAnimation();
    }

    /// <summary>
    /// Tries to center the map on selected level.
    /// </summary>
    /// <param name="tween">(Sen false if it happens at the begining).</param>
    private void TryCenterMapOnSelectedLevel(bool tween = true) {
        // Targets 2 units right of the selected dot and is clamped, which also resets the drag
        // state. It tweens over 0.5 s or moves the camera at once.
        Vector3 tResultPosition = CameraPositionClamp(new Vector3(mMapDots[mCurrentLevel].transform.position.x + 2f, Camera.main.transform.position.y, Camera.main.transform.position.z));
        if(tween) {
        	MyTween.MoveTo(Camera.main.gameObject, tResultPosition, 0.5f);
        }
		else {
			Camera.main.transform.position = tResultPosition;
		}
    }
    #endregion
}
