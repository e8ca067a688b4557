/*
 * Sets the camera's orthographic size to Screen.height / 200 at Start and again whenever the
 * screen height changes, so 1080 pixels gives a size of 5.4.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraPixelPerfect : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        screenHeight = Screen.height;
        Resize();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(screenHeight != Screen.height)
        {
            screenHeight = Screen.height;
            Resize();
        }
	}

    void Resize()
    {
		Debug.Log("SW=" + screenHeight.ToString());
        Camera cam = GetComponent<Camera>();

		cam.orthographicSize =  Screen.height/200f;
    }

    int screenHeight;
}
