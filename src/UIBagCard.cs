/*
 * Drives one card in the bag grid. SetCard fills in the art, a 1-based level label and upgrade
 * progress, then labels the action button Upgrade on green when the card has enough copies, or
 * Info on blue otherwise. It then starts or stops the blinking new marker. Taps on the card move
 * mState between Normal and Buttons, and only one card's button row is open at a time. BtnUse sets
 * SlotAssing, so the next tap reports to WdwBag and closes the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBagCard : MonoBehaviour {
	public const float CARD_WIDTH = 160f;
	
	public GameObject uiCardBackground;
	public Image uiItemImage;
	public Text uiLevelText;
	public GameObject gButtons;
	public UICardProgressBar gProgressBar;
	public Text gBtnInfoUpgrade;
	public Sprite tBtnBlue;
	public Sprite tBtnGreen;
	public GameObject gIsNew;

	/// <summary>
	/// Lift applied when a card whose anchored y is below -300 opens; restoring mInitialPosition
	/// undoes it.
	/// </summary>
	private Vector2 mButtonOpenedOffset = new Vector2(0f,75f);

	public enum State { Normal = 0, Buttons, SlotAssing, Info, };

	private State mState = State.Normal;
	/// <summary>
	/// Anchored position recorded when the button row opens. Vector2.zero counts as nothing
	/// recorded, so no restore happens before the first opening.
	/// </summary>
	private Vector2 mInitialPosition;

	private Card mCard;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	  	
	}

	/// <summary>
	/// Restarts the 0.5 s blink whenever the card is shown; also called from SetCard. A blink
	/// already running is cancelled first, so a second call does not stack a second repeat.
	/// </summary>
	void OnEnable()
	{
		CancelInvoke("SwitchIsNewSign");
		if (mCard != null && mCard.mIsNew)
		{
			gIsNew.SetActive(true);
			InvokeRepeating("SwitchIsNewSign", 0.5f, 0.5f);
		}
		else
		{
			gIsNew.SetActive(false);
		}
	}

	/// <summary>
	/// Flips the marker on each 0.5 s tick.
	/// </summary>
	void SwitchIsNewSign()
	{
		gIsNew.SetActive(!gIsNew.activeSelf);
	}

	public void SetCard(Card card)
	{
		mCard = card;
		uiCardBackground.GetComponent<Image>().sprite = card.GetBackGroundSprite();
		uiItemImage.GetComponent<Image>().sprite = card.GetPowerUpSprite();
		uiLevelText.text = LangManager.GetTranslation("LEVEL") + " " + (card.level + 1).ToString();

		gProgressBar.Set(card.GetCurrentUpgradeCards(),card.GetRequiredUpgradeCards());

		if(card.GetCurrentUpgradeCards() >= card.GetRequiredUpgradeCards())
		{
			gBtnInfoUpgrade.text = LangManager.GetTranslation("UPGRADE");
			gBtnInfoUpgrade.transform.parent.GetComponent<Image>().sprite = tBtnGreen;
		}
		else
		{
			gBtnInfoUpgrade.text = LangManager.GetTranslation("INFO");
			gBtnInfoUpgrade.transform.parent.GetComponent<Image>().sprite = tBtnBlue;
		}

		OnEnable();
	}

	public void BtnCard()
	{
		// Disabled or cooling-down cards ignore taps.
		if (mCard.state != Card.State.kDisabled && mCard.state != Card.State.kCoolingDown)
		{
			transform.SetAsLastSibling();

			switch (mState)
			{
			case State.Normal:
			WdwBag.self.BtnCard();
			// This card is among its parent's children, so BtnCloseBtns runs on it too. That
			// restores any earlier lift before mInitialPosition is recorded again below.
			CloseOtherCardButtons();
			gButtons.SetActive(true);
				gProgressBar.gameObject.SetActive(false);
			mState = State.Buttons;
			mInitialPosition = GetComponent<RectTransform>().anchoredPosition;
				if (GetComponent<RectTransform>().anchoredPosition.y < -300)
				{
					GetComponent<RectTransform>().anchoredPosition += mButtonOpenedOffset;
				}
				break;
			case State.Buttons:
			gButtons.SetActive(false);
				gProgressBar.gameObject.SetActive(true);
				mState = State.Normal;
			SoundManager.PlayFX(SoundManager.SFX.Click, false, 1f);
			if (mInitialPosition != Vector2.zero)
			{
				GetComponent<RectTransform>().anchoredPosition = mInitialPosition;
			}
				break;
			case State.SlotAssing:
				WdwBag.self.BtnCard();
				gButtons.SetActive(false);
				gProgressBar.gameObject.SetActive(true);
				mState = State.Normal;
				if (mInitialPosition != Vector2.zero)
				{
					GetComponent<RectTransform>().anchoredPosition = mInitialPosition;
				}
				break;
			}
		}
	}

	void CloseOtherCardButtons()
	{
		foreach (Transform child in transform.parent) 
		{
			if (child.GetComponent<UIBagCard>() != null)
			{
				child.GetComponent<UIBagCard>().BtnCloseBtns();
			}
		}
	}

	public void BtnInfo()
	{
		WdwBag.self.BtnCardInfo(mCard);
		// Stops the blink, along with any other invoke on this card; clearing mIsNew keeps
		// OnEnable from restarting it.
		CancelInvoke();
		gIsNew.SetActive(false);
		mCard.mIsNew = false;
	}

	public void BtnUse()
	{
		mState = State.SlotAssing;
		WdwBag.self.BtnCardUse(mCard);
	}

	public void BtnCloseBtns()
	{
		gButtons.SetActive(false);
		gProgressBar.gameObject.SetActive(true);
		mState = State.Normal;
		if(mInitialPosition != Vector2.zero)
		{
			GetComponent<RectTransform>().anchoredPosition = mInitialPosition;
		}
	}

}
