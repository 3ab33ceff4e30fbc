/*
 * Opens Global's fanpage URL on pointer down. The URL is read once in Awake, and a null or empty
 * URL does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class melderia_button_web : MonoBehaviour, IPointerDownHandler {

	public string url;
	public  void OnPointerDown(PointerEventData eventData){
		OpenInNewTab ();
	}

	void Awake () {
		url = Global._G.fanpage;
	}

	public void OpenInNewTab(){
		if (!string.IsNullOrEmpty (url)) {
			Application.OpenURL (url);
		}
	}
}
