/*
 * Copies a sorting order and a sorting layer name set in the Inspector onto the object's
 * MeshRenderer once, at Start.
 */
using UnityEngine;

public class OrderLayerMesh : MonoBehaviour 
{
	public int sortingOrder;
	public string layerName;

	// Use this for initialization
	void Start () 
	{
		MeshRenderer meshRen = GetComponent<MeshRenderer>();
		meshRen.sortingOrder = sortingOrder;
		meshRen.sortingLayerName = layerName;
	}

	void Update ()
	{
	}
}
