/*
 * Fills the card info panel from a Card and CardManager: name, 1-based level, rarity, description,
 * upgrade gold cost, art and progress. When the card has enough copies and CardManager allows an
 * upgrade, the stats show current values with green upgrade deltas, and the button is enabled only
 * if the player's gold covers the cost. Otherwise the stats show current values in seconds and the
 * button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBagCardInfo : MonoBehaviour {
	public const float CARD_WIDTH = 160f;

	public Text gName;
	public Text gLevel;
	public Text gRarity;
	public Text gDescription;
	public Text gUpgradeCost;
	public Text gUpgradeTime;
	public Text gUpgradeCoolDown;
	public Text gUpgradePower;
	public Image gRarityBackground;
	public Image gPowerUp;
	public UICardProgressBar gProgressBar;
	public Button gUpgradeButton;
	private Card mCard;
	/// <summary>
	/// Hex RRGGBBAA colour placed in the rich-text color tags around upgrade deltas.
	/// </summary>
	private string greenColor = "84CE41FF";

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	  	
	}

	public void SetCard(Card card)
	{
		CardManager cm = CardManager.self;

		mCard = card;
		gName.text = card.GetName();
		gLevel.text = LangManager.GetTranslation("LEVEL") +  " " + (mCard.level + 1).ToString();
		gRarity.text = LangManager.GetTranslation("RARITY") +  ":  " + LangManager.GetTranslation(card.rarity.ToString());
		gDescription.text = card.GetDescription();
		gUpgradeCost.text = cm.GetGoldNextLevel(card.type).ToString();
		gRarityBackground.sprite = card.GetBackGroundSprite();
		gPowerUp.sprite = card.GetPowerUpSprite();
		gProgressBar.Set(card.GetCurrentUpgradeCards(),card.GetRequiredUpgradeCards());

		if(card.GetCurrentUpgradeCards() >= card.GetRequiredUpgradeCards() && cm.CanBeUpgraded(card.type))
		{
			// The format prints signed values with at most one decimal and a plain 0: 2 becomes
			// +2, -0.5 stays -0.5, and 0 prints as 0.
			gUpgradeTime.text = LangManager.GetTranslation("DURATION") +  ":  <color=#ffffff>" + cm.GetDurationCurrentLevel(card.type) + "</color>" + "  <color=#" + greenColor + ">(UP " + cm.GetDurationForUpgrade(card.type).ToString("+####0.#;-####0.#;0") + ")</color>";
			gUpgradeCoolDown.text = LangManager.GetTranslation("RELOAD") +  ":  <color=#ffffff>" + cm.GetCooldownCurrentLevel(card.type) + "</color>" + "  <color=#" + greenColor + ">(UP " + cm.GetCooldownForUpgrade(card.type).ToString("+####0.#;-####0.#;0") + ")</color>";
			// The power line is left empty when the card type has no power name.
			gUpgradePower.text = cm.GetPowerName(card.type) == string.Empty ? string.Empty : cm.GetPowerName(card.type) + ":  <color=#ffffff>" + cm.GetPowerCurrentLevel(card.type).ToString() + "</color>";
			if(GameProgress.self.gold >= cm.GetGoldNextLevel(card.type) )
			{
				gUpgradeButton.interactable = true;
			}
			else
			{
				gUpgradeButton.interactable = false;
			}
		}
		else
		{
			gUpgradeButton.interactable = false;
			gUpgradeTime.text = LangManager.GetTranslation("DURATION") +  ":  <color=#ffffff>" + cm.GetDurationCurrentLevel(card.type) + " "+ LangManager.GetTranslation("Mini_SECONDS") + "</color>";
			gUpgradeCoolDown.text = LangManager.GetTranslation("RELOAD") +  ":  <color=#ffffff>" + cm.GetCooldownCurrentLevel(card.type) + " " + LangManager.GetTranslation("Mini_SECONDS") + "</color>";
			if(cm.GetPowerName(card.type) == string.Empty)
			{
				gUpgradePower.text = string.Empty;
			}
			else
			{
				gUpgradePower.text = cm.GetPowerName(card.type) + ":  <color=#ffffff>" + cm.GetPowerCurrentLevel(card.type).ToString() + "</color>";
			}
		}
	}
}
