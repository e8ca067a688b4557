/*
 * Forwards one chosen pointer or collider-click event to another GameObject through SendMessage.
 * Set stores the receiver, the method name and one or two int values, and picks the event type.
 * Each handler checks that type and calls OnEvent, which sends value1 alone or both values wrapped
 * in TwoIntegers. With the default type None, no event is forwarded.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonOnX : MonoBehaviour,
                           IPointerDownHandler, IEventSystemHandler,
                           IPointerUpHandler, IPointerExitHandler,
                           IPointerClickHandler, IPointerEnterHandler
{
    // Settings in UnityEditor
    public enum EventTypes
    {
        None = 0,
        Click = 1,
        Down = 2,
        Up = 3,
        Enter = 4,
        Exit = 5,
        ColliderClick = 6
    }

    /// <summary>
    /// SendMessage carries a single argument, so two values travel as one object.
    /// </summary>
    public class TwoIntegers
    {
        public int intOne;
        public int intTwo;

        public TwoIntegers(int intOne, int intTwo)
        {
            this.intOne = intOne;
            this.intTwo = intTwo;
        }
    }

    // Programado
    GameObject receiver;
    string funcName;
    int value1;
    int value2;
    
    public EventTypes currentEventType = EventTypes.None;
    bool usingOneValue = true;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// A later Set replaces the earlier setup, so the component forwards only one event type at a
    /// time.
    /// </summary>
    public void Set(EventTypes eventType, GameObject sendTo, string functionName, int value)
    {
        receiver = sendTo;
        funcName = functionName;
        value1 = value;
        currentEventType = eventType;
        usingOneValue = true;
    }
    public void Set(EventTypes eventType, GameObject sendTo, string functionName, int value1, int value2)
    {
        receiver = sendTo;
        funcName = functionName;
        this.value1 = value1;
        this.value2 = value2;
        currentEventType = eventType;
        usingOneValue = false;
    }

    void OnEvent()
    {
        if (usingOneValue)
        {
            if (receiver != null)
            {
                // Under Unity's default options SendMessage logs an error when no component on the
                // receiver has a method of this name.
                receiver.SendMessage(funcName, value1);
            }
        }
        else
        {
            if (receiver != null)
            {
                receiver.SendMessage(funcName, new TwoIntegers(value1, value2));
            }
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (currentEventType == EventTypes.Click)
            OnEvent();
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (currentEventType == EventTypes.Down)
            OnEvent();
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (currentEventType == EventTypes.Up)
            OnEvent();
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (currentEventType == EventTypes.Enter)
            OnEvent();
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (currentEventType == EventTypes.Exit)
            OnEvent();
    }

    /// <summary>
    /// Needs a Collider on this object, and fires when the mouse is pressed and released over it.
    /// </summary>
    void OnMouseUpAsButton()
    {
        if (currentEventType == EventTypes.ColliderClick)
            OnEvent();
    }
}
