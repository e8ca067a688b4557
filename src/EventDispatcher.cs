/*
 * Static events let senders and listeners stay unaware of each other: any code calls an On...
 * method, which raises the matching event only when at least one handler is subscribed. Because
 * the events are static, handlers stay registered until removed and are not tied to any instance
 * of this component.
 */
using UnityEngine;

public class EventDispatcher : MonoBehaviour
{

    public delegate void FadeEnd(bool isFadeIn);
    public static event FadeEnd FadeEndEvent;

    public delegate void CameraMovement(bool val);
    public static event CameraMovement CameraMovementEvent;

    public delegate void CinematicEnd();
    public static event CinematicEnd CinematicEndEvent;

    public delegate void Tutorial_WriteText();
    public static event Tutorial_WriteText WriteTextTutorialEvent;

    public static void OnCameraFadeEnd(bool isFadeIn)
    {
        if (FadeEndEvent != null)
            FadeEndEvent(isFadeIn);
    }

    public static void OnCameraMoving(bool val)
    {
        if (CameraMovementEvent != null)
        {
            CameraMovementEvent(val);
        }
    }

    public static void OnCinematicEnd()
    {
        if(CinematicEndEvent != null)
        {
            CinematicEndEvent();
        }
    }

    public static void OnWriteTextTutorialEnd()
    {
        if(WriteTextTutorialEvent != null)
        {
            WriteTextTutorialEvent();
        }
    }
}
