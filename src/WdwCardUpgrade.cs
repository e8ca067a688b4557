/*
 * Plays a card upgrade. Upgrade fills in the current duration, cooldown, sprite, level and
 * progress, and 0.8 seconds later DelayedUpgrade tweens both numbers to their next-level values
 * and calls the card's Upgrade. One second after that the animation flag is set, and only then
 * does BtnScreen close the window and let WdwBag save and refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class WdwCardUpgrade : MonoBehaviour {
	public static float CARD_WIDTH = 160;
	
	public Image gItemCardColor;
	public Image gItemImage;
	public Text gLevel;
	public UICardProgressBar gProgressBar;
	
	public Text gCurrentTime;
	public Text gCurrentCoolDown;
	
	private Card mCard;
	
	/// <summary>
	/// Hex color placed in rich-text color tags for the upgrade deltas.
	/// </summary>
	private string greenColor = "84CE41FF";
	
	/// <summary>
	/// False from Upgrade until the delayed steps finish; while false, BtnScreen does nothing.
	/// </summary>
	private bool mAnimationHasEnded = true;
	
	void Start () {
	}
	
	void Update () {

	}
	
	public void Upgrade( Card card )
	{
		Invoke("DelayedUpgrade" , 0.8f);
		
		mCard = card;
					
		// Shows a sign and at most one decimal: 1.5 gives +1.5, -2 gives -2, and zero gives 0.
		gCurrentTime.text = CardManager.self.GetDurationCurrentLevel(mCard.type) + " <size=36>"+LangManager.GetTranslation("Mini_SECONDS")+"</size>  <color=#"+greenColor+">"+ CardManager.self.GetDurationForUpgrade(mCard.type).ToString("+####0.#;-####0.#;0") +"</color>";
		gCurrentCoolDown.text = CardManager.self.GetCooldownCurrentLevel(mCard.type) + " <size=36>"+LangManager.GetTranslation("Mini_SECONDS")+"</size>  <color=#"+greenColor+">"+ CardManager.self.GetCooldownForUpgrade(mCard.type).ToString("+####0.#;-####0.#;0") +"</color>";

		gItemImage.sprite = CardManager.GetPowerUpSprite(mCard.type);
		gItemImage.SetNativeSize();
					
		gItemImage.transform.parent.GetComponent<Image>().sprite = mCard.GetBackGroundSprite();
		
		gLevel.text = LangManager.GetTranslation("LEVEL")+( mCard.level+1);
		gProgressBar.Set( mCard.GetCurrentUpgradeCards() , mCard.GetRequiredUpgradeCards() );
		
		mAnimationHasEnded = false;
	}
	
	private void DelayedUpgrade()
	{
		//set the texts
		MyTween.TextNumbersAndShake( gCurrentTime.gameObject, (int)CardManager.self.GetDurationCurrentLevel(mCard.type), (int)CardManager.self.GetDurationNextLevel(mCard.type), 1, "", " <size=36>"+LangManager.GetTranslation("Mini_SECONDS")+"</size>  <color=#"+greenColor+">"+ CardManager.self.GetDurationForUpgrade(mCard.type).ToString("+####0.#;-####0.#;0") +"</color>" , SoundManager.SFX.KickFX);
		MyTween.TextNumbersAndShake( gCurrentCoolDown.gameObject, CardManager.self.GetCooldownCurrentLevel(mCard.type), CardManager.self.GetCooldownNextLevel(mCard.type), 1, "", " <size=36>"+LangManager.GetTranslation("Mini_SECONDS")+"</size>  <color=#"+greenColor+">"+ CardManager.self.GetCooldownForUpgrade(mCard.type).ToString("+####0.#;-####0.#;0") +"</color>" , SoundManager.SFX.NumberIncrease);
		
		// Runs after the tweens read their values, so the start and end numbers above come from
		// the old level.
		mCard.Upgrade();
		Invoke("AnimationHasEnded" , 1f);
	}
	
	private void AnimationHasEnded()
	{
		mAnimationHasEnded = true;
		
	}
	
	public void BtnScreen()
	{
		if(mAnimationHasEnded)
		{
			MyTools.Deactivate( gameObject );
			WdwBag.self.OnEndCardUpgrade();
		}
	}
}
