/*
 * Holds the widgets of a chest in the pile, including its skull progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPileChest : MonoBehaviour {
	public Text gStatusText;
	public Image gImage;
	public Text gTimeText;

	public Image gGem;
	public Text gCost;
	
	public UIChestSkullBar gSkullBar;
}
