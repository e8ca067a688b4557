using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End-of-level window: the run's coins, fires and item under the title; continuing goes back to
/// the story map.
/// </summary>
public class WdwEndOfLevelCount : MonoBehaviour
{
	public Text gCoinsText;
	public Text gFOGText;
	public GameObject gCheckLevelItem;
	public UIEndLevelTitle gTitle;

	/// <summary>
	/// The window is shown before the title is set, since the title hides itself when enabled.
	/// </summary>
	public void StartAnimation()
	{
		gameObject.SetActive(true);
		gCoinsText.text = HeroScript.self.collectedCoins.ToString();
		gFOGText.text = HeroScript.self.collectedFireOfGod.ToString();
		gCheckLevelItem.SetActive(HeroScript.self.levelItem != null);
		gTitle.ShowMessageByStars();
	}

	public void BtnContinue()
	{
		SoundManager.PlayFX(SoundManager.SFX.Click);
		gameObject.SetActive(false);
		GameNewMainMenu.self.LevelCompleted();
	}
}
