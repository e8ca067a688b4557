using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the tutorial column's text, exit button and ready label.
/// </summary>
public class UIBetaTutorialColumn : MonoBehaviour
{
	public Text textBoxText ;
	public GameObject btnExit ;

	public Text textReady ;
}
