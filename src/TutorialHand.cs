using UnityEngine;

public class TutorialHand : MonoBehaviour
{
    public GameObject gFingerShadow;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Shows the shadow and hides it again in the same call, for a touch triggered by the
    /// animation.
    /// </summary>
    void AnimEventTouchScreen()
    {
        MyTools.Activate(gFingerShadow);
        MyTools.Deactivate(gFingerShadow);
    }
    /// <summary>
    /// Called by animation events by name, so renaming these breaks the animation clips.
    /// </summary>
    void AnimEventShadowOn()
    {
        MyTools.Activate(gFingerShadow);
    }
    void AnimEventShadowOff()
    {
        MyTools.Deactivate(gFingerShadow);
    }
}
