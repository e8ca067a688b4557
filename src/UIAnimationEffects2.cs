/*
 * Runs intro, loop and outro animations on a UI element by playing Animator states whose names
 * match the enum members, from a controller loaded from Resources. StartAnimation plays the in
 * state at speed 1 / eInDuration, or goes straight to the loop. Update waits until the in state
 * has played through, resets the local transform and starts the loop; after Deactivate it waits
 * for the out state to finish, then deactivates the object. mStateHasChanged makes Update skip the
 * frame after each Play, so the check reads the new state. Set configures all three and starts at
 * once; MyTween calls it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnimationEffects2 : MonoBehaviour
{
    //enums
    public enum AnimationsInOut
    {
        None = -1,
        ZoomIn = 0,
        ZoomOut = 1,
        FadeIn = 2,
        FadeOut = 3,
        ZoomInShake = 4,
        EndLevelFirstStarIn = 5,
        EndLevelSecondStarIn = 6,
        EndLevelThirdStarIn = 7,
        EndLevelFirstStarInRays = 8,
        CheckPoint = 9,
        SkullChestStar = 10,
        SkullChestStarRays = 11,
        LogosIntro = 12,
    }
    /// <summary>
    /// Each name is passed to Animator.Play as a state name and must match a state in
    /// UIAEController; RUN_OUT_ANIMATION is never played, but makes Update run the out animation
    /// once the intro ends.
    /// </summary>
    public enum AnimationsLoop
    {
        None = -1,
        Incline = 0,
        Jump = 1,
        Breathe = 2,
        RotateRight = 3,
        AlphaTextLoop = 4,
        MapLevelSelector = 5,
        RUN_OUT_ANIMATION = 6,
    }
    public enum State
    {
        None = -1,
        In = 0,
        Out = 1,
        Loop = 2,
        LastIndex = 3,
    }

    //others
    State mState = State.None;
    /// <summary>
    /// True while an out animation is playing; Activate uses it to restart the intro.
    /// </summary>
    bool isDisabling = false;
    bool isInited = false;
    Animator mAnimController = null;
    private bool mIsDestroying = false;

    //public vars
    public bool eSetAnimationOnUnityEditor = false;
    public bool eDisableTest = false;
    public AnimationsInOut eInAnimation = AnimationsInOut.None;
    public float eInDuration = 1.0f;
    public AnimationsLoop eLoopAnimation = AnimationsLoop.None;
    public float eLoopDuration = 1.0f;
    public AnimationsInOut eOutAnimation = AnimationsInOut.None;
    public float eOutDuration = 1.0f;
    bool mStateHasChanged = true;


    //mono methods
    void Start()
    {
        if (!isInited)
        {
            // A missing controller is logged, and null is still assigned, leaving the Animator
            // without a controller.
            RuntimeAnimatorController animatorController = Resources.Load("UIAnimationEffects2/UIAEController") as RuntimeAnimatorController;
            if (animatorController == null)
            {
                Debug.LogError("[UIAnimationEffects2] UIAEController null");
            }

            // An Animator is added when the object has none; MyTween enables it directly after
            // calling Set.
            mAnimController = this.GetComponent<Animator>();
            if (mAnimController == null)
            {
                mAnimController = gameObject.AddComponent<Animator>();
            }
            mAnimController.runtimeAnimatorController = animatorController;

            isInited = true;
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so StartAnimation loads the controller itself.
    /// </summary>
    void OnEnable()
    {
        if (this.enabled)
        {
            StartAnimation();
        }
        else
        {
            Debug.Log("NoEnabled");
        }
    }

    void Update()
    {
        // Editor-only inspector toggles that fire once and then reset themselves.
        if (Application.isEditor)
        {
            if (eSetAnimationOnUnityEditor)
            {
                StartAnimation();
                eSetAnimationOnUnityEditor = false;
            }

            if (eDisableTest)
            {
                Deactivate();
                eDisableTest = false;
            }
        }

        if (mStateHasChanged)
        {
            mStateHasChanged = false;
            return;
        }

        switch (mState)
        {
            case State.In:

                // normalizedTime reaches 1 after one full pass of the layer-0 state; with speed 1
                // / eInDuration, an eInDuration of 0.5 plays it twice as fast.
                if (mAnimController.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    mState = State.Loop;
                    if (GetComponent<RectTransform>() != null)
                    {
                        // The element ends at scale one, with no rotation and at its parent's
                        // origin, not at a pose saved earlier.
                        GetComponent<RectTransform>().localScale = Vector3.one;
                        GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);
                        GetComponent<RectTransform>().localPosition = Vector3.zero;
                    }
                    else
                    {
                        transform.localScale = Vector3.one;
                        transform.localRotation = Quaternion.Euler(Vector3.zero);
                        transform.localPosition = Vector3.zero;
                    }

                    if (eLoopAnimation != AnimationsLoop.None)
                    {
						if (eLoopAnimation == AnimationsLoop.RUN_OUT_ANIMATION)
						{
							Deactivate();
						}
						else
						{
                        mAnimController.Play(eLoopAnimation.ToString(), 0, 0.0f);
                        mAnimController.speed = 1 / eLoopDuration;
						}
                    }
                    mStateHasChanged = true;
                }
                break;
            case State.Loop:
                break;
            case State.Out:
                if (mAnimController.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 && mState == State.Out)
                {
                    mState = State.None;
                    isDisabling = false;
                    gameObject.SetActive(false);
                }
                break;

        }

    }

    //public methods
    public void Activate()
    {
        // An object mid outro restarts its intro; one already looping is left alone.
        if (isDisabling == true)
        {
            StartAnimation();
            isDisabling = false;
        }
        else if (mState != State.Loop)
        {
            StartAnimation();
        }
    }
    public void Deactivate()
    {
        // With the component disabled or no out animation set, the object is hidden at once.
        if (!this.enabled || eOutAnimation == AnimationsInOut.None)
        {
            gameObject.SetActive(false);
            mState = State.None;
            isDisabling = false;
        }
        else
        {
            // Loads the controller when the object was never enabled, as StartAnimation does.
            Start();
            mAnimController.Play(eOutAnimation.ToString(), 0, 0.0f);
            mAnimController.speed = 1 / eOutDuration;
            mStateHasChanged = true;
            mState = State.Out;
            isDisabling = true;
        }
    }
    void OnDisable()
    {
        // A disabled object starts again from None, and OnEnable then plays the intro again.
        mState = State.None;
    }

    public void StartAnimation()
    {
        Start();
        // in case that this is destroying, then avoid the Start method, just stop animations.
        if (!mIsDestroying)
        {
            if (eInAnimation != AnimationsInOut.None)
            {
                mAnimController.Play(eInAnimation.ToString(), 0, 0.0f);
                mAnimController.speed = 1 / eInDuration;
                mStateHasChanged = true;
                mState = State.In;
            }
            else
            {
                // With no intro the loop starts directly; with no loop either, the state named
                // None is played.
                mAnimController.Play(eLoopAnimation.ToString(), 0, 0.0f);
                mAnimController.speed = 1 / eLoopDuration;
                mStateHasChanged = true;
                mState = State.Loop;
            }
        }
    }

    void OnDestroy()
    {
        mIsDestroying = true;
    }

    public void StopAnimation()
    {
        Start();
        mAnimController.Play("None", 0, 0);
    }

    public void Set(AnimationsInOut inAnim, float inAnimDuration, AnimationsLoop loopAnim, float loopAnimDuration, AnimationsInOut outAnim, float outAnimDuration)
    {
        eInAnimation = inAnim;
        eInDuration = inAnimDuration;

        eLoopAnimation = loopAnim;
        eLoopDuration = loopAnimDuration;

        eOutAnimation = outAnim;
        eOutDuration = outAnimDuration;

        StartAnimation();
    }
}
