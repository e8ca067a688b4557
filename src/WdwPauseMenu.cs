/*
 * Fills the pause window each time it is enabled, pausing the music, and unpauses the music when
 * the window is disabled. Saved level data from GameProgress is combined with what the hero
 * collected in this run for completion, the fire count, the level item, coins, gold and gems. The
 * stamp turns colored only when completion, the item and the full fire count all hold.
 */
using UnityEngine;
using UnityEngine.UI;

public class WdwPauseMenu : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {	
	}

    void OnEnable()
    {
        // Both calls use the non-power-up form, so while a power-up pause is active, closing this
        // window leaves the music paused.
        SoundManager.PauseMusic();

        // A dead hero cannot resume, so the button is disabled.
        if(HeroScript.self.state == HeroScript.State.Dead)
        {
            gBtnResume.interactable = false;
        }
        else
        {
            gBtnResume.interactable = true;
        }

        if(GameProgress.CurrentLevelData().completed)
        {
            gCheckStars[0].SetActive(true);
        }
        else
        {
            gCheckStars[0].SetActive(false);
        }

        // Saved count plus this run's count over the level total: 2 saved and 1 collected out of 5
        // shows "3/5".
        gFOGText.text = (GameProgress.CurrentLevelData().GetGotFireOfGod() + HeroScript.self.collectedFireOfGod) + "/" + GameProgress.CurrentLevelData().godfire.Length;

        if(GameProgress.CurrentLevelData().item || HeroScript.self.levelItem != null)
        {
            gCheckStars[2].SetActive(true);
        }
        else
        {
            gCheckStars[2].SetActive(false);
        }

        if(gCheckStars[0].activeSelf && gCheckStars[2].activeSelf && GameProgress.CurrentLevelData().GetGotFireOfGod() + HeroScript.self.collectedFireOfGod == GameProgress.CurrentLevelData().godfire.Length)
        {
            gStamp.sprite = tStampColor;
        }
        else
        {
            gStamp.sprite = tStampGrey;
        }

        gCoinsGotText.text = HeroScript.self.collectedCoins.ToString();
        gCoinsText.text = GameProgress.self.gold.ToString();
        gGemsText.text = GameProgress.self.gems.ToString();

        gCheckPointText.text = LangManager.GetTranslation("CHECKPOINT") + " " + GameLevelRuntime.self.GetCheckPointCost();

        // Enabled only once a checkpoint has been reached and the gems cover its cost; a cost of 3
        // with 2 gems leaves the button disabled.
        if(GameLevelRuntime.self.mLastCheckpointGotten > 0 && GameProgress.self.gems >= GameLevelRuntime.self.GetCheckPointCost())
        {
            gBtnCheckPoint.interactable = true;
        }
        else
        {
            gBtnCheckPoint.interactable = false;
        }
    }

    void OnDisable()
    {
        SoundManager.UnPauseMusic();
    }

    void BtnCheckPoint()
    {
        GameLevelRuntime.self.BtnCheckPoint();
    }


    public GameObject[] gTopStars;
    public GameObject[] gCheckStars;
    public Text gFOGText;

    public Image gStamp;
    public Sprite tStampGrey;
    public Sprite tStampColor;

    public Button gBtnResume;
    public Button gBtnCheckPoint;
    public Text gCheckPointText;
    public Text gCoinsGotText;
    public Text gCoinsText;
    public Text gGemsText;
}
