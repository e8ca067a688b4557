/*
 * Shows the end-of-level title. The title bar is hidden each time the object is enabled, and
 * ShowMessageByStars shows it with a translated message chosen by the current level's star count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEndLevelTitle : MonoBehaviour {
	public GameObject gTitleBar;
	public Text gUpperText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		gTitleBar.SetActive (false);
	}
	
	public void ShowMessageByStars()
	{
		gTitleBar.SetActive (true);
		// One star always, plus one each for hasAllFogs and item, so the count runs 1 to 3 and
		// every case has a message.
		int stars=1;
		if (GameProgress.self.userWorld [GameProgress.self.currentLevel].hasAllFogs)
						stars++;
		if (GameProgress.self.userWorld [GameProgress.self.currentLevel].item)
						stars++;
						
		switch (stars) {
						case 1: gUpperText.text = LangManager.GetTranslation("SAVED!");break;
						case 2: gUpperText.text = LangManager.GetTranslation("WELL_DONE!!");break;
						case 3: gUpperText.text = LangManager.GetTranslation("AMAZING!!!");break;
		}
		
	}
}
