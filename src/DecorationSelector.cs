using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a scrollable, column-packed grid of the sprites in one decoration library. It reports the
/// clicked sprite index to GEditor.
/// </summary>
public class DecorationSelector : MonoBehaviour {
	// window container must be a Scrollrect
	public GameObject contentPanel;
	public GameObject decorationUIPrefab;
	public GameObject editorGameObject;
	private int currentLibrary;

	private void Start(){
		currentLibrary = 0;
		LoadColumns(currentLibrary);
	}

	private void Update(){
	}

	// Loads the sprite mosaic of the current decoration library
	private void LoadColumns(int n){
		RectTransform r = contentPanel.GetComponent<RectTransform>();
		// The library name comes from the current index, so the argument n is not used here.
		object[] spriteList = Resources.LoadAll("dec_" + Decoration.textureFiles[currentLibrary]);
		
		// Are there probable errors if the sprites of the levels don't all have same size
		// In case such a thiings occure fix it manually here
		spriteList = MyTools.CleanSpriteArray(spriteList);

		int k = 0;
		float w = 0;
		float h = 0;
		float offsetX = 0;

		foreach(Sprite sprite in spriteList){
			// We must instantiate a gameobject to allow Click() event
			GameObject o = Instantiate(decorationUIPrefab);
			RectTransform oTransform = o.GetComponent<RectTransform>();
			
			// Set panel hierarchy
			o.transform.SetParent(contentPanel.transform, false);
			oTransform.localScale = Vector3.one;

			// Send click values
			UIButtonOnX b = o.GetComponent<UIButtonOnX>();
			// The button index k is the sprite's position in the cleaned array. That position is
			// the sprite index sent to ChangeDecorationTexture.
			b.Set(UIButtonOnX.EventTypes.Click, this.gameObject, "OnClickElement", k);

			// Set sprite as gameobject prefab for instance sprite
			Image s = o.GetComponent<Image>();
			s.sprite = sprite;
			s.SetNativeSize();

			// Position objects in a packed fashion
			if( r.sizeDelta.y - h < oTransform.sizeDelta.y ){
				offsetX += w;
				oTransform.localPosition = new Vector3(offsetX, 0, 0);
				w = oTransform.sizeDelta.x;
				h = oTransform.sizeDelta.y;
			}else{
				oTransform.localPosition = new Vector3(offsetX, h, 0);
				h += oTransform.sizeDelta.y;
				if(oTransform.sizeDelta.x > w){
					w = oTransform.sizeDelta.x;
				}
			}
			k++;
		}

		// Fix it size so scrolling seams okay
		r.sizeDelta = new Vector3(offsetX + w, r.sizeDelta.y, 0);
	}



	/// <summary>
	/// Destroy runs at the end of the frame, so the old buttons still exist while the new ones are
	/// built.
	/// </summary>
	private void RefreshColumns(){
		foreach(Transform t in contentPanel.transform){
			Destroy(t.gameObject);
		}
		LoadColumns(currentLibrary);
	}

	public void NextBtn(){
		if(currentLibrary < Decoration.textureFiles.Length - 1){
			currentLibrary++;
			RefreshColumns();
		}
	}

	public void PrevioudBtn(){
		if(currentLibrary > 0){
			currentLibrary--;
			RefreshColumns();
		}
	}

	public void CloseBtn(){
		gameObject.SetActive(false);
		editorGameObject.SendMessage("SetActive", true);
	}

	void OnClickElement(int v){
		editorGameObject.GetComponent<GEditor>().ChangeDecorationTexture(currentLibrary, v);
		CloseBtn();
	}
}
