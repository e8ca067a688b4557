/*
 * Editor panel that changes GEditor.self.levelSpeed in steps of 0.01, held between 0.1 and 2.0,
 * and shows the value. Because the keypad plus and minus keys are read with GetKey, the step
 * repeats every frame while a key is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelConfig : MonoBehaviour
{
	public GameObject editorGO;
	public GameObject scrollable;
	public GameObject scrollableContent;
	public GameObject dropdownBtnText;
	public GameObject dropdownButtonPrefab;
	public GameObject dropdownScrollBar;
	public GameObject speedText;
	private GEditor editor;

	private void Start()
	{
		editor = editorGO.GetComponent<GEditor>();
	}

	void OnEnable()
	{
		speedText.GetComponent<Text>().text = GEditor.self.levelSpeed.ToString();
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.KeypadPlus))
		{
			BtnMoreSpeed();
		}

		if (Input.GetKey(KeyCode.KeypadMinus))
		{
			BtnLessSpeed();
		}

	}

	public void BtnElementClicked(int index)
	{
	}

	public void BtnMoreSpeed()
	{
		GEditor.self.levelSpeed += 0.01f;
		
		// The step goes through GEditor.self but the clamp goes through editor, so both must refer
		// to the same object for the limit to hold.
		if(editor.levelSpeed > 2.0f)
		{
			editor.levelSpeed = 2.0f;
		}
		
		speedText.GetComponent<Text>().text = GEditor.self.levelSpeed.ToString();
	}

	public void BtnLessSpeed()
	{
		GEditor.self.levelSpeed -= 0.01f;
		
		if(editor.levelSpeed < 0.1f)
		{
			editor.levelSpeed = 0.1f;
		}

		speedText.GetComponent<Text>().text = GEditor.self.levelSpeed.ToString();
	}

	public void BtnDropdown()
	{
		if(!scrollable.activeSelf)
		{
            scrollable.SetActive(true);
        }
	}

	public void DropdownSelection()
	{
    }

	public void BtnClose()
	{
		gameObject.SetActive(false);
		editor.SetActive(true);
	}


}
