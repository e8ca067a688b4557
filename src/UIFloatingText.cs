/*
 * Floating message that fades away. SetText sets the colour, position and translated text, then
 * schedules Wait after 1.5 s. Wait repeats Decrease every 0.1 s, and each call lowers alpha by 0.1
 * until the object is deactivated. state_ records which Invoke is pending, so that SetText and
 * Stop can cancel it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingText : MonoBehaviour
{
	public enum MessageType { kNoMessage = 
		0 ,
		kTouchOnColumn,
		kFixedColumn,
		kGonnaGetAnchored,
		kAnchoredColumn,
		kLeftLedgeHigher,
		kLeftLedgeLower,
		kCanGoUp,
		kCanGoDown,
		kMustGoUp,
		kMustGoDown,
		kFreeArks4Hours,
		kCollect10SkullsArk,
		kDontDrag,
		kLuckymanIsDead};

	public enum FTStyle { kInfo, kAdvice, kWarning, kError};

	public enum State {kDisabled, kWaiting, kDecreasing};

	State state_;

	/// <summary>
	/// Holds one translation key per MessageType member, in the same order, so a MessageType cast
	/// to int works as msg_id. An id outside 0–14 throws.
	/// </summary>
	string [] floating_msg_list_ = {"FLOAT_TXT_NO_MESSAGE", "FLOAT_TXT_TOUCH_PILLAR", "FLOAT_TXT_FIXED_PILLAR", "FLOAT_TXT_DONT_LET_EDGE",
		"FLOAT_TXT_BLOCKED_PILLAR", "FLOAT_TXT_LEFT_LEDGE_H","FLOAT_TXT_LEFT_LEDGE_L","FLOAT_TXT_PILLAR_CAN_UP","FLOAT_TXT_PILLAR_CAN_DOWN","FLOAT_TXT_MUST_GO_UP",
		"FLOAT_TXT_MUST_GO_DOWN","FLOAT_TXT_FREE_ARKS_4_HOURS","FLOAT_TXT_COLLECT_10_SKULLS_ARK","FLOAT_TXT_DONT_DRAG","FLOAT_TXT_LM_IS_DEAD"};

	public Text ui_msg_text_;

	void Awake(){
		// Set here, not in Start: a first SetText activates the object and Start would then run after it.
		state_ = State.kDisabled;
	}

	void Start () {
	}

	void Update () {	
	}

	public void SetText(int msg_id, FTStyle style, GameObject object_to_follow, Vector3 hit_position){

		// Cancels the previous message's pending timer so that it cannot fade the new one.
		if (state_ == State.kWaiting)
			CancelInvoke ("Wait");
		if (state_ == State.kDecreasing)
			CancelInvoke ("Decrease");

		gameObject.SetActive (true);
		state_ = State.kDisabled;

		// Each of these colours has alpha 1, which restores full opacity after an earlier fade.
		switch (style) {
		case FTStyle.kInfo: ui_msg_text_.color = Color.white;
			break;
		case FTStyle.kAdvice: ui_msg_text_.color = Color.green;
			break;
		case FTStyle.kWarning: ui_msg_text_.color = Color.yellow;
			break;
		case FTStyle.kError: ui_msg_text_.color = Color.magenta;
			break;
		default: ui_msg_text_.color = Color.black;
			break;
		}

        // The y value is clamped: above 360 it becomes 360, and below 40 it becomes 50. For
        // example, 10 becomes 50, while 45 is kept.
        if (hit_position.y > 360)
        {
            hit_position.y = 360;
        }

        if (hit_position.y < 40)
        {
            hit_position.y = 50;
        }

		if (object_to_follow != null)
			GetComponent<Follow> ().Configure (object_to_follow, true,false,0,hit_position.y,new Vector3(26,-0.1f,0));
		else
			transform.position = hit_position;

		ui_msg_text_.text = LangManager.GetTranslation(floating_msg_list_ [msg_id]);

		state_ = State.kWaiting;	

		Invoke ("Wait",1.5f);
	}

	public void Stop(){

		// Only a waiting message reacts. Dropping alpha from 1 to 0.5 halves the fade to about
		// five steps; a message that is already fading is left alone.
		if (state_ == State.kWaiting) {
			CancelInvoke ("Wait");
			Color c = ui_msg_text_.color;
			c.a -= 0.5f;
			ui_msg_text_.color = c;
			Wait ();
		}
	}

	void Wait(){

		// With a delay of 0, the first Decrease runs at once. Starting from alpha 1, the text
		// vanishes after about ten calls.
		InvokeRepeating ("Decrease", 0, 0.1f);
		state_ = State.kDecreasing;
	}

	void Decrease(){



		Color c = ui_msg_text_.color;
		c.a -= 0.1f;

		// When alpha reaches 0, the object is reset to the origin and hidden. Its state becomes
		// kDisabled, so the next SetText has nothing to cancel.
		if (c.a <= 0) {
			state_ = State.kDisabled;
			CancelInvoke ("Decrease");
			c.a = 0;
			transform.position = new Vector3 (0, 0, 0);
			gameObject.SetActive (false);
		}

		ui_msg_text_.color = c;
	}
}
