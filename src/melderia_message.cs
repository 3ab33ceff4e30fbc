/*
 * A message list row. It sets the icon from a caller-supplied sprite dictionary, sets the content
 * and date texts, and hides the "new" tag for read messages.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class melderia_message : MonoBehaviour{
	public Image gameIcon;
	public GameObject tagNew;
	public Text topText, botText;
	public Button readMess;

	public void SetIcon(string imgName, Dictionary<string, Sprite>dic){
		gameIcon.sprite = dic [imgName];
	}

	public void SetText(string content,string date){
		topText.text = content;
		botText.text = date;
	}

	public void SetTag(bool _new){
		// This only hides the tag; true leaves it as it already is.
		if(!_new){
			tagNew.SetActive(false);
		}
	}
}
