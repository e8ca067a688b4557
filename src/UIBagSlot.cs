/*
 * Shows one handbag slot. SetSlot stores the slot data and redraws it. Refresh then picks the
 * frame sprite, buy label and card icon from the slot's state and card: a disabled slot is drawn
 * as one to buy, an empty slot gets the default frame, and a filled slot gets the card's
 * background, icon and level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBagSlot : MonoBehaviour {
	public const float CARD_WIDTH=160f;
	
	public Image uiItemImage;
	public Text uiLevelText;
	public GameObject uiBuyText;
	
	public Sprite tDefaultSlotSprite;
	public Sprite tBuySlotSprite;
	
	private Card mCard=null;
	private HandBagManager.HandbagSlot mSlot=null;
	
	// Use this for initialization
	void Start (){}
	
	// Update is called once per frame
	void Update (){}
	
	public void SetSlot(HandBagManager.HandbagSlot slot)
	{
		mSlot = slot;
		Refresh();
	}
	
	/// <summary>
	/// Needs SetSlot to have run first, since it reads mSlot. The card is read again each time, so
	/// changes made straight to the slot data appear.
	/// </summary>
	public void Refresh()
	{
		mCard = mSlot.card;
		switch(mSlot.state)
		{
			case HandBagManager.HandbagSlot.State.kDisabled:
				GetComponent<Image>().sprite = tBuySlotSprite;
				uiBuyText.SetActive(true);
				uiItemImage.gameObject.SetActive(false);
			break;
			default:
				if(mCard==null)
				{
					uiBuyText.SetActive(false);
					GetComponent<Image>().sprite = tDefaultSlotSprite;
					uiItemImage.gameObject.SetActive(false);
				}else
				{
					uiBuyText.SetActive(false);
				
					GetComponent<Image>().sprite = mCard.GetBackGroundSprite();
					uiItemImage.gameObject.SetActive(true);
					
					uiItemImage.sprite = mCard.GetPowerUpSprite();
					uiItemImage.SetNativeSize();
				
					// Levels are stored from zero, so a card at level 2 shows as level 3.
					uiLevelText.text = LangManager.GetTranslation("LEVEL")+" "+(mCard.level+1);
				}
			break;
		}
	}
}
