/*
 * Shows the power-up handbag during play and turns a press on a slot followed by a release outside
 * the bag into activating that slot's card. Start wires each button's Down event to BtnDownPowerUp
 * with its index. OnEnable redraws every slot from HandBagManager's slot states, and during a game
 * level Update ticks each card and redraws its slot for the ready, working or cooldown state.
 * Slots and buttons are matched by index, so HandBagManager.self.slots needs at least as many
 * entries as powerUpBtns.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandBagIngame : MonoBehaviour 
{
	public enum State {Normal, Dragging};
	public State state;

	public static HandBagIngame self;

	public UIIngameSlot[] powerUpBtns;
	GameObject powerUpInstance;
	/// <summary>
	/// Index of the slot pressed, read when the drag ends.
	/// </summary>
	int mButtonDownSlot;

	public Sprite tSlotEmpty;
	
	public Sprite tSlotCooldown;

	private  const float barWidth = .085f;

    /// <summary>
    /// Color32 channels are 0 to 255, so disabled slots get a dark, mostly transparent tint.
    /// </summary>
    private Color mSlotEmptyColor = new Color32(35,35,35,35);

	void Awake() { self = this; }
	
	void Start()
	{
		for (int i = 0; i < powerUpBtns.Length; i++)
		{
			powerUpBtns[i].GetComponent<UIButtonOnX>().Set( UIButtonOnX.EventTypes.Down, this.gameObject, "BtnDownPowerUp", i );
		}

	}

	/// <summary>
	/// Snapshot of the manager's slot array taken in OnEnable and used for background sprites in
	/// Update.
	/// </summary>
	HandBagManager.HandbagSlot[] mHBslot;

	/// <summary>
	/// Runs on every enable, including after a revive, so the slot visuals are rebuilt from the
	/// current handbag.
	/// </summary>
	void OnEnable()
	{
		if (HandBagManager.self != null)
		{
            //se toma de nuevo el handbag cuando se revive
			mHBslot = HandBagManager.self.slots;
            
			for(int i=0; i<powerUpBtns.Length; i++)
			{
				switch(HandBagManager.self.slots[i].state)
				{
				case HandBagManager.HandbagSlot.State.kDisabled:
					powerUpBtns[i].GetComponent<Image>().sprite = tSlotEmpty;
					powerUpBtns[i].GetComponent<Image>().color = mSlotEmptyColor;
					foreach(Transform tran in powerUpBtns[i].transform)
					{
						tran.gameObject.SetActive(false);
					}
					
					break;
				case HandBagManager.HandbagSlot.State.kEnabled:
					powerUpBtns[i].GetComponent<Image>().sprite = tSlotEmpty;
                    powerUpBtns[i].GetComponent<Image>().color = Color.white;
					foreach(Transform tran in powerUpBtns[i].transform)
					{
						tran.gameObject.SetActive(false);
					}

					break;
				case HandBagManager.HandbagSlot.State.kInUse:
                    powerUpBtns[i].GetComponent<Image>().sprite = mHBslot[i].card.GetBackGroundSprite();
                    powerUpBtns[i].GetComponent<Image>().color = Color.white;
					SetPowerupSprite( powerUpBtns[i].gTop, HandBagManager.self.slots[i].card.GetPowerUpSprite() );
					SetPowerupSprite( powerUpBtns[i].gBot, HandBagManager.self.slots[i].card.GetPowerUpSpriteGrey() );
					powerUpBtns[i].gTop.gameObject.SetActive(true);
					powerUpBtns[i].gBot.gameObject.SetActive(true);
					powerUpBtns[i].gTimer.gameObject.SetActive(false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only acts on a sprite change. It sets the native size at unit scale and then halves the
	/// scale, so every icon shows at half its native size with a full fill.
	/// </summary>
	void SetPowerupSprite( Image image, Sprite sprite )
	{
		if (image.sprite != sprite)
		{
			image.fillAmount = 1.0f;
			image.GetComponent<RectTransform>().localScale = Vector3.one;
			image.sprite = sprite;
			image.SetNativeSize();
			image.GetComponent<RectTransform>().localScale = Vector3.one * 0.5f;
		}
	}


	void Update () 
	{
		switch (state)
		{
        case State.Normal : break;
		case State.Dragging :
		{
			if (state == State.Dragging && Input.GetMouseButtonUp(0) )
			{
				// Releasing inside the bag cancels; only a release outside its rectangle activates
				// the card.
				if(! RectTransformUtility.RectangleContainsScreenPoint( GetComponent<RectTransform>(), Input.mousePosition ) )
				{
					HandBagManager.self.slots[mButtonDownSlot].card.Activate();

                    if (TutorialManager.self != null) TutorialManager.self.DraggingOnSlot();
				}
				
				state = State.Normal;
			}
			break;
		}
		}

        // Cards are ticked only in a game level, so their timers do not advance in the editor.
        if (GameLevelRuntime.self != null)
        {
            foreach (HandBagManager.HandbagSlot slot in HandBagManager.self.slots)
            {
                if (slot.card != null)
                {
                    slot.card.Update();

                    switch (slot.card.state_in_game_)
                    {
                        case Card.StateInGame.kReady:
                            // IndexOf recovers the slot's position so the matching button can be
                            // updated.
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].GetComponent<Image>().sprite = mHBslot[System.Array.IndexOf(HandBagManager.self.slots, slot)].card.GetBackGroundSprite();
                            SetPowerupSprite(powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTop, slot.card.GetPowerUpSprite());
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTimer.gameObject.SetActive(false);
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTop.fillAmount = 1f;
                            break;
                        case Card.StateInGame.kWorking:
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].GetComponent<Image>().sprite = tSlotCooldown;
                            SetPowerupSprite(powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTop, slot.card.GetPowerUpSpriteGrey());
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTimer.gameObject.SetActive(true);
                            // "N0" shows the remaining active time rounded to a whole number.
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTimer.text = (slot.card.GetActiveTimeRemaining()).ToString("N0");
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTop.fillAmount = slot.card.GetCooldownTimeRemainingNormalized();
                            break;
                        case Card.StateInGame.kCoolDown:
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].GetComponent<Image>().sprite = tSlotCooldown;
                            SetPowerupSprite(powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTop, slot.card.GetPowerUpSpriteGrey());
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTimer.gameObject.SetActive(false);
                            powerUpBtns[System.Array.IndexOf(HandBagManager.self.slots, slot)].gTop.fillAmount = slot.card.GetCooldownTimeRemainingNormalized();
                            break;
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Only cards in the working state are deactivated; ready and cooling cards are left as they
	/// are.
	/// </summary>
	public void DeactivateAllCards()
	{
        for (int i = 0; i < HandBagManager.self.slots.Length; ++i)
        {
            if (HandBagManager.self.slots[i].card != null && HandBagManager.self.slots[i].card.state_in_game_ == Card.StateInGame.kWorking)
            {
                HandBagManager.self.slots[i].card.Deactivate();
            }
        }
	}
    
	/// <summary>
	/// Empty slots never start a drag.
	/// </summary>
	public void BtnDownPowerUp( int btnIndex )
	{	
        if (HandBagManager.self.slots[btnIndex].card != null)
        {
            state = State.Dragging;
            mButtonDownSlot = btnIndex;
        }
	}
	
    //debe ser llamado por el giff
	public void ResetCoolDowns()
	{
		for (int i=0; i < HandBagManager.self.slots.Length; ++i ) 
		{
			if(HandBagManager.self.slots[i].card != null)
			{
				HandBagManager.self.slots[i].card.ResetCoolDown();
			}
		}
	}
		
	
}
