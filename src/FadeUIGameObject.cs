/*
 * Fades a GameObject in, holds it, and can fade it out, then notifies a listener by SendMessage
 * and removes itself. The static helpers each add a new component and call a Reset method. For a
 * UI Image, the CanvasRenderer starts transparent and Image.CrossFadeColor plus Invoke timers run
 * the fade. For a MeshRenderer, Update steps a state machine that scales the material color by
 * elapsed time. A fade that ends hidden deactivates the object, and disabling the object at any
 * point destroys the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeUIGameObject : MonoBehaviour 
{
	/// <summary>
	/// Phases of the MeshRenderer fade run by Update. In kNone, Update does nothing, and the Image
	/// path stays in kNone because it never changes state.
	/// </summary>
	private enum State
	{
		kNone,
		kIn,		
		kShow,
		kOut,
		kLast
    }

    float fadeInTime;
    float showTime;
    float fadeOutTime;
    /// <summary>
    /// This is the color at the end of a full fade-in and at the start of a fade-out. The fade
    /// multiplies every channel, alpha included, by a fraction of it.
    /// </summary>
    Color maxOpacityColor = Color.white;
    GameObject callOnComplete;
    string functionToCall;
    State state;
    /// <summary>
    /// Only ResetInAndOut sets this true, which makes kShow lead into kOut instead of ending in
    /// InComplete.
    /// </summary>
    bool isActiveFadeOut;
    /// <summary>
    /// Every Reset path sets this to zero before Update reads it.
    /// </summary>
    float timer = -1;

    public static void InAndOut(GameObject gameObject, float fadeInTime, float showTime, float fadeOutTime, GameObject callOnComplete = null, string functionToCall = null)
    {
        FadeUIGameObject fadeUI = gameObject.AddComponent<FadeUIGameObject>();
        fadeUI.ResetInAndOut(fadeInTime, showTime, fadeOutTime, callOnComplete, functionToCall);
    }

    public static void In(GameObject gameObject, float fadeInTime, float showTime, Color maxOpacityColor, GameObject callOnComplete = null, string functionToCall = null)
    {
        FadeUIGameObject fadeUI = gameObject.AddComponent<FadeUIGameObject>();
        fadeUI.ResetIn(fadeInTime, showTime, maxOpacityColor, callOnComplete, functionToCall);
    }

    public static void In(GameObject gameObject, float fadeInTime, float showTime, GameObject callOnComplete = null, string functionToCall = null)
    {
        FadeUIGameObject fadeUI = gameObject.AddComponent<FadeUIGameObject>();
        fadeUI.ResetIn(fadeInTime, showTime, callOnComplete, functionToCall);
    }

    public static void Out(GameObject gameObject, float fadeOutTime = 1f, GameObject callOnComplete = null, string functionToCall = null)
    {
        if (gameObject != null)
        {
            FadeUIGameObject fadeUI = gameObject.AddComponent<FadeUIGameObject>();
            fadeUI.ResetOut(fadeOutTime, callOnComplete, functionToCall);
        }        
    }

    void Update()
    {
        switch (state)
        {
            case State.kIn :
                timer += Time.deltaTime;
                // Overshoot carries into the next phase. With fadeInTime 1 and timer 1.1, kShow
                // starts at 0.1, so a long frame does not stretch the total time.
                if (timer > fadeInTime)
                {
                    timer -= fadeInTime;
                    state = State.kShow;
                    GetComponent<MeshRenderer>().material.color = maxOpacityColor;
                }
                else GetComponent<MeshRenderer>().material.color = maxOpacityColor * (timer / fadeInTime);
                break;

            case State.kShow:
                timer += Time.deltaTime;
                if (timer > showTime)
                {
                    if (isActiveFadeOut)
                    {
                        timer -= showTime;
                        state = State.kOut;
                    }
                    else
                    {
                        InComplete();
                    }
                }
                break;

            case State.kOut:
                timer += Time.deltaTime;
                if (timer > fadeOutTime)
                {
                    state = State.kNone;
                    // Clear is set outright because the last interpolated frame can stop short of
                    // zero.
                    GetComponent<MeshRenderer>().material.color = Color.clear;
                    Complete();
                }
                else GetComponent<MeshRenderer>().material.color = maxOpacityColor * (1.0f - timer / fadeOutTime);
                break;
        }
    }

    public void ResetInAndOut(float fadeInTime, float showTime, float fadeOutTime, GameObject callOnComplete, string functionToCall)
    {
        this.fadeInTime = fadeInTime;
        this.showTime = showTime;
        this.fadeOutTime = fadeOutTime;
        this.callOnComplete = callOnComplete;
        this.functionToCall = functionToCall;
        isActiveFadeOut = true;
        // Image takes priority when both renderers exist. With neither, nothing happens and the
        // component stays idle in kNone.
        if (gameObject.GetComponent<Image>())
        {
            // Starting the CanvasRenderer transparent makes CrossFadeColor rise from invisible.
            // The two true flags ignore time scale and include alpha.
            gameObject.GetComponent<CanvasRenderer>().SetColor(new Color(0, 0, 0, 0));
            gameObject.SetActive(true);
            gameObject.GetComponent<Image>().CrossFadeColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), fadeInTime, true, true);
            // FadeDown fires after the fade-in and hold times combined, for example 0.5 + 2 = 2.5
            // seconds after this call.
            Invoke("FadeDown", fadeInTime + showTime);
        }
        else if (GetComponent<MeshRenderer>() != null)
        {
            gameObject.SetActive(true);
            state = State.kIn;
            timer = 0;
            // Calling Update now applies the zero-progress color this frame, so the mesh does not
            // show its old color first.
            Update();
        }
    }

    public void ResetIn(float fadeInTime, float showTime, GameObject callOnComplete, string functionToCall)
    {
        ResetIn(fadeInTime, showTime, Color.white, callOnComplete, functionToCall);
    }

    public void ResetIn(float fadeInTime, float showTime, Color maxOpacityColor, GameObject callOnComplete, string functionToCall)
    {
        this.fadeInTime = fadeInTime;
        this.showTime = showTime;
        this.maxOpacityColor = maxOpacityColor;
        this.callOnComplete = callOnComplete;
        this.functionToCall = functionToCall;       
        isActiveFadeOut = false;
        if (gameObject.GetComponent<Image>())
        {
            gameObject.GetComponent<CanvasRenderer>().SetColor(new Color(0, 0, 0, 0));
            gameObject.SetActive(true);
            gameObject.GetComponent<Image>().CrossFadeColor(maxOpacityColor, fadeInTime, true, true);
            Invoke("InComplete", fadeInTime + showTime);
        }
        else if (GetComponent<MeshRenderer>() != null)
        {
            gameObject.SetActive(true);
            state = State.kIn;
            timer = 0;
            Update();
        }
    }

    public void ResetOut(float fadeOutTime, GameObject callOnComplete, string functionToCall)
    {
        this.fadeOutTime = fadeOutTime;
        this.callOnComplete = callOnComplete;
        this.functionToCall = functionToCall;
        gameObject.SetActive(true);
        FadeDown();
    }   

    /// <summary>
    /// Starts the fade-out from whatever is shown now. An Image cross-fades to transparent, and a
    /// mesh enters kOut.
    /// </summary>
    void FadeDown()
    {
        if (GetComponent<Image>() != null)
        {
            gameObject.GetComponent<Image>().CrossFadeColor(new Color(0, 0, 0, 0), fadeOutTime, true, true);
            Invoke("Complete", fadeOutTime);
        }
        else if (GetComponent<MeshRenderer>() != null)
        {
            state = State.kOut;
            timer = 0;
            // Capturing the current material color lets a fade-out begin mid-fade or from any tint
            // without a jump.
            maxOpacityColor = GetComponent<MeshRenderer>().material.color;
            Update();
        }        
    }

    void InComplete()
    {
        if (callOnComplete != null)
        {
            callOnComplete.SendMessage(functionToCall);
        }
        Destroy(this);
    }

    /// <summary>
    /// Deactivating first also triggers OnDisable, which destroys this component as well.
    /// </summary>
    void Complete()
    {
        gameObject.SetActive(false);
        if (callOnComplete != null)
        {
            callOnComplete.SendMessage(functionToCall);
        }
        Destroy(this);
    }

    /// <summary>
    /// Any deactivation, whether by Complete or by other code mid-fade, removes the component, so
    /// its state never carries into a later activation.
    /// </summary>
    void OnDisable()
    {
        Destroy(this);
    }
}
