/*
 * Runs the hero's side-scrolling movement as a state machine: each FixedUpdate writes the
 * Rigidbody2D velocity for the current State and moves between Walking, Jumping and Falling, and
 * into the end states Victory and Sleepy. Trigger callbacks collect items and handle death, and
 * death later schedules PostDead. The static self, set in Awake, lets other code call Reset,
 * StopWalk and StartWalk. Start caches either GameLevelRuntime or GEditor, and that cached object
 * decides which column list the level-end check reads. JumpTriggerEnter and JumpTriggerExit set
 * jumpTriggerStay, which Walking reads to start a jump, and SetVelocity ties gravity and falling
 * drift to the walk speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroScript : MonoBehaviour {

	/// <summary>
	/// Holds the instance that last ran Awake; the static helpers do nothing while it is null.
	/// </summary>
	public static HeroScript self;

	/// <summary>
	/// SetVelocity overwrites both values, so the serialized defaults only last until the first
	/// Reset or SetVelocity call.
	/// </summary>
	[SerializeField] float walkVelocity = 1, gravity = 1;

	/// <summary>
	/// Sets the upward speed at the start of a jump; Jumping fades it toward zero with a Lerp.
	/// </summary>
	float jumpImpulseTotal;
	/// <summary>
	/// Sets the horizontal drift while Falling, which SetVelocity makes a third of the walk speed.
	/// </summary>
	float xVelocityFalling;

	public float jumpImpulseBase = 1;
	public float jumpSpeed = 1.5f;
	public float endWalkSpeed = 5;
	/// <summary>
	/// Scales a column's vertical velocity into extra jump impulse; for example base 1, column
	/// velocity.y 2, division 10 and walk 1 give (1 + 0.2) * 1 = 1.2.
	/// </summary>
	public float division = 10;

	bool jumpTriggerStay;
	/// <summary>
	/// Grows by deltaTime * jumpSpeed * walkVelocity each step, and the jump ends once it reaches
	/// 1.5.
	/// </summary>
	float jumpTimer;

	/// <summary>
	/// Added to a column's position in MoveToColumn to place the hero pivot on top of that column.
	/// </summary>
	public static Vector3 PIVOT_COLUMN_OFFSET = new Vector3 (.5f, .81f, -1);

	public int collectedCoins;
	public int collectedFireOfGod;
	public GameObject gUIEndOfLevel;
	public GameObject gUIDeadAnimation;
	public GameObject gFeetParticles;
	public State state;

	void Awake()
	{
		self = this;

	}
	void Start(){
		
		GetComponent<Animator> ().Play ("character_walk", 0, 0f);

		// Caches these once, and either may be null; FixedUpdate checks gameLevelRuntime first, so
		// a runtime level takes priority over the editor.
		gameLevelRuntime = GameLevelRuntime.self;
		editor = GEditor.self;
	}


	/// <summary>
	/// Clears counters and picked-up items, resets the speeds and re-enables the colliders that
	/// death turned off; it leaves state unchanged.
	/// </summary>
	public static void Reset(float walkSpeed){
		if (self != null) {
			self.collectedCoins = 0;
			self.collectedFireOfGod = 0;
			self.levelItem = null;
			self.activeItem = null;
			self.SetVelocity(walkSpeed);
			self.EnableColliders ();
		}
	}

	public bool hasReachedEndOfLevel(){
		// Counts both end states as having reached the end, whether or not the level item was
		// collected.
		return state == State.Sleepy || state == State.Victory;
	}
	public bool isDead(){
		return state == State.Dead;
	}
	/// <summary>
	/// Reads only the state and does no ground raycast.
	/// </summary>
	public bool isOnFloor(){
		return state == State.Walking;
	}

	public bool isFalling(){
		return state == State.Falling;
	}


	void FixedUpdate(){

		switch(state){
		case State.Stop:
			// Zeroing the velocity on every physics step keeps gravity and collisions from moving
			// a stopped hero.
			GetComponent<Rigidbody2D>().velocity =  Vector2.zero;
			break;
		case State.Walking:
			
			if(IsGrounded()){
				

				if(jumpTriggerStay){

					state = State.Jumping;
					jumpTimer = 0;
					// The grounded ray finds a column here, so the impulse is set as for a step-up jump.
					jumpImpulseTotal = (jumpImpulseBase + IsGroundedRay().collider.GetComponent<Rigidbody2D>().velocity.y / division) * walkVelocity;
					
					GetComponent<Animator>().Play("character_jump",0,0f);
					
					// The jump sound depends only on whether the first card is working.
					if(CardManager.self != null && CardManager.self.cards[0].state_in_game_ == Card.StateInGame.kWorking){
						SoundManager.PlayFX(SoundManager.SFX.Jumper,false,1f);

					}else{
						SoundManager.PlayFX(SoundManager.SFX.Jump,false,1f);
					}


				}else{

					
					// A horizontal speed under 80% of walkVelocity means something blocks the
					// hero, so a 0.1-long ray just ahead of the feet probes for a column.
					if(GetComponent<Rigidbody2D>().velocity.x < walkVelocity * .8f){

						RaycastHit2D hit1 = Physics2D.Raycast(transform.position + Vector3.right * .5f + Vector3.down * (.8f), Vector2.down, .1f);
						Debug.DrawLine(transform.position + Vector3.right * .5f + Vector3.down * (.8f),  transform.position + Vector3.right * .5f + Vector3.down * (.8f) + Vector3.down * .1f, Color.red);
						if(hit1.collider != null && hit1.collider.tag == "Column"){
							// For a column within 0.6 ahead, its height relative to the hero picks
							// one of three cases: below -0.85 the hero drops, above -0.6 it jumps,
							// and in between (for example -0.7) the hero snaps onto the column at
							// y + 0.83 and steps forward.
							if(hit1.collider.transform.position.x - this.transform.position.x < .6f){
							if(hit1.collider.transform.position.y - this.transform.position.y < -0.85f){
								//caída
								GetComponent<Rigidbody2D>().velocity = Vector2.right * walkVelocity + Vector2.down * gravity;	

							}else if(hit1.collider.transform.position.y - this.transform.position.y > -0.6f){
								//salto

								GetComponent<Rigidbody2D>().velocity = Vector2.right * walkVelocity + Vector2.down * gravity;
								state = State.Jumping;
								jumpTimer = 0f;


								// Re-casts the feet ray. Only a hit whose name is Column adds that
								// column's vertical speed scaled by walkVelocity; otherwise the
								// impulse is jumpImpulseBase with no walkVelocity factor.
								hit1 = IsGroundedRay();

								if(hit1.collider.name == "Column"){
									jumpImpulseTotal = (jumpImpulseBase + hit1.collider.GetComponent<Rigidbody2D>().velocity.y / division) * walkVelocity;
								}else{
									jumpImpulseTotal = jumpImpulseBase;
								}

								GetComponent<Animator>().Play("character_jump",0,0f);
								if(CardManager.self != null && CardManager.self.cards[0].state_in_game_ == Card.StateInGame.kWorking){
									SoundManager.PlayFX(SoundManager.SFX.Jumper,false,1f);

								}else{
									SoundManager.PlayFX(SoundManager.SFX.Jump,false,1f);
								}

							}else{
								//pared
								transform.position = new Vector3(transform.position.x + walkVelocity * Time.deltaTime,hit1.collider.transform.position.y + 0.83f, transform.position.z);
								// After the snap, the velocity has no downward part, so the hero
								// stays at the new height for this step.
								GetComponent<Rigidbody2D>().velocity = Vector2.right * walkVelocity;
							}
						}else{
							// With no column ahead, walking keeps a downward part so the hero
							// stays pressed to the ground.
							GetComponent<Rigidbody2D>().velocity = Vector2.right * walkVelocity + Vector2.down * gravity;
						}
						}

					}else{
						GetComponent<Rigidbody2D>().velocity = Vector2.right * walkVelocity + Vector2.down * gravity;
					}





				}

				// In a runtime level, victory comes once x passes the column eight from the end,
				// so the level needs at least eight columns.
				if(gameLevelRuntime != null){
					if(transform.position.x > gameLevelRuntime.columns[gameLevelRuntime.columnsLength - 8].transform.position.x){
						GetComponent<Animator>().CrossFade("character_celebration_1",0);
						state = State.Victory;
						GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						gameLevelRuntime.LevelCompleted();
					}
				}else if(editor != null){
					// In the editor, the hero stops 4.72 left of the last column and x is clamped
					// to that mark; a collected levelItem gives Victory, otherwise Sleepy.
					if(transform.position.x > (editor.columns[editor.columnsLength - 1].transform.position.x - 4.72f)){
						if(levelItem != null){
							GetComponent<Animator>().CrossFade("character_celebration_1",0);
							state = HeroScript.State.Victory;
						}else{
							GetComponent<Animator>().CrossFade("character_sleep_1",0);
							state = HeroScript.State.Sleepy;
						}

						GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						transform.position = new Vector3(editor.columns[editor.columnsLength - 1].transform.position.x - 4.72f, transform.position.y, transform.position.z);
					}
				}

			}else{
				// Leaving the ground switches to Falling only once the vertical velocity is
				// negative; until then the walk velocity plus gravity is applied.
				if(GetComponent<Rigidbody2D>().velocity.y < 0){
					state = HeroScript.State.Falling;
					GetComponent<Animator>().Play("character_fall_1",0,0f);
				}

				GetComponent<Rigidbody2D>().velocity = Vector2.down * gravity + Vector2.right * walkVelocity;
			}
			break;
		case State.Jumping:

			if(jumpTimer < 1.5f){
				//detectar caída
				RaycastHit2D hit1 = Physics2D.Raycast(transform.position + Vector3.right * .5f + Vector3.down * (.8f), Vector2.down, 7f);
				Debug.DrawLine(transform.position + Vector3.right * .5f + Vector3.down * (.8f),  transform.position + Vector3.right * .5f + Vector3.down * (.8f) + Vector3.down * 7f, Color.red);
				if(hit1 && hit1.collider.name == "Column"){

					if(hit1.collider.transform.position.x > transform.position.x ){

						if(transform.position.y - hit1.collider.transform.position.y > 0.86f){
							state = State.Falling;
							GetComponent<Animator>().Play("character_fall_1",0,0f);
							break;
						}
					}
				}

				// Lerp toward zero over jumpTimer / 3 while the jump ends at 1.5, so the upward
				// term only falls to half. With impulse 2 it gives 1.5 at timer 0.75 and 1.0 at
				// timer 1.5, with gravity subtracted.
				jumpTimer += Time.deltaTime * jumpSpeed * walkVelocity;
				Vector3 finalVector = Vector3.down * gravity + Vector3.right * walkVelocity;
				finalVector += Vector3.Lerp (Vector3.up * jumpImpulseTotal, Vector3.zero, jumpTimer / 3);
				GetComponent<Rigidbody2D>().velocity = finalVector;
			}else{
				
				state = HeroScript.State.Falling;
				GetComponent<Animator>().Play("character_fall_1",0,0f);
			}
			break;
		case State.Falling:

			// Landing drops the vertical velocity and restores the full walk speed.
			if(IsGrounded()){
				SoundManager.PlayFX(SoundManager.SFX.Landing,false,1f);
				state = State.Walking;
				GetComponent<Animator>().Play("character_walk",0,0f);
				GetComponent<Rigidbody2D>().velocity = Vector2.right * walkVelocity;
			}else{
				GetComponent<Rigidbody2D>().velocity = Vector2.down * gravity + Vector2.right * xVelocityFalling;
			}
			break;
		case State.Dead:
			// Adds 0.05 downward on every physics step, so the dead hero keeps speeding up.
			GetComponent<Rigidbody2D>().velocity += Vector2.down * 0.05f;
			break;
		case State.EndWalk:

			// Reads gameLevelRuntime directly, so this state expects a runtime level; it stops at
			// the same 4.72 mark used in the editor.
			if(transform.position.x > (gameLevelRuntime.columns[gameLevelRuntime.columnsLength - 1].transform.position.x - 4.72f)){
				// Victory also counts a level item already recorded in saved progress.
				if(levelItem != null || GameProgress.self.GetHasLevelItem()){
					GetComponent<Animator>().CrossFade("character_celebration_1",0);
					state = HeroScript.State.Victory;
				}else{
					GetComponent<Animator>().CrossFade("character_sleep_1",0);
					state = HeroScript.State.Sleepy;
				}

				GetComponent<Rigidbody2D>().velocity = Vector2.zero;


				transform.position = new Vector3(gameLevelRuntime.columns[gameLevelRuntime.columnsLength - 1].transform.position.x - 4.72f, transform.position.y, transform.position.z);

			}else{
				// Below half speed the hero is blocked, so it is moved forward and lifted 0.03 to
				// climb over the obstacle.
				if(GetComponent<Rigidbody2D>().velocity.x < walkVelocity / 2){
					transform.position = new Vector3(transform.position.x + walkVelocity * Time.deltaTime,transform.position.y + 0.03f, transform.position.z);
					Debug.Log("choca");
				}


				GetComponent<Rigidbody2D>().velocity = Vector2.right * endWalkSpeed;
			}
			break;
		}
	}

	public void OnEndAnimationSartCelebration(){

	}

	public void OnEndAnimationCompleted(){

	}

	/// <summary>
	/// FixedUpdate has no case for Victory or Sleepy, so the velocity is left as set when either
	/// state was entered.
	/// </summary>
	public enum State{
		Stop,
			Walking,
			Jumping,
			Falling,
			Dead,
			EndWalk,
			Victory,
			Sleepy
		}
	
	public static void StopWalk(){
		if (self != null) {
			self.state = State.Stop;
			// Disabling the Animator freezes the current pose; StartWalk re-enables it and
			// restarts the walk clip.
			self.GetComponent<Animator> ().enabled = false;

		}
	}

	public static void StartWalk(){
		if (self != null) {
			self.state = State.Walking;
			self.GetComponent<Animator>().enabled = true;
			self.GetComponent<Animator>().Play("character_walk",0,0f);
		}
	}

	/// <summary>
	/// Places the hero on a column and stops it, so StartWalk or UnFreeze is needed to move again.
	/// </summary>
	public void MoveToColumn(int columnIndex){
		if (gameLevelRuntime != null) {
			transform.position = gameLevelRuntime.columns [columnIndex].transform.position + PIVOT_COLUMN_OFFSET;
		} else if (GEditor.self != null) {
			transform.position = GEditor.self.columns [columnIndex].transform.position + PIVOT_COLUMN_OFFSET;
		}

		HeroScript.StopWalk();

	}

	public void Freeze(){
		state = HeroScript.State.Stop;
		GetComponent<Animator> ().enabled = false;
	}

	public void UnFreeze(){
		state = HeroScript.State.Walking;
		GetComponent<Animator>().Play("character_walk",0,0f);
		GetComponent<Animator> ().enabled = true;
	}

	void OnTriggerEnter2D(Collider2D collider){

		// Returning early while Dead stops a second death or further pickups.
		if (state == State.Dead) {
			return;
		}

		switch(collider.name){
		case "Item":
				switch(collider.GetComponent<Item>().type){
				case Item.Types.Coin1:
					collectedCoins++;
					HUD.self.coinsCounter.text = ""+collectedCoins;
					if(gameLevelRuntime != null) gameLevelRuntime.CollectedCoin();
					break;
				case Item.Types.FireOfGod:
					// A FireOfGod that is already taken adds no count, but Activate below still
					// runs for it.
					if(!collider.GetComponent<Item>().isTaken){
						collectedFireOfGod ++;
						HUD.self.fireOfGodCounter.text = ""+collectedFireOfGod;
					}
					break;
			    case Item.Types.Star:
		        	// Stored so the end-of-level checks choose Victory over Sleepy.
		        	levelItem = collider.gameObject;
			        break;
				case Item.Types.CheckPoint:
					if(gameLevelRuntime != null) gameLevelRuntime.GotCheckPoint(collider.gameObject);
					break;

				
				}
			// Runs for every Item type, after the counters above are updated.
			collider.GetComponent<Item>().Activate(this);

				

            break;
        case "DeadLeft":
        case "DeadRight":
		case "DeadTop":
				//GAMEANALYTICS
			if(!Application.isEditor){
				GameProgress.LevelData levelData = GameProgress.GetLevelData(GameProgress.self.currentLevel);
				int godfire = levelData.godfire.Length;
				for(int i=0; i<levelData.godfire.Length; i++){
					if(levelData.godfire[i]){
						godfire--;
					}
				}
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, levelData.name, levelData.completed.ToString(), levelData.item.ToString(), godfire);
			}
			//GAMEANALYTICS

			gUIDeadAnimation.SetActive (true);
			// Colliders go off before the state changes so no more triggers fire during the death
			// animation. The camera is set to End, and the hero moves 5 units in front of it.
			DisableColliders ();
			state = State.Dead;
			TutorialManager.self.HeroHasBeenDead();

			GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			Camera.main.GetComponent<CameraRuntime> ().state = CameraRuntime.State.End;
			transform.position = Camera.main.transform.position + Vector3.forward * 5;
			GetComponent<Animator>().Play("character_dead",0,0f);
			SoundManager.SetMusicVolume(0,0);
			SoundManager.PlayFX(SoundManager.SFX.Dead,false,1f);
			// PostDead runs 3 seconds later.
			Invoke("PostDead", 3);
		
            break;
        }
    }

    void PostDead() {
		gUIDeadAnimation.SetActive (false);
        EnableColliders();
		GetComponent<BoxCollider2D> ().enabled = true;
		// Reports the death to the level only when the tutorial manager does not allow a respawn.
		if (!TutorialManager.self.HeroCanBeRespawned ()) {
			gameLevelRuntime.HeroHasDead ();
		}
    }

	/// <summary>
	/// Reaches the object's own collider and those of its direct children; foreach over a Transform
	/// does not descend to grandchildren.
	/// </summary>
	void DisableColliders(){
		GetComponent<Collider2D> ().enabled = false;

		foreach(Transform t in transform){
			if(t.GetComponent<Collider2D>() != null){
				t.GetComponent<Collider2D>().enabled = false;
			}
		}
	}

	void EnableColliders(){
		GetComponent<Collider2D> ().enabled = true;

		foreach(Transform t in transform){
			if(t.GetComponent<Collider2D>() != null){
				t.GetComponent<Collider2D>().enabled = true;
			}
		}
	}

    public void SetVelocity(float velocity) {
		walkVelocity = velocity;
		// For example, velocity 3 gives a falling drift of 1 and gravity 6.
		xVelocityFalling = velocity / 3f;
		gravity = velocity * 2f;
    }

	bool IsGrounded(){
		// Casts a horizontal ray 0.57 long, starting 0.15 left of and 0.87 below the pivot, and
		// tests the first hit's name rather than its tag.
		RaycastHit2D hit = Physics2D.Raycast(transform.position + Vector3.left * .15f + Vector3.down * (.87f), Vector2.right, .57f);
		Debug.DrawLine(transform.position + Vector3.left * .15f + Vector3.down * (.87f),  transform.position + Vector3.left * .15f + Vector3.down * (.87f) + Vector3.right * .57f);
			
		if(hit.collider != null && hit.collider.name == "Column"){
			return true;
		}

		return false;

    }

	/// <summary>
	/// Uses the same ray as IsGrounded but returns the hit; when nothing is hit, its collider is
	/// null.
	/// </summary>
	RaycastHit2D IsGroundedRay(){
		RaycastHit2D hit = Physics2D.Raycast(transform.position + Vector3.left * .15f + Vector3.down * (.87f), Vector2.right, .57f);
		Debug.DrawLine(transform.position + Vector3.left * .15f + Vector3.down * (.87f),  transform.position + Vector3.left * .15f + Vector3.down * (.87f) + Vector3.right * .57f, Color.blue);
		return hit;
	}

	public void JumpTriggerEnter(Collider2D collider){
		// Matches by object name, like IsGrounded, while the blocked-walk probe matches by tag.
		if (collider.name == "Column") {
			jumpTriggerStay = true;
		}
	}

	public void JumpTriggerExit(Collider2D collider){
		if (collider.name == "Column") {
			jumpTriggerStay = false;
		}
	}

	/// <summary>
	/// Moves the hero in front of all others objects.
	/// Used in the checkpoint tutorial.
	/// </summary>
	protected const float kForegroundZ = -6.0f;
	/// <summary>
	/// Set by MoveToForeground; if MoveToBackground runs first, z becomes 0.
	/// </summary>
	protected float z_in_tutorial_;
	public void MoveToForeground()
	{
		// Remember the current z, to put it back when the hero is to move to the background
		z_in_tutorial_ = transform.localPosition.z;

		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, kForegroundZ);

	}
	public void MoveToBackground()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z_in_tutorial_);
	}

	public void AnimFootStep () {

		// Random.Range with ints excludes the upper bound, so this picks 1 to 4 with equal chance.
		switch(Random.Range (0, 4) + 1){
		case 1:
			SoundManager.PlayFX(SoundManager.SFX.Footstep01,false,1f);
			break;
		case 2:
			SoundManager.PlayFX(SoundManager.SFX.Footstep02,false,1f);
			break;
		case 3:
			SoundManager.PlayFX(SoundManager.SFX.Footstep03,false,1f);
			break;
		case 4:
			SoundManager.PlayFX(SoundManager.SFX.Footstep04,false,1f);
			break;
		}

	}


	/// <summary>
	/// Filled in Start; null when that scene object does not exist.
	/// </summary>
	GameLevelRuntime gameLevelRuntime;
	GEditor editor;

	/// <summary>
	/// Set when a Star is picked up and cleared by Reset.
	/// </summary>
	public GameObject levelItem;
	public GameObject activeItem;
}
