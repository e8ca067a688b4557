using UnityEngine;

public class DestroyOnAnimationCompleted : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
	}

    // Update is called once per frame
    void Update () {
	
	}

    /// <summary>
    /// Public and parameterless so an animation event can call it by name. It destroys the whole
    /// GameObject.
    /// </summary>
    public void AnimationCompleted()
    {
        Destroy(this.gameObject);
    }
}
