/*
 * Places the progress-bar marker at a fraction of PROGRESS_BAR_WIDTH equal to the hero's x divided
 * by the level length, leaving out END_LEVEL_COLUMN's eight columns. Reset puts the counters back
 * to zero and restores the marker's default sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour 
{
	public static HUD self;

	public const float PROGRESS_BAR_WIDTH = 500f;

	public const int END_LEVEL_COLUMN = -8;
    
	public Image buyedItemImage;
    public Image activeItem;
    public Text activeItemTimerText;

    public Image progressBarPoint;
    public Sprite progressBarPointDefaultSprite;

    public Text coinsCounter;
    public Text fireOfGodCounter;

    public GameObject NABuyedItem;

    void Awake() { self = this; }

    // Use this for initialization
    void Start() 
    { 
    }

    // Update is called once per frame
    void Update() 
    {
        if (GameLevelRuntime.self != null)
        {
            // The marker reaches 500 when the hero's x equals (columnsLength - 8) * gridSize, and
            // it is not clamped beyond that.
            progressBarPoint.rectTransform.anchoredPosition = new Vector2(PROGRESS_BAR_WIDTH * (HeroScript.self.transform.position.x / ((GameLevelRuntime.self.columnsLength + END_LEVEL_COLUMN) * GameLevelRuntime.gridSize)), 0);
        }
        // If both singletons exist, this editor branch runs second and its position wins.
        if (GEditor.self != null)
        {
            progressBarPoint.rectTransform.anchoredPosition = new Vector2(PROGRESS_BAR_WIDTH * (HeroScript.self.transform.position.x / ((GEditor.self.columnsLength + END_LEVEL_COLUMN) * GEditor.gridSize)), 0);
        }
    }

    public void Reset()
    {
        coinsCounter.text = "0";
        fireOfGodCounter.text = "0";
        progressBarPoint.sprite = progressBarPointDefaultSprite;
    }
}
