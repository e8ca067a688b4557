/*
 * Draws an upgrade progress bar. Set picks the G sprite set once currentCards reaches
 * requiredCards, and the B set below that. It sizes the fill against its background and writes the
 * count as current/required.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICardProgressBar : MonoBehaviour {
	public Sprite tUpB;
	public Sprite tUpG;
	public Sprite tBarBgB;
	public Sprite tBarBgG;
	public Sprite tBarB;
	public Sprite tBarG;
	
	public Image gUP;
	public Image gBarBg;
	public Image gBar;
	
	public Text gText;
	
	// Use this for initialization
	void Start(){}
	
	// Update is called once per frame
	void Update(){}
	
	public void Set( int currentCards , int requiredCards )
	{
		if(currentCards >= requiredCards)
		{
			gUP.sprite = tUpG;
			gBarBg.sprite = tBarBgG;
			gBar.sprite = tBarG;
			gBar.rectTransform.sizeDelta = gBarBg.rectTransform.sizeDelta;
		}else
		{
			gUP.sprite = tUpB;
			gBarBg.sprite = tBarBgB;
			gBar.sprite = tBarB;
			// Fill width follows the ratio and the height is kept: 3 of 10 cards on a 300-wide
			// background gives a 90-wide fill.
			gBar.rectTransform.sizeDelta = new Vector2( gBarBg.rectTransform.sizeDelta.x * ((float)currentCards / (float)requiredCards)  , gBarBg.rectTransform.sizeDelta.y );
		}
		
		gText.text = currentCards+"/"+requiredCards;
	}
}
