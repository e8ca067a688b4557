/*
 * Relays 2D trigger enter, stay and exit events from this object's collider to methods named by
 * string on chosen GameObjects, passing the other Collider2D; an event with no target object is
 * ignored.
 */
using UnityEngine;

public class TriggerEventLinker2D : MonoBehaviour
{
    public GameObject onTriggerEnterObject;
    public string onTriggerEnterFunction;

    public GameObject onTriggerStayObject;
    public string onTriggerStayFunction;

    public GameObject onTriggerExitObject;
    public string onTriggerExitFunction;

    void Start ()
    {
	
	}

    void Update()
    {
	
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (onTriggerEnterObject != null)
        {
            // A name that no component on the target defines makes SendMessage log an error under
            // its default options.
            onTriggerEnterObject.SendMessage(onTriggerEnterFunction, collider);
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (onTriggerStayObject != null)
        {
            onTriggerStayObject.SendMessage(onTriggerStayFunction, collider);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (onTriggerExitObject != null)
        {
            onTriggerExitObject.SendMessage(onTriggerExitFunction, collider);
        }
    }
}
