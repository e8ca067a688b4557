/*
 * Settings window that mirrors SoundManager's music and FX toggles and the current language.
 * Refresh runs on every enable and after each toggle, reading the 0 to 1 volumes: a nonzero value
 * shows a green ON button, and zero shows a red-tinted pink OFF button. Every handler plays the
 * click effect first. The language buttons close the language window, set
 * LangManager.currentLanguage and ask GameNewMainMenu to re-enable its UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class WdwSettings : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
    {
	}

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        // Exact comparison works because SwitchMusic stores 0, which becomes -80 dB and reads back
        // as exactly 0.
        if(SoundManager.self.eMusicVolume != 0)
        {
            gMusicBtn.image.sprite = tGreenBtn;
            gMusicBtn.image.color = Color.white;
            gMusicText.text = LangManager.GetTranslation("MUSIC") +": ON";
        }
        else
        {
            gMusicBtn.image.sprite = tPinkBtn;
            gMusicBtn.image.color = Color.red;
            gMusicText.text = LangManager.GetTranslation("MUSIC") +": OFF";
        }

        if(SoundManager.self.eFXVolume != 0)
        {
            gFXBtn.image.sprite = tGreenBtn;
            gFXBtn.image.color = Color.white;
            gFXText.text = LangManager.GetTranslation("SOUNDFX") +": ON";
        }
        else
        {
            gFXBtn.image.sprite = tPinkBtn;
            gFXBtn.image.color = Color.red;
            gFXText.text = LangManager.GetTranslation("SOUNDFX") +": OFF";
        }
        
        // The key is built from the language enum's name, such as "LangName_English".
        gLangText.text = LangManager.GetTranslation("LangName_" + LangManager.currentLanguage);
    }
    
    public void BtnClose()
    {
        // The click plays on SoundManager's source, so deactivating this window right after does
        // not cut it off.
        SoundManager.PlayFX(SoundManager.SFX.Click, false);
        gameObject.SetActive(false);
    }
    
    public void BtnMusic()
    {
        SoundManager.PlayFX(SoundManager.SFX.Click, false);
        
        // Refresh follows the toggle so the button and label show the new state.
        SoundManager.SwitchMusic();
        
        Refresh();
    }
    
    public void BtnFx()
    {
        SoundManager.PlayFX(SoundManager.SFX.Click, false);
        
        // Same order as music: toggle first, then Refresh reads the updated FX value.
        SoundManager.SwitchFX();
        
        Refresh();
    }

    public void BtnLang()
    {
        SoundManager.PlayFX(SoundManager.SFX.Click, false);

        wdwLang.SetActive(true);
    }

    public void BtnCloseLangWdw()
    {
        SoundManager.PlayFX(SoundManager.SFX.Click, false);

        wdwLang.SetActive(false);
    }

    public void BtnEnglish()
    {
        SoundManager.PlayFX(SoundManager.SFX.Click, false);

        wdwLang.SetActive(false);

        // Only this value changes here; the language window is already hidden before the main menu
        // re-enables its UI.
        LangManager.currentLanguage = SystemLanguage.English;

        GameNewMainMenu.self.ReenableUI();

    }

    public void BtnSpanish()
    {
        SoundManager.PlayFX(SoundManager.SFX.Click, false);

        wdwLang.SetActive(false);

        LangManager.currentLanguage = SystemLanguage.Spanish;
        
        GameNewMainMenu.self.ReenableUI();
        
    }

    public Button gMusicBtn;
    public Button gFXBtn;

    public Text gMusicText;
    public Text gFXText;
    public Text gLangText;

    public Sprite tGreenBtn;
    public Sprite tPinkBtn;

    public GameObject wdwLang;
}
