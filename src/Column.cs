/*
 * Controls one level column that moves only vertically and stops at two heights. Fixed columns
 * never move. Movable ones start Waiting and, when Touched by a neighbour, rise or drop at the
 * camera's scroll speed. Each frame Update anchors a column that reaches y 7.2 or 0.3, snapping it
 * there and stopping its rigidbody. In the editor, a column moved back between those heights is
 * unanchored again. LevelTo/EndLevelling and Unblocking/EndUnblocking are used in pairs: the first
 * call of each pair sets a velocity that brings the column to the camera's height in the given
 * time, and the second stops it and makes it Waiting. SetTexture and SetTextureRandom pick the
 * sprite sheet, which also decides whether the column is Fixed or movable.
 */
using UnityEngine;

public class Column : MonoBehaviour
{
	public enum State : int {Fixed=0, Waiting, Rising, Dropping, Anchored, AutoRising, AutoDropping};

	public enum Materials : int {kMadera=0, kAdobe, kCaliza, kGranito };

	public static string[] textureFiles = new string[]{
		"tutorial",
		"sumer", 
		"palenque",
		"egypt",
		"egypt_temple"
	};

	/// <summary>
	/// Sprite indices below this are fixed designs; indices from it upward are movable columns.
	/// </summary>
	public const						int textureFirstMovable = 12;

	public State state;
	/// <summary>
	/// Indexed by a fixed sprite index to choose the Down sprite, so it needs one entry for each
	/// index below textureFirstMovable; it has 12.
	/// </summary>
	public static int[] UpDownSpriteRelation = new int[]{ 5, 2, 1, 4, 3, 0, 7, 6, 9, 8, 11, 10 };	// which up sprite corresponds to which down sprite

	// ACCESSORS

	public bool isFixed()
	{
		return state == State.Fixed;
	}
	public bool isRising()
	{
		return state == State.Rising;
	}
	public bool isDropping()
	{
		return state == State.Dropping;
	}
	public bool isWaiting()
	{
		return state == State.Waiting;
	}
	public bool isAnchored()
	{
		return state == State.Anchored;
	}

	void Start()
	{
		name = "Column";
	}

	void Update()
	{
		// Once anchored, a column is not re-anchored each frame because of the state check.
		if(transform.position.y >= 7.2f)
		{
			// anchor this column
			if(state != State.Anchored)
			{
				SetAnchor(true,true);
			}
		}
		else if(transform.position.y <= 0.3f)
		{
			// anchor this column
			if(state != State.Anchored)
			{
				SetAnchor(true,false);
			}
		}
		else
		{
			// Unanchoring only happens in the editor, so in play an anchored column stays blocked
			// until EndUnblocking.
			if(GEditor.self)
			{
				// unblock
				if(state == State.Anchored)
				{
					SetAnchor(false,true);
				}
			}
		}
	}

	/// <summary>
	/// Anchoring plays the blocking sound, zeroes velocity, and snaps to the exact limit; in the
	/// editor, Up and Down children are tinted red while anchored and white again when released.
	/// </summary>
	protected void SetAnchor(bool active, bool on_top)
	{
		if(active)
		{
			SoundManager.PlayFX(SoundManager.SFX.ColumnBlocking, false, 1.0f );
			state = State.Anchored;
			this.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			if(on_top)
			{
				this.transform.position = new Vector3(transform.position.x,7.2f,transform.position.z);
			}
			else
			{
				this.transform.position = new Vector3(transform.position.x,0.3f,transform.position.z);
			}

			if(GEditor.self)
			{
				foreach (Transform child in this.transform)
				{
					if(child.name == "Up" || child.name == "Down")
					{
						child.GetComponent<SpriteRenderer>().color = new Color(1.0f,0.0f,0.0f,1.0f);
					}
				}
			}
		}
		else
		{
			state = State.Waiting;
			
			if(GEditor.self)
			{
				foreach (Transform child in this.transform)
				{
					if(child.name == "Up" || child.name == "Down")
					{
						child.GetComponent<SpriteRenderer>().color = new Color(1.0f,1.0f,1.0f,1.0f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fixed, Waiting and Anchored count as leveled; Rising and Dropping do not.
	/// </summary>
	public bool IsLeveled()
	{
		if(state == State.Fixed || state == State.Waiting || state == State.Anchored)
		{
			return true;
		}
		return false;

	}


	/// <summary>
	/// Only Waiting, Rising and Dropping columns react, and a frozen column ignores touches. A
	/// neighbour lower than this column makes it drop; an equal or higher one makes it rise, with
	/// speed taken from the main camera's CameraRuntime.velocity.
	/// </summary>
	public virtual void Touched(GameObject previousColumn)
	{
		if(!isFreezed)
		{
			switch (state)
			{
			case State.Waiting:
			case State.Rising:
			case State.Dropping:
				{
					if (previousColumn.transform.position.y < transform.position.y)
					{
						gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.down * Camera.main.GetComponent<CameraRuntime>().velocity;
						state = State.Dropping;
					}
					else
					{
						gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.up * Camera.main.GetComponent<CameraRuntime>().velocity;
						state = State.Rising;
					}
				}
				break;
			}
		}
	}
	
	// TEXTURE
	
	public void SetTexture(int fileIndex, int spriteIndex)
	{
		object[] sprites = Resources.LoadAll("columns/col_"+textureFiles[fileIndex]);			
		sprites = MyTools.CleanSpriteArray(sprites);
				
		// An index past the sheet's end falls back to the first movable sprite.
		if(spriteIndex >= sprites.Length)
		{
			Debug.LogWarning("[Column] La textura de la columna no existe, te pongo la primera.");
			spriteIndex = textureFirstMovable;
		}
		
		textureFileIndex = fileIndex;
		textureSpriteIndex = spriteIndex;
		

		// static design:
		// textures 0..textureFirstMovable are fixed designs. 
		// textures actionable are those for the level design randomly dealt on specific tiles, instead of set manually.
		if (spriteIndex < textureFirstMovable)
		{			
			foreach (Transform child in this.transform)
			{
				if (child.gameObject.name == "Up") child.gameObject.GetComponent<SpriteRenderer>().sprite = sprites[spriteIndex] as Sprite;
				if (child.gameObject.name == "Down") child.gameObject.GetComponent<SpriteRenderer>().sprite = sprites[UpDownSpriteRelation[spriteIndex]] as Sprite;
			}
			
			this.state = State.Fixed;
			this.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;

		}
		else
		{
			// dynamic design:
			foreach (Transform child in this.transform)
			{
				if(child.gameObject.name == "Up" || child.gameObject.name == "Down")
					child.gameObject.GetComponent<SpriteRenderer>().sprite = sprites[spriteIndex] as Sprite;
			}

			this.state = State.Waiting;
			this.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
		}
	}

	object[] LoadSprites( int fileIndex )
	{
		object[] sprites = Resources.LoadAll("columns/col_"+textureFiles[fileIndex]);
		
		sprites = MyTools.CleanSpriteArray(sprites);
		
		return sprites;
	}
	
	public void SetTextureRandom( int fileIndex )
	{
		object[] sprites = Resources.LoadAll("columns/col_"+textureFiles[fileIndex]);
		
		sprites = MyTools.CleanSpriteArray(sprites);
		
		// Picks only from movable sprites, capped at the sheet's last one as Random.value can be 1;
		// a sheet with no more than textureFirstMovable sprites so gives a fixed one.
		int randomsprite = System.Math.Min(textureFirstMovable + (int)(Random.value * (sprites.Length - textureFirstMovable)), sprites.Length - 1);
		
		// apply sprites
		foreach (Transform child in this.transform)
		{
			if(child.gameObject.name == "Up" || child.gameObject.name == "Down")
				child.gameObject.GetComponent<SpriteRenderer>().sprite = sprites[randomsprite] as Sprite;
		}
		
		textureFileIndex = fileIndex;
		textureSpriteIndex = randomsprite;
		
		if(randomsprite < textureFirstMovable)
		{
			state = State.Fixed;
		}
		else
		{
			state = State.Waiting;
		}
	}

	/// <summary>
	/// While true, Touched does nothing; Freeze also zeroes velocity, and UnFreeze restores it from
	/// the state.
	/// </summary>
	bool isFreezed;

	public void Freeze()
	{
		// freeze position
		this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		isFreezed = true;

	}

	public void UnFreeze()
	{
		// unfreeze position
		switch (state)
		{
		case State.Rising:
		{
			this.GetComponent<Rigidbody2D>().velocity = Vector2.up * Camera.main.GetComponent<CameraRuntime>().velocity;
			break;
		}
		case State.Dropping:
		{
			this.GetComponent<Rigidbody2D>().velocity = Vector2.down * Camera.main.GetComponent<CameraRuntime>().velocity;
			break;
		}
		}
		isFreezed = false;
	}

	/// <summary>
	/// Velocity is distance over time, so the column meets the camera's y after duration: camera y
	/// 3.6, column y 1.6 and duration 0.5 give 4 units per second upward. Fixed and anchored
	/// columns are skipped.
	/// </summary>
	public void LevelTo(float duration)
	{
		if(isFixed()) return;
		if(isAnchored()) return;
				
		Debug.Log("state = " + state);
		float distanceToLevel = Camera.main.transform.position.y - transform.position.y;
		
		float speed = distanceToLevel / duration;
		
		this.GetComponent<Rigidbody2D>().velocity = new Vector3(0.0f,speed,0.0f);
	}

	public void EndLevelling()
	{
		if(isFixed()) return;
        if(isAnchored()) return;
        
        state = State.Waiting;
		this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	/// <summary>
	/// Returns whether the column was anchored and so started moving; it stays Anchored, which
	/// keeps Update from re-anchoring it, until EndUnblocking.
	/// </summary>
	public bool Unblocking(float duration)
	{
		if(isAnchored())
		{
			Debug.Log("state = " + state);
			float distanceToLevel = Camera.main.transform.position.y - transform.position.y;
			
			float speed = distanceToLevel / duration;
			
			this.GetComponent<Rigidbody2D>().velocity = new Vector3(0.0f,speed,0.0f);
			return true;
		}
		
		return false;
	}
	
	public void EndUnblocking()
	{
		if(isAnchored())
		{
			state = State.Waiting;
			this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}

	int textureFileIndex;

	public int GetTextureFileIndex()
	{
		return textureFileIndex;
	}

	int textureSpriteIndex;

	public int GetTextureSpriteIndex()
	{
		return textureSpriteIndex;
	}

	/// <summary>
	/// Fixed columns keep their state; any other column becomes Waiting at the new height.
	/// </summary>
	public virtual void ResetToHeight(float height)
	{
		this.transform.position = new Vector3(this.transform.position.x, height, this.transform.position.z);
		if(state != State.Fixed) state = State.Waiting;
		this.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	protected const float kForegroundZ = -4.0f;
	protected float z_in_tutorial_;
	/// <summary>
	/// Stores the current local z so MoveToBackground can restore it; calling MoveToBackground
	/// first would restore the field's default of 0.
	/// </summary>
	public virtual void MoveToForeground() 
	{ 
		this.z_in_tutorial_ = this.transform.localPosition.z;
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, Column.kForegroundZ); 
	}

	public virtual void MoveToBackground() 
	{
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.z_in_tutorial_); 
	}
	
}
