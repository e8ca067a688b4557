using UnityEngine;
using UnityEngine.UI;

public class testRandom : MonoBehaviour {

	public Text text;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Buton()
    {
        // The int overload excludes its upper bound, so this shows 0 to 4.
        text.text = Random.Range(0, 5).ToString();
    }
}
