/*
 * Plays an intro effect when a UI element is shown, a looping effect while it stays shown, and an
 * outro effect before it is hidden, setting its RectTransform and Image by hand each frame.
 * Activate and Deactivate set mState and reset mTimer, then call Update at once so the first step
 * lands in that same frame. Update advances the fade in, switches to the loop through ChangeState,
 * or ends the fade out by deactivating the object. The pose read in Start is the rest pose that
 * every effect scales or rotates from and that ChangeState restores.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnimationEffects : MonoBehaviour
{
    public enum AnimationsInOut
    {
        None = -1,
        ZoomIn = 0,
        ZoomOut = 1,
        FadeIn = 2,
        FadeOut = 3,
        ZoomReverseIn = 4,
        LastIndex = 5
    }
    public enum AnimationsLoop
    {
        None = -1,
        Incline = 0,
        Bubble = 1,
        LastIndex = 2
    }
    public enum State
    {
        kNone,
        kFadeIn,
        kFadeOut,
        kAnimating,
        kLast
    }

    public AnimationsInOut eOnEnable = AnimationsInOut.None;
    public AnimationsInOut eOnDisable = AnimationsInOut.ZoomOut;
    public AnimationsLoop eOnAnimation = AnimationsLoop.None;
    public float eFadeDuration = 1.0f;
    public float eAnimationDuration = 1.0f;
    public bool eApplyRotation = false;

    float mTimer = 0;
    /// <summary>
    /// Starts as kAnimating, so before any Activate call only the loop effect runs.
    /// </summary>
    State mState = State.kAnimating;
    RectTransform mRT = null;
    Image mImage = null;

    Vector3 mInitialLPosition;
    Quaternion mInitialLRotation;
    Vector3 mInitialLScale;
    bool mIsInited = false;

	// Use this for initialization
	void Start ()
    {
        // Guarded so Activate and Deactivate can run it before Unity does; the transform at that
        // moment becomes the rest pose.
        if (!mIsInited)
        {
            mRT = GetComponent<RectTransform>();
            mInitialLPosition = mRT.localPosition;
            mInitialLRotation = mRT.localRotation;
            mInitialLScale = mRT.localScale;

            mImage = GetComponent<Image>();
            mIsInited = true;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        switch (mState)
        {
            case State.kFadeIn:
                mTimer += Time.deltaTime;
                if (mTimer < eFadeDuration)
                {
                    ApplyAnimationInOut(eOnEnable, eFadeDuration);
                }
                else
                {
                    mState = State.kAnimating;
                    ChangeState();
                }
                break;
            case State.kAnimating:
                if (eOnAnimation == AnimationsLoop.None)
                    break;
                ApplyAnimationLoop();
                break;
            case State.kFadeOut:
                mTimer += Time.deltaTime;
                if (mTimer < eFadeDuration)
                {
                    ApplyAnimationInOut(eOnDisable, eFadeDuration);
                }
                else
                {
                    isDisabling = false;
                    gameObject.SetActive(false);
                }
                break;
        }
    }

    void ApplyAnimationLoop()
    {
        // eAnimationDuration multiplies speed, so a larger value loops faster; when timer passes 1
        // it drops by 2, which leaves sin(mTimer * 2π) unchanged, so the swing stays smooth. With
        // a value of 1 the z rotation swings 10 degrees either way once per second.
        mTimer += Time.deltaTime * eAnimationDuration;
        if (mTimer > 1.0f)
        {
            mTimer -= 2.0f;
        }
        switch (eOnAnimation)
        {
            case AnimationsLoop.Incline:
                mRT.localRotation = Quaternion.Euler(
                    mInitialLRotation.eulerAngles.x, 
                    mInitialLRotation.eulerAngles.y,
                    mInitialLRotation.eulerAngles.z + Mathf.Sin(mTimer * Mathf.PI * 2) * 10);
                break;
        }
    }

    void ApplyAnimationInOut(AnimationsInOut animation, float fadeDuration)
    {
        // Progress is mTimer / fadeDuration, running from 0 to 1: ZoomIn grows scale from nothing
        // to the rest scale, ZoomOut shrinks it back to nothing, and the fades change only the
        // Image alpha.
        switch (animation)
        {
            case AnimationsInOut.ZoomIn:
                mRT.localScale = mInitialLScale * (mTimer / fadeDuration);
                break;
            case AnimationsInOut.ZoomOut:
                mRT.localScale = mInitialLScale - (mInitialLScale * (mTimer / fadeDuration));
                break;
            case AnimationsInOut.FadeIn:
                if (mImage != null)
                    mImage.color = new Color(mImage.color.r, mImage.color.g, mImage.color.b, mTimer / fadeDuration);
                break;
            case AnimationsInOut.FadeOut:
                if (mImage != null)
                    mImage.color = new Color(mImage.color.r, mImage.color.g, mImage.color.b, 1.0f - (mTimer / fadeDuration));
                break;
            case AnimationsInOut.ZoomReverseIn:
                // Scale falls from large toward the rest scale, for example 4 times the rest scale
                // at a quarter of the fade and exactly the rest scale at its end.
                mRT.localScale = mInitialLScale / (mTimer / fadeDuration);
                break;
            case AnimationsInOut.None:
            default:
                break;
        }
    }

    void ChangeState()
    {
        if (mState == State.kAnimating)
        {
            mTimer = 0;
            // Reset Local Transform
            mRT.localPosition = mInitialLPosition;
            mRT.localRotation = mInitialLRotation;
            mRT.localScale = mInitialLScale;

                // A fade in or an earlier fade out leaves alpha below 1, so then it is forced back to opaque.
                if(mImage != null && (eOnEnable == AnimationsInOut.FadeIn || eOnDisable == AnimationsInOut.FadeOut))
                    mImage.color = new Color(mImage.color.r, mImage.color.g, mImage.color.b, 1);
        }
    }

    /// <summary>
    /// True while a fade out started on an active object is running; Activate then turns it back
    /// into a fade in.
    /// </summary>
    bool isDisabling = false;

    public void Activate()
    {
        if (!mIsInited)
        {
            Start();
        }

        // An active object mid fade-out restarts its fade in, one already looping is left alone,
        // and otherwise the intro plays, or with eOnEnable None the loop starts at once.
        if (gameObject.activeSelf == true)
        {
            if (isDisabling == true)
            {
                mState = State.kFadeIn;
                mTimer = 0;
                isDisabling = false;
                Update();
            }
            else if (mState != State.kAnimating)
            {
                if (eOnEnable == AnimationsInOut.None)
                {
                    mState = State.kAnimating;
                    Update();
                }
                else
                {
                    mState = State.kFadeIn;
                    mTimer = 0;
                    Update();
                }
            }
        }
        else
        {
            // For an inactive object the first intro step is applied before it is shown, so it
            // does not show the full rest pose for a frame.
            mState = State.kFadeIn;
            mTimer = 0;
            Update();
            gameObject.SetActive(true);
        }

    }

    public void ForceActivate()
    {
        // Unlike Activate, this runs Start unconditionally, so the current transform, possibly
        // mid-effect, becomes the new rest pose.
        Start();
        gameObject.SetActive(true);
        mState = State.kFadeIn;
        mTimer = 0;
        isDisabling = false;
        Update();
    }

    public void Deactivate()
    {
        if (!mIsInited)
        {
            Start();
        }

        // The fade out restarts from zero, even when called while one is running.
        mState = State.kFadeOut;
        mTimer = 0;
        // Set before Update so a fade that ends in that call clears it; an inactive object has nothing to disable.
        isDisabling = gameObject.activeInHierarchy;
        Update();
    }
}
