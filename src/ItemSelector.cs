/*
 * Builds the editor's item palette: one button per entry of Item.spriteIndex, in two rows that
 * scroll sideways, each showing the matching sprite from the items resources. Clicking a button
 * sets that item type in the editor, and pressing it reports the type to GEditor.self. The button
 * index is used directly as the Item.Types value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelector : MonoBehaviour
{
	public GameObject contentPanel;
	public GameObject editorGameObject;
	public GameObject itemUIPrefab;
	private object[] sprites;

	private void Start()
	{
		sprites = Resources.LoadAll("items");
		sprites = MyTools.CleanSpriteArray(sprites);

		LoadItems();
	}
	
	void Update ()
	{
	
	}

	void LoadItems()
	{
        int offsetPixels = 110; //offset to center items in panel
        int rowsPerColumn = 2;

        for (int i = 0; i < Item.spriteIndex.Length; i++)
		{
			GameObject itemUI = Instantiate(itemUIPrefab);
			RectTransform rectPrefab = itemUI.GetComponent<RectTransform>();
			
			itemUI.transform.SetParent(contentPanel.transform, false);
			rectPrefab.localScale = Vector3.one;
			
			UIButtonOnX btnScript = itemUI.GetComponent<UIButtonOnX>();
			// The prefab's existing UIButtonOnX handles clicks, and a second one added here
			// handles pointer-down.
			btnScript.Set(UIButtonOnX.EventTypes.Click, gameObject, "OnClickElement", i);
            btnScript = itemUI.AddComponent<UIButtonOnX>();
            btnScript.Set(UIButtonOnX.EventTypes.Down, gameObject, "OnBtnDownElement", i);

			Image img = itemUI.GetComponent<Image>();
			img.sprite = sprites[Item.spriteIndex[i]] as Sprite;

            // Item i goes to column i/2 and row i%2, 110 pixels apart, so item 5 sits at (220,
            // -220).
            rectPrefab.localPosition = new Vector3(offsetPixels * (i / rowsPerColumn), -(offsetPixels) * ((i % rowsPerColumn) + 1), 0.0f);
        }

        RectTransform scrollTransform = contentPanel.GetComponent<RectTransform>();
        // The width rounds up to whole columns, so five items need three columns, 330 pixels.
        if (Item.spriteIndex.Length % rowsPerColumn > 0)
            scrollTransform.sizeDelta = new Vector2((Item.spriteIndex.Length / rowsPerColumn + 1) * offsetPixels, scrollTransform.sizeDelta.y);
        else
            scrollTransform.sizeDelta = new Vector2((Item.spriteIndex.Length / rowsPerColumn) * offsetPixels, scrollTransform.sizeDelta.y);
    }

	void OnClickElement(int element)
	{
		Item.Types type = (Item.Types)element;
		editorGameObject.GetComponent<GEditor>().ChangeItemType(type);
	}

	public void CloseBtn()
	{
		gameObject.SetActive(false);
		editorGameObject.SendMessage("SetActive", true);
    }

    void OnBtnDownElement(int index)
    {
        GEditor.self.UpdateOnBtnDownItemSelector((Item.Types)index);
    }
}
