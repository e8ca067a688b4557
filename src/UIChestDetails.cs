/*
 * Holds the widgets of a chest details panel. Its only behavior, BtnXClose, plays the click sound
 * and deactivates the panel's own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChestDetails : MonoBehaviour {
	public Image gChestImage;
	public Text gChestName;
	
	public Text gGoldQuantity;
	public Text gCardQuantity;
	public Text gCardRareQuantity;
	public Text gCardEpicQuantity;
	public Text gRemainingTimeTitle;
	public Text gRemainingTime;
	
	public Text gCost;
	
	public Button gBtnBuy;
	public Button gBtnUnlockOpen;
	public Text gBtnUnlockText;
	
	public GameObject gAlMenos;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void BtnXClose()
	{
		SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
		gameObject.SetActive (false);
	}
	
}
