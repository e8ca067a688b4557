/*
 * Fades the volume of the AudioSource on its own GameObject by attaching itself as a temporary
 * component. In adds the component and calls ResetIn, which sets the starting volume and schedules
 * Completed for after the fade plus the hold time. Update lerps the volume each frame while in the
 * In state. Completed then sends the named message to the optional callback object and removes the
 * component.
 */
using UnityEngine;

public class FadeAudioClip : MonoBehaviour
{
    public enum State
    {
        In,
        Out,
        Showing
    }

    /// <summary>
    /// Each call adds a new component, so overlapping calls on one object run separate fades
    /// against the same first AudioSource.
    /// </summary>
    public static void In(GameObject gameObject, float initialVolume, float endVolume, float fadeInTime, float showTime, GameObject callOnComplete = null, string functionToCall = "")
    {
        FadeAudioClip fac = gameObject.AddComponent<FadeAudioClip>();

        fac.ResetIn(initialVolume, endVolume, fadeInTime, showTime, callOnComplete, functionToCall);
    }

    public static void Out(GameObject gameObject, float minVolume, float maxVolume, float fadeOutTime, GameObject callOnComplete = null, string functionToCall = "")
    {

    }

    void Update()
    {
        if (currentAS != null)
        {
            timer += Time.deltaTime;

            switch (state)
            {
                case State.In:
                    // Mathf.Lerp clamps timer / fadeInTime at 1, so the volume holds at endValue
                    // during showTime; for a 0 to 1 fade over 2 s, the volume is 0.5 at 1 s.
                    currentAS.volume = Mathf.Lerp(initialValue, endValue, timer / fadeInTime);
                    break;
                case State.Out:
                    break;
            }
        }
    }

    public void ResetIn(float initialVolume, float endVolume, float fadeInTime, float showTime, GameObject callOnComplete, string functionToCall)
    {

        initialValue = initialVolume;
        endValue = endVolume;
        this.fadeInTime = fadeInTime;
        this.callOnComplete = callOnComplete;
        this.functionToCall = functionToCall;
        

        currentAS = gameObject.GetComponent<AudioSource>();

        if (currentAS != null)
        {
            currentAS.volume = initialVolume;
            state = State.In;
            timer = 0f;
            // Completed is scheduled by name through Invoke, so that method must keep its name.
            Invoke("Completed", fadeInTime + showTime);
        }
        else
        {
            Debug.LogError("GameObject has no AudioSource");
        }
    }

    public void ResetOut(float initialVolume, float endVolume, float fadeOutTime, GameObject callOnComplete, string functionToCall)
    {
        initialValue = initialVolume;
        endValue = endVolume;
        this.callOnComplete = callOnComplete;
        this.functionToCall = functionToCall;

        currentAS = gameObject.GetComponent<AudioSource>();

        if (currentAS != null)
        {
            currentAS.volume = initialVolume;
            state = State.Out;
            timer = 0f;
            Invoke("Completed", fadeOutTime);
        }
        else
        {
            Debug.LogError("GameObject has no AudioSource");
        }
    }

    void Completed()
    {
        if(callOnComplete != null)
        {
            callOnComplete.SendMessage(functionToCall);
        }

        // Destroy(this) removes only this component, leaving the GameObject and its AudioSource.
        Destroy(this);
    }

    float initialValue;
    float endValue;
    float fadeInTime;
    float fadeOutTime;

    GameObject callOnComplete;
    string functionToCall;

    float timer;
    AudioSource currentAS;

    State state;
}
