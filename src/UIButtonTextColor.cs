/*
 * Recolours the Text on the first child as the pointer enters, leaves, presses or releases the
 * object. A release returns to hover, since the pointer is still over it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

public class UIButtonTextColor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler 
{ 
	public Color normal;
	public Color hover;
	public Color pressed;
	private Text theText;

  public void OnPointerEnter(PointerEventData eventData) {
		theText.color = hover;
  }

  public void OnPointerExit(PointerEventData eventData) {
		theText.color = normal;
  }

  public void OnPointerDown(PointerEventData eventData) {
		theText.color = pressed;
  }

  public void OnPointerUp(PointerEventData eventData) {
		theText.color = hover;
  }

	void Start () {
		// Child 0 must exist and carry a Text.
		theText = transform.GetChild (0).GetComponent<Text> ();
	}
}
