/*
 * Holds a slot's top and bottom images and its timer text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIngameSlot : MonoBehaviour {
	public Image gTop;
	public Image gBot;
	public Text gTimer;
}
