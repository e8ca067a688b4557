/*
 * Plays a checkpoint sign's reward effects the first time its trigger is entered: it enables the
 * sign animation, shows the confetti, swaps the star sprite and shows the title. mGotten turns
 * later entries into no-ops.
 */
using UnityEngine;

public class UICheckPointSign : MonoBehaviour {

    // Use this for initialization
    void Start () 
    {
	}

    // Update is called once per frame
    void Update () {
	
	}

    public void OnTriggerEnter()
    {
        if(!mGotten)
        {
            gSingAnimation.GetComponent<UIAnimationEffects2>().enabled = true;
            TriggerConfetti();
            TriggerEndSignAnimation();
            gTitleCP.SetActive(true);
            // A title above world y 7 is lowered by 0.55 units, and only once, since mGotten
            // blocks repeats.
            if (gTitleCP.transform.position.y > 7)
            {
                gTitleCP.transform.position += Vector3.down * 0.55f;
            }
                        
            mGotten = true;
        }
    }

    public void TriggerConfetti()
    {
        gConfetti.SetActive(true);
    }

    public void TriggerEndSignAnimation()
    {
        gStar.sprite = tCheckPontWhite;
    }

    public Sprite tCheckPontWhite;

    public UIAnimationEffects2 gSingAnimation;
    public SpriteRenderer gStar;
    public GameObject gConfetti;
    public GameObject gTitleCP;

    bool mGotten;
}
