/*
 * Moves this object's local position each frame by its velocity over time, optionally combined
 * with the main camera's CameraRuntime velocity, then wraps x to stay within one image width left
 * of its starting x, so a repeating image looks endless.
 */
using UnityEngine;

public class BackgroundScroll : MonoBehaviour {

	public Vector3 velocity;

	public float imageWidth;
	public float imageHeigth;

	public enum Mode
	{
		Velocity, VelocityAndCamera, VelocityMinusCamera, VelocityXCamera
	}
	public Mode mode;

    private Vector3 originalPosition;
    private Camera theMainCamera;

	// Use this for initialization
	void Start () 
	{


		theMainCamera = Camera.main;
		originalPosition = transform.localPosition;

		// Inspector widths are scaled by 1/100 into position units, so 512 becomes 5.12.
		imageWidth = imageWidth / 100f;
		imageHeigth = imageHeigth / 100f;
	}
	
	// Update is called once per frame
	void Update ()
	{
        switch(mode)
		{
		case Mode.Velocity:
			transform.localPosition += velocity * Time.deltaTime;
			break;
		case Mode.VelocityAndCamera:
			transform.localPosition += velocity * Time.deltaTime + Vector3.left * theMainCamera.GetComponent<CameraRuntime>().GetVelocity();
			break;
		case Mode.VelocityMinusCamera:
			transform.localPosition += velocity * Time.deltaTime - Vector3.left * theMainCamera.GetComponent<CameraRuntime>().GetVelocity();
			break;
		case Mode.VelocityXCamera:
			transform.localPosition += (theMainCamera.GetComponent<CameraRuntime>().GetVelocity() * velocity);
			break;

        }
		// With start x 0 and width 5.12, an x of -5.2 becomes -0.08; at most one width is shifted
		// per check, per frame.
		if(transform.localPosition.x > originalPosition.x)
		{
			transform.localPosition += Vector3.left * imageWidth;
		}

		if(transform.localPosition.x < originalPosition.x - imageWidth)
		{
			transform.localPosition += Vector3.right * imageWidth;
		}
	}
}
