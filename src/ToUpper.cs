using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no behaviour; both Unity callbacks are empty.
/// </summary>
public class ToUpper : MonoBehaviour {

    // Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
