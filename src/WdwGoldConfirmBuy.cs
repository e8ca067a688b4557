using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm window for a gold pack; WdwStore fills it and binds the buy button.
/// </summary>
public class WdwGoldConfirmBuy : MonoBehaviour
{
	public Image gImage;
	public Text gQuestionText;
	public Text gCost;
	public Button gBtnBuy;

	public void BtnXClose()
	{
		SoundManager.PlayFX(SoundManager.SFX.Click);
		gameObject.SetActive(false);
	}
}
