using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds next and previous labels for the map clouds.
/// </summary>
public class UIMapClouds : MonoBehaviour {
	public Text gNext;
	public Text gPrevious;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
