using UnityEngine;
using UnityEngine.UI;

public class UIChestSkullBar : MonoBehaviour {
	public RectTransform gBar;
	public Text gBarText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Set( int currentSkulls , int requiredSkulls )
	{
		// Width is a fraction of the parent; requiredSkulls of zero divides by zero.
		gBar.sizeDelta = new Vector2( gBar.parent.GetComponent<RectTransform>().sizeDelta.x * ((float)currentSkulls / (float)requiredSkulls) , gBar.sizeDelta.y );
		gBarText.text = currentSkulls+"/"+requiredSkulls;
	}
}
