/*
 * Animates one value on a GameObject by adding a short-lived MyTween component that interpolates
 * the value each frame and then removes itself. Each static helper adds a component and calls the
 * matching Start method. That method records the start value, end value and duration, sets state,
 * and uses Invoke to schedule an end method after the duration. Update then advances timer and
 * writes the value for the current state: an anchored or world position, an AudioSource property
 * found by reflection, an AudioMixer parameter, or a counting number in a Text that
 * UIAnimationEffects2 shakes. Except EndTween, the end methods write the exact final value before
 * the component goes.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Reflection;
using UnityEngine.UI;

public class MyTween : MonoBehaviour
{
    public enum State
    {
        None,
        MoveToAnchored,
        MoveTo,
        TextNumbersAndShake,
        AudioPlayerTo,
        AudioMixerVolumeTo,
    }

    Vector3 startPosition;
    Vector3 endPosition;
    float duration;
    float timer;

    int startValue;
    int endValue;

    float startValuef;
    float endValuef;

    float shakeRate;

    string head = string.Empty;
    string tail = string.Empty;

    GameObject targetGameObject;
    UIAnimationEffects2 UIAE2Instance;

    AudioSource aS;
    AudioMixer am;

    PropertyInfo property;

    SoundManager.SFX sfx;

    State state;

    /// <summary>
    /// Each helper adds a new MyTween rather than reusing one, so two calls on the same object run
    /// side by side and both write the same target every frame.
    /// </summary>
    public static void MoveToAnchored(GameObject go, Vector3 position, float duration)
    {
        MyTween t = go.AddComponent<MyTween>();
        t.StartMoveToAnchored(position, duration);
    }
    public static void MoveTo(GameObject go, Vector3 position, float duration)
    {
        MyTween t = go.AddComponent<MyTween>();
        t.StartMoveTo(position, duration);
    }
    public static void AudioPlayerTo(GameObject go, AudioSource aS, string parameterToTween, float endValue, float duration)
    {
        MyTween t = go.AddComponent<MyTween>();
        t.StartVolumeTo(aS, parameterToTween, endValue, duration);
    }
    public static void AudioMixerVolumeTo(GameObject go, AudioMixer am, string parameterName, float endValue, float duration)
    {
        MyTween t = go.AddComponent<MyTween>();
        t.StartVolumeTo(am, parameterName, endValue, duration);
    }
    public static void TextNumbersAndShake(GameObject go, int initialValue, int endValue, float duration, string head = "", string tail = "", SoundManager.SFX sfx = SoundManager.SFX.None, float shakeRate = 0)
    {
        MyTween t = go.AddComponent<MyTween>();
        t.StartTextNumbersAndShake(go, initialValue, endValue, duration, head, tail, sfx, shakeRate);
    }

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {

        switch (state)
        {
            case State.MoveToAnchored:
                timer += Time.deltaTime;
                // Vector3.Lerp clamps its fraction to 1, so frames after timer passes duration
                // hold the end position until EndTween fires; the Vector3 result is narrowed to
                // the Vector2 anchoredPosition, dropping z.
                GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(startPosition, endPosition, timer / duration);
                break;
            case State.MoveTo:
                timer += Time.deltaTime;
                transform.position = Vector3.Lerp(startPosition, endPosition, timer / duration);
                break;
            case State.TextNumbersAndShake:
                timer += Time.deltaTime;
                // The scaled difference is truncated to int before startValuef is added, and the
                // float sum is then turned into text; for example 10 to 30 over 2 seconds gives
                // (int)(20 * 0.5) + 10 = 20 at one second.
                targetGameObject.GetComponent<Text>().text = head + (((int)((endValue - startValuef) * (timer / duration)) + startValuef) + tail).ToString();
                break;
            case State.AudioPlayerTo:
                timer += Time.deltaTime;
                // The interpolated value is written to whatever property parameterName named, and
                // the start value was read from that same property.
                property.SetValue(aS, (endValuef - startValuef) * (timer / duration) + startValuef, null);
                break;
            case State.AudioMixerVolumeTo:
                timer += Time.deltaTime;
                am.SetFloat(head, ((endValuef - startValuef) * (timer / duration)) + startValuef);
                break;
        }

	}

    public void StartMoveToAnchored(Vector3 position, float duration)
    {
        state = State.MoveToAnchored;
        startPosition = GetComponent<RectTransform>().anchoredPosition;
        endPosition = position;
        this.duration = duration;
        timer = 0;
        // Invoke finds the end method by its string name, so renaming EndTween, EndVolume,
        // EndMixerVolume or EndTextNumbersAndShake stops the component from ending.
        Invoke("EndTween", duration);
    }
    public void StartMoveTo(Vector3 position, float duration)
    {
        state = State.MoveTo;
        startPosition = transform.position;
        endPosition = position;
        this.duration = duration;
        timer = 0;
        Invoke("EndTween", duration);
    }
    public void StartVolumeTo(AudioSource aS, string parameterName, float endValue, float duration)
    {
        state = State.AudioPlayerTo;
        // GetProperty returns null for an unknown name, and reading its start value below then throws.
        property = typeof(AudioSource).GetProperty(parameterName);
        this.aS = aS;
        // The cast needs a float-typed property such as volume or pitch; a property of another
        // type throws here.
        startValuef = (float)property.GetValue(aS, null);
        endValuef = endValue;
        this.duration = duration;
        timer = 0;
        Invoke("EndVolume", duration);
    }
    public void StartVolumeTo(AudioMixer am, string parameterName, float endValue, float duration)
    {
        state = State.AudioMixerVolumeTo;
        this.am = am;
        head = parameterName;
        am.GetFloat(parameterName, out startValuef);
        endValuef = endValue;
        this.duration = duration;
        timer = 0;
        Invoke("EndMixerVolume", duration);
    }
    
    void EndTween()
    {
        Destroy(this);
    }
    void EndVolume()
    {
        // Destroy takes effect only after the current Update loop, so the following line still
        // runs and writes the exact end value that the per-frame interpolation may have missed.
        Destroy(this);
        property.SetValue(aS, endValuef, null);
    }
    void EndMixerVolume()
    {
        am.SetFloat(head, endValuef);
        Destroy(this);
    }

    public void StartTextNumbersAndShake(GameObject go, int initialValue, int endValue, float duration, string head = "", string tail = "", SoundManager.SFX sfx = SoundManager.SFX.None, float shakeRate = 0)
    {
        targetGameObject = go;
        startValuef = initialValue;
        this.endValue = endValue;
        this.duration = duration;
        this.head = head;
        this.tail = tail;
        this.sfx = sfx;
        // A zero shakeRate means one is chosen: for a change above 20 the shakes come every 0.05
        // seconds, otherwise one shake per unit of change, for example 10 to 15 gives 1 / 5 = 0.2
        // seconds.
        if (shakeRate == 0)
        {
            if (Mathf.Abs(endValue - initialValue) > 20)
            {
                shakeRate = 0.05f;
            }
            else
            {
                shakeRate = 1f / Mathf.Abs(endValue - initialValue);
            }
        }
        // shakeRate is also the in-animation duration of the added UIAnimationEffects2, whose Set
        // starts the ZoomInShake animation at once with speed 1 / shakeRate.
        UIAE2Instance = go.AddComponent<UIAnimationEffects2>();
        UIAE2Instance.Set(UIAnimationEffects2.AnimationsInOut.ZoomInShake, shakeRate, UIAnimationEffects2.AnimationsLoop.None, 1, UIAnimationEffects2.AnimationsInOut.None, 1);
        // MakeAShake repeats every shakeRate seconds until EndTextNumbersAndShake destroys this
        // component, which also ends its invokes.
        InvokeRepeating("MakeAShake", shakeRate, shakeRate);
        targetGameObject.GetComponent<Text>().text = head + initialValue.ToString() + tail;
        Invoke("EndTextNumbersAndShake", duration);
        timer = 0;
        state = State.TextNumbersAndShake;
        // The Animator exists by now because UIAnimationEffects2 adds one when the object has
        // none, which is why this line must follow the AddComponent and Set calls.
        go.GetComponent<Animator>().enabled = true;
    }
    void MakeAShake()
    {
        if (UIAE2Instance != null)
        {
            UIAE2Instance.StartAnimation();      
        }

        if (sfx != SoundManager.SFX.None)
        {
            SoundManager.PlayFX(sfx, false, 1f, null);
        }
        
    }
    void EndTextNumbersAndShake()
    {
        // Turns the Animator off and removes the shake component, then writes the exact end value,
        // since the per-frame count is truncated and can stop short of it.
        targetGameObject.GetComponent<Animator>().enabled = false;

        if (UIAE2Instance != null)
        {
            Destroy(UIAE2Instance);
        }
        targetGameObject.GetComponent<Text>().text = head + endValue.ToString() + tail;
        Destroy(this);
    }
}
