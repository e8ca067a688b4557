using UnityEngine;

/// <summary>
/// Copies another object's position every frame, per axis. It converts between screen and world
/// space when only one of the two has a RectTransform.
/// </summary>
public class Follow : MonoBehaviour
{
    // properties
    public GameObject gGameObjectToFollow;

    // private variables
    bool follow_x_;
    bool follow_y_;
    Vector3 offset_;

    public void ResetConfig()
	{
        follow_x_ = follow_y_ = true;
        offset_ = Vector3.zero;
    }

    public void Configure(GameObject object_to_follow, bool follow_x, bool follow_y, float pos_x, float pos_y, Vector3 offset)
	{
        // A null target clears the configuration and stops following.
        if (object_to_follow == null)
        {
            gGameObjectToFollow = null;
            ResetConfig();
            return;
        }

        gGameObjectToFollow = object_to_follow;
        follow_x_ = follow_x;
        follow_y_ = follow_y;
        offset_ = offset;

        // Unfollowed axes are set once here from pos_x and pos_y. From then on update_position
        // keeps the current value on those axes.
        if (!follow_x_)
		{
            transform.position = new Vector3(pos_x, transform.position.y, transform.position.z);
        }
        if (!follow_y_)
        {
            transform.position = new Vector3(transform.position.x, pos_y, transform.position.z);
        }

        update_position();
    }

	private void update_position()
	{
		Vector3 vPosition;
		bool bIsTheGoUIElement = gGameObjectToFollow.GetComponent<RectTransform>() != null;
		bool bAmIUIElement = gameObject.GetComponent<RectTransform>() != null;
		if (bIsTheGoUIElement)
		{
			if (bAmIUIElement) //the go is UI element and i'm an UI element
			{
				vPosition = gGameObjectToFollow.transform.position;
			}
			else //the go is UI element and i'm not an UI element
			{
				// The followed UI element's position is used as a screen point and projected
				// through Camera.main onto that element's rectangle plane.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(gGameObjectToFollow.GetComponent<RectTransform>(), (Vector2)gGameObjectToFollow.transform.position, Camera.main, out vPosition);
			}
		}
		else
		{
			if (bAmIUIElement) //the go is not UI element and i'm an UI element
			{
				// WorldToScreenPoint returns a Vector2, so z becomes 0 here.
				vPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, gGameObjectToFollow.transform.position);
			}
			else //the go is not UI element and i'm not an UI element
			{
				vPosition = gGameObjectToFollow.transform.position;
			}
		}

		if (!follow_x_)
        {
            vPosition.x = transform.position.x;
        }
        if (!follow_y_)
        {
            vPosition.y = transform.position.y;
        }
        transform.position = vPosition + offset_;
    }

    // Use this for initialization; Awake runs as the component is added, before a Configure call
    void Awake ()
    {
        ResetConfig();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (gGameObjectToFollow != null)
		{
            update_position();
        }
    }
}
