/*
 * Draws a map level dot as a UI Image. Setting isSelected scales the dot to full size or 0.7, and
 * Set picks the dot sprite and lights the three star images from the level's flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMapDot : MonoBehaviour {
	public Sprite tStar;
	public Sprite tStarGrey;
	public Sprite tDotGrey;
	public Sprite tDotOrange;
	public Sprite tDotCompleted;
	
	public Image[] gStars;
	
	private bool _isSelected;
	public bool isSelected 
	{
		get{ return _isSelected; }
		set
		{
			_isSelected= value;
			if( value )
			{
				GetComponent<RectTransform>().localScale = Vector2.one;
			}else
			{
				GetComponent<RectTransform>().localScale = new Vector2(0.7f, 0.7f);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Set( bool locked , bool completed , bool fog , bool item )
	{
		// Locked wins, so a locked level stays grey even with every flag set; the completed sprite
		// needs all three flags.
		if(locked)
			GetComponent<Image>().sprite = tDotGrey;
		else if(completed && fog && item)
			GetComponent<Image>().sprite = tDotCompleted;
		else GetComponent<Image>().sprite = tDotOrange;
		
		// Stars 0, 1 and 2 follow completed, fog and item in that order, so gStars needs at least
		// three entries.
		if(completed)
			gStars[0].sprite = tStar;
		else gStars[0].sprite = tStarGrey;
		
		if(fog)
			gStars[1].sprite = tStar;
		else gStars[1].sprite = tStarGrey;
		
		if(item)
			gStars[2].sprite = tStar;
		else gStars[2].sprite = tStarGrey;
	}
}
