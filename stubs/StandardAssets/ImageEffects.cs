// Stand-in for the Standard Assets image effects that Card.cs switches on the cameras: components with
// the fields the game sets; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : UnityEngine.MonoBehaviour
	{
	}

	public class MotionBlur : UnityEngine.MonoBehaviour
	{
		public float blurAmount;
	}
}
