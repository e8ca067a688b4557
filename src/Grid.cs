using UnityEngine;

public class Grid : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
		// Wraps the grid every 1.04 units against the parent's position, so a finite grid seems
		// endless; at x=3.12 the offset is 0.
		transform.localPosition = new Vector3(-transform.parent.position.x % GEditor.gridSize, -transform.parent.position.y % GEditor.gridSize, 1.0f);
    }
}
