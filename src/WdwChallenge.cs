/*
 * A debug button posts a form asking the server to list levels by last and logs the reply or the
 * error, with an activity indicator shown while waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WdwChallenge : MonoBehaviour 
{
	private const string LUCKYMAN_API_URL = "game-server.example/luckymanapi.php";

	public GameObject gActivityIndicator;
	
	void Start () {}
	void Update () {}
	
	public void BtnDebugServer()
	{
		StartCoroutine(ListLevels());
	}
	
	IEnumerator ListLevels()
	{
		var form = new WWWForm();
				
		form.AddField("action", "listLevels");
		form.AddField("by","last");
		
		gActivityIndicator.SetActive(true);
		
		var www= new WWW(LUCKYMAN_API_URL, form);
		// Suspends the coroutine until the request finishes.
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
        {
             Debug.LogError(www.error+" "+www.text);
		}else
		{
			Debug.Log("Server returned= "+www.text);
		}
		
		gActivityIndicator.SetActive(false);
	}

}
