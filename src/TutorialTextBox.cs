/*
 * Typewriter text box for tutorials. WriteText resets the state and starts a coroutine that
 * reveals one letter per 1/velocity seconds, then marks the text finished and, for click-to-close
 * boxes, shows the OK button. Update runs an optional timer; when it expires, the parent object is
 * hidden and TutorialManager is notified. OnTouch does the same early, either when the box is
 * skippable or once typing has finished. on_screen_ records whether the box is waiting to be
 * closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TutorialTextBox : MonoBehaviour
{
	public Text gText ;
	public GameObject gBtnOK ;

	public enum TutoButton
	{
		kNone , kOk , kCancel , kNextLevel
	}
    
    public bool isFinished
    {
        get
        {
            return text_completed_;
        }
        set
        {
            text_completed_ = value;
        }
    }

    public bool isOnScreen
    {
        get
        {
            return on_screen_;
        }
        set
        {
            on_screen_ = value;
        }
    }

	// velocity is in letters per second
	public float velocity = 5f;
	
	bool  mSkippable ;
	bool  mCloseOnClick ;
	
	bool text_completed_;
	float elapsed_time_;
	float duration_;
	bool on_screen_;
	bool mClicked ;
	
	void OnEnable()
	{
        SoundManager.TutoTextEnabled();
    }
    
    void OnDisable()
	{
        SoundManager.TutoTextDisabled();
        // A hidden box is never reported as on screen.
        on_screen_ = false;
    }
    
    void Start()
	{
		gBtnOK.GetComponent<Text>().text = LangManager.GetTranslation( "TAP_TO_CONTINUE" ) ;
	}

	void Update()
	{
	    // A duration of 0 disables the timer. It is reset to 0 after firing, so the timer fires
	    // only once.
	    if( duration_ > 0f )
	    {
	        elapsed_time_ += Time.deltaTime;

	        if( elapsed_time_ >= duration_  )
	        {
                if( !isFinished )
                {
                    Debug.Log( "Beware: text is not written yet but timer has finished" );                
                }

                // Deactivating the parent also disables this box, so OnDisable runs.
                MyTools.Deactivate( transform.parent.gameObject ) ;
		        TutorialManager.self.OnTextBoxClicked();
		        
		        duration_ = 0f;
		        on_screen_ = false;
	        }
	    }
	}
	
	public void ShowButton()
	{
		MyTools.Activate( gBtnOK ) ;
	}
	
	public void WriteText( string text, float velocity = 10.0f , bool skippable = false , 
	                       bool closeOnClick = true , float duration = 0.0f )
	{
		// Stops an earlier typing run so it cannot keep overwriting gText.
		StopAllCoroutines() ;
		
		gText.text = "<color=ffffff00>"+text+"</color>";
		
		elapsed_time_ = 0f;
		
		AnalyzeText( text ) ;
		
		// A coroutine started by name takes a single argument, so text and velocity travel in an
		// array. The velocity parameter hides the public field, so the speed always comes from
		// this argument.
		StartCoroutine( "CoroutineWriteText" , new object[]{ text , velocity } ) ;
		
		isFinished = false;
		
		mSkippable = skippable ;
		mCloseOnClick = closeOnClick ;
		
		gBtnOK.SetActive( false ) ;
		
		duration_ = duration;
		
		on_screen_ = false;
		
		// The box counts as on screen only when a timer or a click will close it.
		if( duration_ > 0f || mCloseOnClick  )
		{
		    on_screen_ = true;
		}
	}
	
	IEnumerator CoroutineWriteText( object[] parms )
	{
		var text = (string)parms[0] ;		
		var velocity  = (float)parms[1] ;
		
		// A velocity of 0 shows the whole text at once and avoids dividing by zero below.
		if ( velocity == 0 )
		{
			gText.text = text ;
			yield return new WaitForSeconds(0.1f) ;
		} else
		{
			for( int t = 0 ; t < text.Length ; ++t )
			{
				// For example, "Hello" at t=1 shows "He" plus an invisible "llo".
				gText.text = text.Substring( 0 , t+1 ) ;
				// The unwritten rest stays in the string but fully transparent, from the first
				// letter on, so the layout does not shift while typing.
				gText.text += "<color=#00000000>"+text.Substring( t+1 , text.Length - t - 1 )+"</color>" ;
				// At velocity 10, each letter waits at least 0.1 s.
				yield return new WaitForSeconds(1.0f/velocity);	
			}
		}

		isFinished = true;
	    
		if( mCloseOnClick )
		{
			ShowButton() ;
		}
		
		// This restarts the timer when typing ends. A 2 s duration that has not run out by then
		// closes the box 2 s after the last letter.
		elapsed_time_ = 0;
	}
	
	public void OnTouch()
	{
	    // Skippable boxes close on any touch, even mid-typing. Other boxes respond only after
	    // typing has finished. Without closeOnClick, the manager is notified but the box stays
	    // visible.
	    if( mSkippable )
		{
		    on_screen_ = false;
        
		    if( mCloseOnClick )
		    {
    			MyTools.Deactivate( transform.parent.gameObject ) ;
		    }

		    TutorialManager.self.OnTextBoxClicked();
		} else if( isFinished )
	    {
    	    on_screen_ = false;
		    if( mCloseOnClick )
		    {
			    MyTools.Deactivate( transform.parent.gameObject ) ;
		    }
		
		    TutorialManager.self.OnTextBoxClicked();
	    }
	}
	
	void AnalyzeText( string text )
	{
		 
	}
}
