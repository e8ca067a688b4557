/*
 * Drives the camera's horizontal scroll through a small state machine and clamps it so it never
 * passes a point 4.72 units left of the level's last column. The level's columns come from either
 * GameLevelRuntime or GEditor, whichever singleton exists when Start runs. Each frame, Update
 * first handles the debug key, then advances the state. It then records the x moved this frame and
 * finally adds any shake offset. Other scripts reach the single instance through the static self
 * field, which is set in Awake. Through it they can stop or start scrolling, freeze the camera,
 * shake it, or jump it to an x position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraRuntime : MonoBehaviour
{
    /// <summary>
    /// Start waits for the hero to reach START_SCROLL_POSITION, Move scrolls right at velocity, End
    /// holds still after the clamp is hit, and Stop is never left by Update itself.
    /// </summary>
    public enum State {Stop, Start, Move, End};
    public State state = State.Start;
    public static CameraRuntime self;               // the singleton instance

    public static Vector3 initialPosition = new Vector3(4.76f, 3.6f, -10f);

	public static float START_SCROLL_POSITION = 5.72f;

    /// <summary>
    /// Scroll speed in world units per second; Column also reads it as the speed for rising and
    /// dropping.
    /// </summary>
    public float velocity;

    /// <summary>
    /// Distance moved along x during the last Update, in units per frame rather than per second.
    /// </summary>
    float calculatedVelocity;
    float prevPosition;

    public GameObject hero;							// assigned from editor

	public Camera gPlayerCamera;					// assigned from editor
	
	GameLevelRuntime gameLevelRuntime;
	GEditor editor;

    /// <summary>
    /// Set in Awake so Start on other objects can already find the instance.
    /// </summary>
    void Awake() { self = this; }
    void Start() 
    {
        prevPosition = initialPosition.x;

		// Both singletons are cached once, so this relies on the level or editor having run Awake
		// before this Start.
		gameLevelRuntime = GameLevelRuntime.self;
		editor = GEditor.self;

        this.transform.position = initialPosition;
    }

    State prev_state_;
    /// <summary>
    /// Remembers the current state so UnFreeze can return to it; calling Freeze twice overwrites
    /// that memory with Stop.
    /// </summary>
    public void Freeze()
    {
        prev_state_ = state;
        state = State.Stop;
    }
    public void UnFreeze()
    { 
        // Swaps rather than copies, so prev_state_ afterwards holds the state that was active
        // while frozen.
        State aux = state;
        state = prev_state_;
        prev_state_ = aux;
    }

    public void Shake(float duration)
    {
        StartCoroutine(Shaking(duration));
    }

    bool shaking_active_;
    Vector3 shaking_offset_;
    float shaking_duration_;
    Vector3 shaking_original_cam_position_;
    /// <summary>
    /// Fills shaking_offset_ each frame with a random value of up to 0.01 per axis, and Update
    /// applies that offset to the position. The damper stays at 1 for the first 75% of the duration
    /// and then falls linearly to 0; at 87.5% elapsed, 4*0.875-3 = 0.5 gives half strength.
    /// </summary>
    IEnumerator Shaking(float duration)
    {
        float magnitude = .01f;
        float elapsed = 0f;

        shaking_offset_ = Vector3.zero;
        shaking_duration_ = duration;
        shaking_original_cam_position_ = this.transform.position;

        shaking_active_ = true;

        while (elapsed < shaking_duration_)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / shaking_duration_;
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            shaking_offset_.x = x;
            shaking_offset_.y = y;

            yield return null;
        }
        // On finish, only y is restored to its value at the start of the shake; x keeps wherever
        // scrolling and the offsets left it.
        shaking_active_ = false;
        shaking_offset_ = Vector3.zero;
        this.transform.position = new Vector3(this.transform.position.x, shaking_original_cam_position_.y, this.transform.position.z);
    }

    public static void StopScroll()
    {
        if (self != null)
        {
            self.state = State.Stop;
        }
    }

    public static void StartScroll()
    {
        if (self != null)
        {
            self.state = State.Start;
        }
    }

    void Update() 
    {
        if (Debug.isDebugBuild)
        {
            // Debug-build shortcut: jumps to the hero's x and toggles between Move and End.
            if (Input.GetKeyDown(KeyCode.C))
            {
                this.transform.position = new Vector3(hero.transform.position.x, this.transform.position.y, this.transform.position.z);
                if (state == State.Move)
                    state = State.End;
                else if (state == State.End)
                    state = State.Move;
            }
        }
        switch (state)
        {
            case State.Start:
                {
                    // stay quiet, as Collision triggers make us move
                    if (hero.transform.position.x >= START_SCROLL_POSITION)
                    {
                        state = State.Move;
                    }
                    break;
                }
            case State.Move:
                {
                    this.transform.position += Vector3.right * velocity * Time.deltaTime;

					if(gameLevelRuntime != null)
					{								
						// Overshooting the limit snaps the camera back onto it and ends scrolling,
						// so one large frame step cannot carry it past the last column.
						if(this.transform.position.x > gameLevelRuntime.columns[gameLevelRuntime.columnsLength-1].transform.position.x - 4.72f )
						{
							this.state = State.End;
							this.transform.position = new Vector3(gameLevelRuntime.columns[gameLevelRuntime.columnsLength-1].transform.position.x - 4.72f, this.transform.position.y, this.transform.position.z);
						}
					}
					else if(editor != null)
					{
                        if (this.transform.position.x > editor.columns[editor.columnsLength - 1].transform.position.x - 4.72f)
                        {
                            this.state = State.End;
                            this.transform.position = new Vector3(editor.columns[editor.columnsLength - 1].transform.position.x - 4.72f, this.transform.position.y, this.transform.position.z);
                            
						}
					}
					
                    break;
                }
            case State.End:
                {
                    break;
                }
        }

        // This is sampled before the shake offset is added, so this frame's shake is not part of
        // this frame's measured velocity.
        calculatedVelocity = this.transform.position.x - prevPosition;
        prevPosition = this.transform.position.x;

        if (shaking_active_)
        {
            this.transform.position += shaking_offset_;
        }
    }

    /// <summary>
    /// Switches straight to Move whenever a collider named exactly "Hero" enters, without waiting
    /// for START_SCROLL_POSITION.
    /// </summary>
    public void OnStartTriggerEnter(Collider2D collider)
    {
        if (collider.name == "Hero")
        {
            state = State.Move;
        }
    }

    /// <summary>
    /// Returns the per-frame x displacement from the last Update, not the configured velocity.
    /// </summary>
    public float GetVelocity()
    {
        return calculatedVelocity;
    }

    public void ResetPosition()
    {
        this.transform.position = initialPosition; 
    }

    /// <summary>
    /// Unlike the Move clamp, this limit is computed from the column count and gridSize rather than
    /// from the last column's transform.
    /// </summary>
    public void MoveToXPosition(float xPos)
    {
        this.transform.position = new Vector3(xPos, this.transform.position.y, this.transform.position.z);

		if(gameLevelRuntime != null)
		{
			// Limit assumes columns are spaced 1.04 apart from x = 0, the last at (length - 1) * 1.04;
			// with 100 columns the camera is capped at 98.24, as where scrolling stops.
			if(this.transform.position.x > (gameLevelRuntime.columnsLength - 1) * GameLevelRuntime.gridSize - 4.72f)
			{
				this.transform.position = new Vector3((gameLevelRuntime.columnsLength - 1) * GameLevelRuntime.gridSize - 4.72f, this.transform.position.y, this.transform.position.z);
			}
		}
		else if(editor != null)
		{
            if (this.transform.position.x > (editor.columnsLength - 1) * GEditor.gridSize - 4.72f)
			{
                this.transform.position = new Vector3((editor.columnsLength - 1) * GEditor.gridSize - 4.72f, this.transform.position.y, this.transform.position.z);
			}
		}

        // Falling below the start x resets the whole position, y and z included, back to
        // initialPosition.
        if (this.transform.position.x < initialPosition.x)
        {
            this.transform.position = initialPosition;
        }
    }
}
