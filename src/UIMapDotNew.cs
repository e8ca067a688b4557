/*
 * Draws a map level dot with SpriteRenderers instead of UI Images. Setting isSelected scales the
 * transform to full size or 0.7, and Set picks the dot sprite and lights three star renderers from
 * the level's flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMapDotNew : MonoBehaviour {
	public Sprite tStar;
	public Sprite tStarGrey;
	public Sprite tDotGrey;
	public Sprite tDotOrange;
	public Sprite tDotCompleted;
	
	public SpriteRenderer[] gStars;
	
	public Text gLevelNumber;
	
	private bool _isSelected;
	public bool isSelected 
	{
		get{ return _isSelected; }
		set
		{
			_isSelected= value;
			if( value )
			{
				transform.localScale = Vector2.one;
			}else
			{
				transform.localScale = new Vector2(0.7f, 0.7f);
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
		// Locked takes precedence, and the completed dot needs completed, fog and item together.
		// Stars 0 to 2 follow those three flags in that order.
		if(locked)
			GetComponent<SpriteRenderer>().sprite = tDotGrey;
		else if(completed && fog && item)
			GetComponent<SpriteRenderer>().sprite = tDotCompleted;
		else GetComponent<SpriteRenderer>().sprite = tDotOrange;
		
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
