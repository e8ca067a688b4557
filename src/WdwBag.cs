/*
 * Runs the bag window: it lays out every card in two scrolling sections, shows the handbag slots,
 * and handles buying slots, upgrading cards and placing cards in slots. Card and slot data live in
 * CardManager and HandBagManager; this class changes that data and redraws through Refresh or
 * RefreshSlots. BtnCardUse switches mState to UseCard, and the next tap on an enabled slot places
 * mSelectedCard there. Gold spent here is reported to GameAnalytics as a sink.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class WdwBag : MonoBehaviour {
	/// <summary>
	/// Set in Awake so the upgrade window can call OnEndCardUpgrade.
	/// </summary>
	public static WdwBag self;
	
	public enum State{None, Normal, UseCard};
	
	public GameObject 		pUIBagCard;
	public GameObject 		gScrollContainer;
	public GameObject 		gUnlockedCardsTitle;
	public UIBagCardInfo 	gCardInfo;
	
	public UIBagSlot[] gSlots;
	public GameObject wdwBuySlot;
	public Text wdwBuySlotCost;
	
	public WdwCardUpgrade wdwCardUpgrade;
	
	public GameObject wdwLocked;
	public GameObject wdwHandbag;
	public GameObject wdwScrollView;

	public State mState = State.Normal;
	
	/// <summary>
	/// Shared by the info, upgrade and slot flows. BtnCardUpgrade relies on BtnCardInfo having set
	/// it.
	/// </summary>
	private Card  mSelectedCard;
	
	void Awake()
	{
		self=this;
	}
	
	void Start () 
	{
		// Every slot click calls BtnBuySlot with that slot's index, and BtnBuySlot decides what
		// the tap means.
		for(int i=0; i<gSlots.Length;i++)
			gSlots[i].GetComponent<UIButtonOnX>().Set( UIButtonOnX.EventTypes.Click , gameObject , "BtnBuySlot" , i );
	}
	
	void Update () {}
	
	void OnEnable()
	{
		// The bag stays locked until the last unlocked level is at least 3.
		if (GameProgress.GetLastUnlockedLevel () >= 3) 
		{
			wdwLocked.SetActive(false);
			
			wdwHandbag.SetActive(true);
			wdwScrollView.SetActive(true);
			Refresh ();
				
		}else
		{
			wdwLocked.SetActive(true);
			
			wdwHandbag.SetActive(false);
			wdwScrollView.SetActive(false);
			
		}
	}
	
	public void Refresh()
	{		
		float margin=20;
		//delete previous cards
		for( int index = 0 ; index < gScrollContainer.transform.childCount ;index ++ )
		{
			// Only objects tagged UIBagCard are removed. Destroy is deferred to the end of the
			// frame, so the child count and indexes stay valid inside this loop.
			if( gScrollContainer.transform.GetChild(index).tag == "UIBagCard")
			Destroy( gScrollContainer.transform.GetChild(index).gameObject ) ;
			
		}
		
		float CARDOFFSETX = 180;
		float CARDOFFSETY = 245;
		
		float UNLOCKEDCARDSMARGIN = 500;
		float currentYOffset = -125; 
		
		
		
		Card []cards = CardManager.self.cards;
		
		GameObject tuiCard;
		
		
		//UNLOCKED CARDS
		int unlockedCardsCount=0;
		for( int index = 0 ; index < cards.Length ; index ++ )
		{
			if( cards[index].state == Card.State.kEnabled || cards[index].state == Card.State.kInHandbag )
			{
				tuiCard = Object.Instantiate( pUIBagCard );
				tuiCard.transform.SetParent(gScrollContainer.transform, false);
				// Cards fill two rows column by column: counts 0, 1, 2 and 3 land at (20,-125),
				// (20,-370), (200,-125) and (200,-370).
				tuiCard.GetComponent<RectTransform>().anchoredPosition= new Vector2( CARDOFFSETX * (unlockedCardsCount/2) + margin , currentYOffset - (CARDOFFSETY * (unlockedCardsCount%2)) ); 
				
				tuiCard.GetComponent<UIBagCard>().SetCard( cards[index] );
				
				unlockedCardsCount++;
			}
		}
		

		// Used columns times 180 plus 40, with a floor of 500: 5 unlocked cards use 3 columns and
		// give 580, while 2 cards give 220, raised to 500.
		float lockedCardsMargin = (unlockedCardsCount/2 + unlockedCardsCount%2) * CARDOFFSETX + 40;
		if(lockedCardsMargin< UNLOCKEDCARDSMARGIN)
			lockedCardsMargin=UNLOCKEDCARDSMARGIN;
		
		gUnlockedCardsTitle.GetComponent<RectTransform>().anchoredPosition= new Vector2( lockedCardsMargin , 0 ); 
		
		
		
		//LOCKED CARDS
		unlockedCardsCount = 0;
		// The counter is reused here, so locked cards start again at column 0 from the
		// lockedCardsMargin offset.
		for( int index = 0 ; index < cards.Length ; index ++ )
		{
			if( cards[index].state == Card.State.kDisabled || cards[index].state == Card.State.kHidden )
			{
				tuiCard = Object.Instantiate( pUIBagCard );
				tuiCard.transform.SetParent(gScrollContainer.transform, false);
				tuiCard.GetComponent<RectTransform>().anchoredPosition= new Vector2( lockedCardsMargin+CARDOFFSETX * (unlockedCardsCount/2) , currentYOffset - (CARDOFFSETY * (unlockedCardsCount%2)) ); 
				
				tuiCard.GetComponent<UIBagCard>().SetCard( cards[index] );
				
				unlockedCardsCount++;
			}
		}
		
		
		// 3 locked cards at offset 500 give a width of 2*180+500 = 860.
		gScrollContainer.GetComponent<RectTransform>().sizeDelta = new Vector2( (unlockedCardsCount/2 + unlockedCardsCount%2) * CARDOFFSETX + lockedCardsMargin , gScrollContainer.GetComponent<RectTransform>().sizeDelta.y );
		
		
		for( int i=0; i<HandBagManager.self.slots.Length; i++)
			gSlots[i].SetSlot( HandBagManager.self.slots[i] );
	}
	
	public void BtnCard()
	{
		SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
		if( mState == State.UseCard)
		{
			mState = State.Normal;
			
			StopAssignSlotAnimation();
		}
	}
	
	public void BtnCardInfo( Card card)
	{
		SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
		mSelectedCard = card;
		gCardInfo.transform.parent.gameObject.SetActive(true);
		
		gCardInfo.SetCard(card);

		
		if( mState == State.UseCard)
		{
			mState = State.Normal;
			
			StopAssignSlotAnimation();
		}
	}
	
	
	public void BtnCardInfoClose()
	{
		SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
		gCardInfo.transform.parent.gameObject.SetActive(false);
	}
	
	public void BtnCardUpgrade()
	{
		SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
		CardManager cardManager = CardManager.self;
		
		// If copies, gold or CanBeUpgraded fall short, the tap only plays the sound. Gold is
		// charged here, the level rises later in WdwCardUpgrade, and saving waits for
		// OnEndCardUpgrade.
		if( mSelectedCard.GetCurrentUpgradeCards() >= mSelectedCard.GetRequiredUpgradeCards() && GameProgress.self.gold >= cardManager.GetGoldNextLevel(mSelectedCard.type)
			&& cardManager.CanBeUpgraded(mSelectedCard.type) )
		{
			gCardInfo.transform.parent.gameObject.SetActive(false);
			GameProgress.self.gold -= cardManager.GetGoldNextLevel(mSelectedCard.type);
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Gold", cardManager.GetGoldNextLevel(mSelectedCard.type), mSelectedCard.type.ToString(), mSelectedCard.level.ToString());
			wdwCardUpgrade.gameObject.SetActive(true);
			wdwCardUpgrade.Upgrade(mSelectedCard);
		}
	}
	
	public void OnEndCardUpgrade()
	{
		GameProgress.self.Save();
		Refresh();
	}
	
	public void BtnCardUse( Card card )
	{
		switch( mState )
		{
			case State.Normal:
				// Only cards that are enabled or already in the handbag can enter UseCard, and a
				// second tap cancels it.
				if( card.state == Card.State.kEnabled || card.state == Card.State.kInHandbag)
				{
					SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
					
					mState = State.UseCard;
					mSelectedCard = card;
					
					for(int i=0; i<gSlots.Length; i++)
					{
						// Disabled slots are for sale, so they neither animate nor take the card.
						if(HandBagManager.self.slots[i].state != HandBagManager.HandbagSlot.State.kDisabled)
						{
							gSlots[i].GetComponent<UIAnimationEffects>().enabled=true;
							
							MyTools.Activate(gSlots[i].gameObject);
						}
					}
				}
			break;
			case State.UseCard:
				mState=State.Normal;
				
				StopAssignSlotAnimation();
			break;
		}
	}
	
	public void BtnBuySlot(int btnIndex)
	{
		switch( mState )
		{
			case State.Normal:
				if(HandBagManager.self.slots[btnIndex].state == HandBagManager.HandbagSlot.State.kDisabled)
				{
					SoundManager.PlayFX( SoundManager.SFX.Click, false, 1f);
					wdwBuySlot.SetActive(true);
					wdwBuySlotCost.text = "X"+HandBagManager.self.PriceOfSlot();
					
					if(GameProgress.self.gold >= HandBagManager.self.PriceOfSlot())
					{
						wdwBuySlotCost.transform.parent.GetComponent<Button>().interactable = true;
						wdwBuySlotCost.transform.parent.GetComponent<UIButtonOnX>().Set( UIButtonOnX.EventTypes.Click , gameObject , "BtnConfirmBuySlot" , btnIndex );
					}
					else
					{
						// Without enough gold the confirm button is greyed out and its click
						// target cleared.
						wdwBuySlotCost.transform.parent.GetComponent<Button>().interactable = false;
						wdwBuySlotCost.transform.parent.GetComponent<UIButtonOnX>().Set( UIButtonOnX.EventTypes.Click , null , string.Empty , 0 );
					}
				}
			break;
			case State.UseCard:
				if(HandBagManager.self.slots[btnIndex].state == HandBagManager.HandbagSlot.State.kDisabled)
					return;
			
				SoundManager.PlayFX( SoundManager.SFX.ApplyItem, false);
					
				// Moving card A from slot 0 onto slot 1, which holds B, leaves B enabled, slot 0
				// empty and slot 1 holding A. Picking A's own slot clears that slot and then
				// refills it, so a card never ends up in more than one slot.
				if(HandBagManager.self.slots[btnIndex].state == HandBagManager.HandbagSlot.State.kInUse)
					HandBagManager.self.slots[btnIndex].card.state = Card.State.kEnabled;
				
				for(int i=0; i<HandBagManager.self.slots.Length; i++)
				{
					if(HandBagManager.self.slots[i].card == mSelectedCard)
					{
						HandBagManager.self.slots[i].card = null;
						HandBagManager.self.slots[i].state = HandBagManager.HandbagSlot.State.kEnabled;
					}
						
				}
					
					
				HandBagManager.self.slots[btnIndex].card = mSelectedCard;
				HandBagManager.self.slots[btnIndex].state = HandBagManager.HandbagSlot.State.kInUse;
					
				mSelectedCard.state = Card.State.kInHandbag;
				
				
				StopAssignSlotAnimation();
				
				mState = State.Normal;
				
				RefreshSlots();
					
			break;
		}	
	}
	
	/// <summary>
	/// Covers the same non-disabled slots that BtnCardUse animated, and resets any rotation the
	/// effect left behind.
	/// </summary>
	private void StopAssignSlotAnimation()
	{
		for(int i=0; i<gSlots.Length; i++)
		{
			if(HandBagManager.self.slots[i].state != HandBagManager.HandbagSlot.State.kDisabled)
			{
				gSlots[i].GetComponent<UIAnimationEffects>().enabled = false;
				
				gSlots[i].GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);
			}
		}
	}
	
	public void BtnConfirmBuySlot(int btnIndex)
	{
		// Gold is checked again when the purchase is confirmed. Price and unlocked count are read
		// before EnableSlot, so the charge and the logged event match.
		if(GameProgress.self.gold >= HandBagManager.self.PriceOfSlot())
		{
			SoundManager.PlayFX( SoundManager.SFX.BuySlot );
			GameProgress.self.gold -= HandBagManager.self.PriceOfSlot();
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Gold", HandBagManager.self.PriceOfSlot(), "HandBagSlot", HandBagManager.self.unlockedSlots.ToString());
			HandBagManager.self.EnableSlot(btnIndex);
				
			RefreshSlots();
				
			wdwBuySlot.SetActive(false);
		}
	}
	
	private void RefreshSlots()
	{
		for(int i=0; i<gSlots.Length; i++)
			gSlots[i].Refresh();
	}
	
	public void BtnCloseWdwBuySlot()
	{
		wdwBuySlot.SetActive (false);
	}
}
