/*
 * Drives a column in the multi-column tutorial, layered on the base Column touch handling. Set
 * places it in the shared GameLevelRuntime column list in place of an existing column and stores
 * the level, so Set must run before Update. Each frame Update anchors the column at the screen
 * bounds and reports this to TutorialManager. It also orients the help sprites, the chain and the
 * growing arrow toward the left neighbour, and recolours the chain and column parts. Touched
 * records whether a click changed the state and flashes the chain red when it did not, and
 * EnableBlinking runs a speeding-up red/white blink on Invoke timers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class TutorialColumn : Column
{
    /// <summary>
    /// Offsets subtracted from the column's world z to place the arrow, in MoveToForeground and
    /// MoveToBackground respectively.
    /// </summary>
    private const float kArrowForegroundZ = 5.0f;
    private const float kArrowBackgroundZ = 2.0f;
    public Sprite textureUp;
    public Sprite textureDown;

    public int columnNumber;
    public GameObject gTutorialArrow;
    public GameObject gTutorialChain;

    /// <summary>
    /// Assigned only in Set. Update indexes level.columns whenever columnNumber is above zero.
    /// </summary>
    private GameLevelRuntime level;

    public bool activeLeftColumColor = false;
    /// <summary>
    /// The arrow's width as a fraction of the chain length. It grows at arrowTimerSpeed per second,
    /// so one sweep from 0 to 1 takes 2.5 seconds.
    /// </summary>
    private float arrowTimer;
    private float arrowTimerSpeed = 0.4f;
    private float arrowMinTransparency = 1.0f;
    /// <summary>
    /// Seconds since a touch that left the state unchanged. Until it reaches redDuration, Update
    /// leaves the red colour Touched gave the chain.
    /// </summary>
    private float redTimer;
    private float redDuration = 0.4f;

    private bool _isArrowActive = false;
    /// <summary>
    /// Setting this shows or hides the arrow object at once. Start repeats this for values set
    /// before it ran.
    /// </summary>
    public bool isArrowActive
    {
        get
        {
            return _isArrowActive;
        }
        set
        {
            _isArrowActive = value;
            if (_isArrowActive)
            {
                gTutorialArrow.SetActive(true);
            }
            else
            {
                gTutorialArrow.SetActive(false);
            }
        }
    }
    private bool _isChainActive = false;
    public bool isChainActive
    {
        get
        {
            return _isChainActive;
        }
        set
        {
            _isChainActive = value;
            if (_isChainActive)
            {
                gTutorialChain.SetActive(true);
            }
            else
            {
                gTutorialChain.SetActive(false);
            }
        }
    }
    private bool _isColumnHelpTextureActive = true;
    /// <summary>
    /// Setting this shows or hides the UpArrows and DownArrows children through
    /// SetColumnHelpTextureActive.
    /// </summary>
    public bool isColumnHelpTextureActive
    {
        get
        {
            return _isColumnHelpTextureActive;
        }
        set
        {
            _isColumnHelpTextureActive = value;
            SetColumnHelpTextureActive(_isColumnHelpTextureActive);
        }
    }

    /// <summary>
    /// Result of the last Touched call, read through StateHasChanged.
    /// </summary>
    private bool state_has_changed_;

    private bool blinking_enabled_;
    /// <summary>
    /// Delay before the next Blinking call. It shrinks after each toggle.
    /// </summary>
    private float blinking_period_;
    private bool blinking_in_red_;

    // Use this for initialization
    void Start()
    {
        // The full alpha of 1.0 is applied to the arrow colour. The help children are touched only
        // when the flag is false, so they keep their prefab state otherwise.
        name = "Column";
        state = State.Waiting;
        arrowTimer = arrowMinTransparency;
        redTimer = redDuration;

        gTutorialArrow.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, arrowTimer);
        if (_isArrowActive)
        {
            gTutorialArrow.SetActive(true);
        }
        else
        {
            gTutorialArrow.SetActive(false);
        }
        if (_isChainActive)
        {
            gTutorialChain.SetActive(true);
        }
        else
        {
            gTutorialChain.SetActive(false);
        }
        if (!_isColumnHelpTextureActive)
        {
            SetColumnHelpTextureActive(_isColumnHelpTextureActive);
        }
    }


    


    // Update is called once per frame
    void Update()
    {
        // Top bound 7.2. The state check means the anchor and the TutorialManager report happen
        // once, not on every frame spent past the bound. SetAnchor gets true as its second
        // argument here and false at the bottom.
        if (transform.position.y >= 7.2f && state != State.Anchored)
        {
            SetAnchor(true, true);

            TutorialManager.self.ColumnHasBeenAnchored(columnNumber);

            isArrowActive = isChainActive = false;
        }
        if (transform.position.y <= 0.3f && state != State.Anchored)
        {
            SetAnchor(true, false);

            TutorialManager.self.ColumnHasBeenAnchored(columnNumber);

            isArrowActive = isChainActive = false;

        }

        // Column 0 has no left neighbour, so it gets no direction sprites, chain or arrow.
        if (columnNumber > 0)
        {
            if (isColumnHelpTextureActive)
            {
                // A lower left neighbour selects textureDown. An equal or higher one selects
                // textureUp.
                if (level.columns[columnNumber - 1].transform.position.y < transform.position.y)
                {
                    SetSprite(textureDown);
                }
                else
                {
                    SetSprite(textureUp);
                }
            }

            if (isChainActive || isArrowActive)
            {
                RectTransform chainRect = gTutorialChain.GetComponent<RectTransform>();
                // The chain length is the hypotenuse of gridSize across and the height difference
                // up. For example, a gridSize of 1 and a difference of 1 give about 1.414.
                chainRect.sizeDelta = new Vector2(Mathf.Sqrt(Mathf.Pow(GameLevelRuntime.gridSize, 2.0f) + Mathf.Pow(level.columns[columnNumber].transform.position.y - level.columns[columnNumber - 1].transform.position.y, 2.0f)), chainRect.sizeDelta.y);
                // The angle is asin of height difference over chain length, converted to degrees.
                // With 1 over 1.414 this gives 45.
                chainRect.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Asin((level.columns[columnNumber].transform.position.y - level.columns[columnNumber - 1].transform.position.y) / chainRect.sizeDelta.x) * 180.0f / Mathf.PI);

                if (isArrowActive)
                {
                    // The timer wraps by subtracting 1 when it passes 1, restarting the arrow
                    // sweep.
                    arrowTimer += Time.deltaTime * arrowTimerSpeed;
                    if (arrowTimer > 1.0f)
                    {
                        arrowTimer--;
                    }
                    RectTransform arrowRect = gTutorialArrow.GetComponent<RectTransform>();
                    // The arrow is kept at least 0.8 wide. When it would be shorter, the timer
                    // jumps to 0.8 divided by the chain length, for example 0.4 for a length of 2,
                    // and the width is updated on the next frame.
                    if (chainRect.sizeDelta.x * arrowTimer < 0.8f)
                    {
                        arrowTimer = 0.8f / chainRect.sizeDelta.x;
                    }
                    else
                    {
                        arrowRect.sizeDelta = new Vector2(chainRect.sizeDelta.x * arrowTimer, arrowRect.sizeDelta.y);
                    }
                    arrowRect.localRotation = chainRect.localRotation;
                }
            }
        }

        // Once the flash time has run out, the timer is held at redDuration. The chain and arrow
        // are then repainted every frame, green when the left neighbour is lower and blue
        // otherwise, matching the colours Touched uses for Dropping and Rising.
        redTimer += Time.deltaTime;
        if (redTimer >= redDuration)
        {
            redTimer = redDuration;
            if (columnNumber > 0)
            {
                if (level.columns[columnNumber - 1].transform.position.y < transform.position.y)
                {
                    gTutorialChain.GetComponent<Image>().color = new Color32(133, 207, 65, 255);
                    gTutorialArrow.GetComponent<Image>().color = new Color32(133, 207, 65, 255);
                }
                else
                {
                    gTutorialChain.GetComponent<Image>().color = new Color32(109, 159, 239, 255);
                    gTutorialArrow.GetComponent<Image>().color = new Color32(109, 159, 239, 255);
                }
            }
        }

        // An anchored column has blinking stopped and its Up and Down parts painted dark red each
        // frame. Any other column is painted white each frame.
        if (state == State.Anchored)
        {
            EnableBlinking(false);

            SetSpriteColor(new Color(0.8f, 0.0f, 0.0f, 1.0f));
        }
        else
        {
            SetSpriteColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
        }
    }

    /// <summary>
    /// Clears motion and returns to Waiting without anchoring.
    /// </summary>
    public void Stop()
    {
        state = State.Waiting;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    /// <summary>
    /// Matches children by exact name, so only UpArrows and DownArrows get the sprite.
    /// </summary>
    void SetSprite(Sprite sprite)
    {
        foreach (Transform child in transform)
        {
            if (child.name == "UpArrows" || child.name == "DownArrows")
            {
                child.gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
            }
        }
    }

    /// <summary>
    /// Colours the Up and Down children, the column parts, not the arrow sprites.
    /// </summary>
    void SetSpriteColor(Color color)
    {
        foreach (Transform child in transform)
        {
            if (child.name == "Up" || child.name == "Down")
            {
                child.gameObject.GetComponent<SpriteRenderer>().color = color;
            }
        }
    }

    void SetColumnHelpTextureActive(bool set)
    {
        foreach (Transform child in transform)
        {
            if (child.name == "UpArrows" || child.name == "DownArrows")
            {
                child.gameObject.SetActive(set);
            }
        }
    }

    public void EnableBlinking(bool enable)
    {
        if (enable)
        {
            StartBlinking();
        }
        else
        {
            StopBlinking();
        }
    }

    void StartBlinking()
    {
        // Any running blink is cancelled first, so repeated calls never leave two Invoke chains.
        if (blinking_enabled_)
        {
            StopBlinking();
        }

        blinking_enabled_ = true;
        blinking_period_ = 0.5f;
        blinking_in_red_ = true;
        
        // The first toggle happens at once and schedules the rest.
        Blinking();
    }

    void StopBlinking()
    {
        if (blinking_enabled_)
        {
            CancelInvoke("Blinking");
        }
        blinking_enabled_ = false;
        SetSpriteColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
    }

    /// <summary>
    /// Each call toggles the colour, schedules itself, then shrinks the period by 0.85. The delays
    /// run 0.5, 0.425, about 0.361 and so on.
    /// </summary>
    void Blinking()
    {
        if (blinking_in_red_)
        {
            SetSpriteColor(new Color(0.8f, 0.0f, 0.0f, 1.0f));
            blinking_in_red_ = false;
        }
        else
        {
            SetSpriteColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
            blinking_in_red_ = true;
        }

        Invoke("Blinking", blinking_period_);
        blinking_period_ *= 0.85f;
    }

    public bool StateHasChanged()
    {
        return state_has_changed_;
    }

    /// <summary>
    /// The state is compared before and after the base handling. An unchanged state clears the flag
    /// and starts a 0.4 second red flash on the chain. A changed state sets the chain to blue when
    /// rising or green when dropping.
    /// </summary>
    public override void Touched(GameObject previousColumn)
    {
        State old_state = state;

        base.Touched(previousColumn);

        if (old_state == state)
        {
            state_has_changed_ = false;
            redTimer = 0.0f;
            gTutorialChain.GetComponent<Image>().color = new Color(0.8f, 0.0f, 0.0f, 1.0f);
        }
        else
        {
            state_has_changed_ = true;
            switch (state)
            {
                case State.Rising:
                    gTutorialChain.GetComponent<Image>().color = new Color32(109, 159, 239, 255);
                    break;
                case State.Dropping:
                    gTutorialChain.GetComponent<Image>().color = new Color32(133, 207, 65, 255);
                    break;
            }

        }
    }

    /// <summary>
    /// Applies the three display flags through their setters, so the objects toggle at once. It
    /// also stores the level and index and takes over the old column's parent and transform.
    /// </summary>
    public void Set(GameLevelRuntime level, int columnNumber, GameObject oldColumn, bool activeColumnHelptexture = false, bool activeChain = false, bool activeArrow = false)
    {
        this.isColumnHelpTextureActive = activeColumnHelptexture;
        this.isChainActive = activeChain;
        this.isArrowActive = activeArrow;
        this.level = level;
        this.columnNumber = columnNumber;

        transform.parent = oldColumn.transform.parent;
        transform.position = oldColumn.transform.position;
        transform.rotation = oldColumn.transform.rotation;
        transform.localScale = oldColumn.transform.localScale;
        // Only the first child named Up in the old column is used. Its sprite is copied onto both
        // the Up and Down children of this column.
        foreach (Transform child in oldColumn.transform)
        {
            if (child.name == "Up")
            {
                foreach (Transform child2 in transform)
                {
                    if (child2.name == "Up" || child2.name == "Down")
                    {
                        child2.gameObject.GetComponent<SpriteRenderer>().sprite = child.gameObject.GetComponent<SpriteRenderer>().sprite;
                        child2.gameObject.GetComponent<SpriteRenderer>().sprite = child.gameObject.GetComponent<SpriteRenderer>().sprite;
                    }
                }


                break;
            }
        }

        // The object currently at this index in GameLevelRuntime.self.columns is destroyed, and
        // this column takes its slot.
        Destroy(GameLevelRuntime.self.columns[columnNumber]);
        GameLevelRuntime.self.columns[columnNumber] = this.gameObject;
    }

    public override void ResetToHeight(float height)
    {
        base.ResetToHeight(height);

        EnableBlinking(false);

        SetSpriteColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
    }

    public override void MoveToForeground()
    {
        // Saves the current local z so that MoveToBackground can restore it. This call must
        // therefore come first.
        z_in_tutorial_ = transform.localPosition.z;

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -4.0f);

        RectTransform arrowRect = gTutorialArrow.GetComponent<RectTransform>();
        arrowRect.position = new Vector3(arrowRect.position.x, arrowRect.position.y, transform.position.z - kArrowForegroundZ);
    }

    public override void MoveToBackground()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z_in_tutorial_);

        RectTransform arrowRect = gTutorialArrow.GetComponent<RectTransform>();
        arrowRect.position = new Vector3(arrowRect.position.x, arrowRect.position.y, transform.position.z - kArrowBackgroundZ);

    }
}
