/*
 * Undo button that reveals a redo button while pressed. On release, the pointer's x picks redo
 * above 64 and undo otherwise. Leaving the button hides the redo button, so a later release
 * performs neither action. The canUndo and canRedo setters colour their labels with eActiveColor
 * when true and black when false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class uiBtnUndo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public GameObject gRedoBtn;
	public FileManager gFileManager;
	public Text gUndoText;
	public Text gRedoText;
	public Color eActiveColor;
	
	private bool mCanUndo;
	private bool mCanRedo;

	public bool canUndo
	{
		set
		{
			mCanUndo = value;
			if(mCanUndo)
			{
				gUndoText.color = eActiveColor;
			}
			else
			{
				gUndoText.color = Color.black;
			}
		}
		get
		{
			return mCanUndo;
		}
	}
	
	public bool canRedo
	{
		set
		{
			mCanRedo = value;
			if(mCanRedo)
			{
				gRedoText.color = eActiveColor;
			}
			else
			{
				gRedoText.color = Color.black;
			}
		}
		get
		{
			return mCanRedo;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}


	public void OnPointerDown (PointerEventData ped)
	{
		gRedoBtn.SetActive(true);
    }

	public void OnPointerUp (PointerEventData ped)
	{
		if(gRedoBtn.activeSelf)
		{
			// Dividing by lossyScale turns the screen position into the button's unscaled units
			// before it is compared with 64.
			Vector2 point = new Vector2(ped.position.x / GetComponent<RectTransform>().lossyScale.x, ped.position.y / GetComponent<RectTransform>().lossyScale.y);
			
			// Redo
			if(point.x > 64)
			{
				gFileManager.Redo();
			}
			// Undo
			else
			{
				gFileManager.Undo();
			}
		}
		
		gRedoBtn.SetActive(false);
		
    }

	public void OnPointerExit (PointerEventData ped)
	{
		gRedoBtn.SetActive(false);
    }
}
