/*
 * Shows one collectible item. Its type picks a run of sprites from the loaded "items" set:
 * spriteIndex gives the first sprite and spriteFrames the number of extra frames, which Update
 * cycles through. Setting type goes through SetItemType, which loads the sprites itself if Start
 * has not run yet. When the hero touches an item, HeroScript updates its counters and then calls
 * Activate, which plays effects and usually hides the item; isTaken only dims it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour {

    public enum Types{
		None = -1,
	    CheckPoint,
        FireOfGod,
        Star,
        Coin1,
		Skull,
		Hero,
		LastElement
    }

	/// <summary>
	/// Assigning the field directly skips the range check and sprite update that the type setter
	/// does.
	/// </summary>
	public Types _type = Types.None;

	public int positionInColumns;

	public bool isBetweenColumns;

	public GameObject fxCollectBlue,fxCollectYellow;

	public Types type{
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            SetItemType(value);
        }
    }

    int currentFrame;
    float timer;

    public float animVelocity = 0.15f;

    object[] sprites;

    /// <summary>
    /// Indexed by Types value. For Coin1 (3), the start is sprite 1 with 1 extra frame, so it shows
    /// sprites 1 and 2; CheckPoint (0) has no extra frames and stays still.
    /// </summary>
    public static int[] spriteIndex = new int[] {
        0,
        3,
        8,
        1,
		5
    };

    public static int[] spriteFrames = new int[] {
        0,
        1,
        1,
        1,
        2
    };

    Types beforeType;
    bool _isTaken;
    public bool isTaken
    {
        get
        {
            return _isTaken;
        }
        set
        {
            _isTaken = value;
            if (value)
            {
                // Taken items show at 0.6 alpha.
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.6f);
            }
            else
            {
                GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
    }

    GameObject[] levelerColumns;

    void Start()
    {
        // The sprites load only once, because SetItemType and SetItemTypeBySprite can call Start
        // before Unity does.
        if (sprites == null)
        {
			sprites = Resources.LoadAll ("items");
			sprites = MyTools.CleanSpriteArray(sprites);
        }
    }

	void OnDestroy(){
	}

    void Update()
    {
        if (_type != Types.None && spriteFrames[(int)_type] > 0)
        {

            timer += Time.deltaTime;
            if (timer > animVelocity)
            {

                // Subtracting keeps the leftover time, so the frame rate stays steady; a timer of
                // 0.17 with animVelocity 0.15 carries 0.02.
                timer -= animVelocity;
                currentFrame++;
                // The frame wraps after spriteFrames, so a type shows spriteFrames + 1 frames.
                if (currentFrame > spriteFrames[(int)_type])
                {
                    currentFrame = 0;
                }
                GetComponent<SpriteRenderer>().sprite = sprites[spriteIndex[(int)_type] + currentFrame] as Sprite;
            }
        }
    }

    public void SetItemType(Types desiredType)
    {
		// Types outside the tables, such as None or LastElement, become Coin1.
		if ((int)desiredType < 0 || (int)desiredType >= spriteFrames.Length) {
			Debug.LogError("El item no existe, te pongo un coin1 (!!HAY QUE METER LOS ITEMS QUE FALTAN!! )");
			desiredType = Types.Coin1;
		}

		_type = desiredType;

        currentFrame = 0;
        timer = 0;

        if (sprites == null)
        {
            Start();
        }

        // Every type change restarts at the first frame and re-enables the renderer.
        GetComponent<SpriteRenderer>().sprite = sprites[spriteIndex[(int)_type]] as Sprite;

        GetComponent<SpriteRenderer>().enabled = true;
    }

    public void SetItemTypeBySprite(Sprite sprite)
    {
        Start();
        for (int i = 0; i < spriteIndex.Length; i++)
        {
            // Compares only each type's first sprite; if none matches, the type stays unchanged.
            if (sprites[spriteIndex[i]] as Sprite == sprite)
            {
                SetItemType((Types)i);
                break;
            }
        }
    }

    float itemActiveTimer;

    public void Activate(HeroScript heroScript)
    {
        switch (_type)
        {
            case Types.FireOfGod:
                // A FireOfGod whose renderer is disabled plays no effect and stays active.
                if (GetComponent<SpriteRenderer>().enabled)
                {
					SoundManager.PlayFX(SoundManager.SFX.Fog, false, 1f);
					Instantiate (fxCollectBlue, this.transform.position, Quaternion.identity);
					gameObject.SetActive (false);
                }
                break;
            case Types.Coin1:
                
				Instantiate (fxCollectYellow, this.transform.position, Quaternion.identity);
				gameObject.SetActive (false);
                break;

            case Types.Star:
				SoundManager.PlayFX(SoundManager.SFX.LevelStar,false,1f);
				Instantiate (fxCollectYellow, this.transform.position, Quaternion.identity);
                // Puts the star's own sprite on the HUD progress-bar point.
                HUD.self.progressBarPoint.GetComponent<Image>().sprite = sprites[spriteIndex[(int)_type]] as Sprite;
                gameObject.SetActive (false);
                break;

            case Types.CheckPoint:
				// A checkpoint stays active, unlike the other collected types.
				SoundManager.PlayFX(SoundManager.SFX.CheckPoint,false,1f);
				Transform t = this.transform.FindChild("CheckPointSign");
				if(t!=null){
					t.GetComponent<UICheckPointSign>().OnTriggerEnter();
				}else{
					Debug.Log("CPNull");
				}
                break;


        }
        
    }

	void OnTriggerExit2D(Collider2D coll){
		if (HeroScript.self.state == HeroScript.State.Dead) {
			return;
		}

		// Once the hero leaves a FireOfGod, its circle collider turns off so it cannot trigger
		// again.
		if (coll.name == "Hero" && type == Types.FireOfGod) {
			GetComponent<CircleCollider2D>().enabled = false;
		}
	}

	public bool IsLevelItem(){
		if (type == Types.Star) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the same foreground and background swap as the hero, with its own saved z.
	/// </summary>
	protected const float kForegroundZ = -6.0f;
	protected float z_in_tutorial_;
	/// <summary>
	/// Moves the item in front of all others objects.
	/// Used in the checkpoint tutorial.
	/// </summary>
	public void MoveToForeground()
	{
		// Remember the current z, to put it back when the item is to move to the background
		z_in_tutorial_ = transform.localPosition.z;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, kForegroundZ);
	}
	public void MoveToBackground()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z_in_tutorial_);
	}


}
