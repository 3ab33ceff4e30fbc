/*
 * A general dialog. Start activates the popup and wires close, reject and accept to destroy it.
 * The setters change the content text, the layout type and the button captions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class melderia_popup : MonoBehaviour {

	public Text text_small, text_big;
	public Button background;
	public Button btnClose;
	public Button btnReject, btnAccept; 
	public GameObject btnAcceptGO, btnRejectGO;
	public Text btnRejectText, btnAcceptText;
	public GameObject popup, layout_small, layout_big, layout_tab;
	public GameObject txtTitle, panelBig;
	private Text contentText;

	void Start () {

		popup.SetActive (true);
		btnClose.onClick.AddListener(() => {
			OnClose();
		});
		btnReject.onClick.AddListener(() => {
			OnClose();
		});
		btnAccept.onClick.AddListener(() => {
			OnClose();
		});
	}

	public void OnClose(){
		// Destroy removes the popup object, while OnHide only deactivates it, so a hidden popup
		// can be shown again.
		Destroy (popup);
	}

	public void OnHide(){
		popup.SetActive (false);
	}

	public void SetText(string _text){
		contentText.text = (_text);
		Vector3 size = panelBig.GetComponent <RectTransform>().sizeDelta;
		// The panel height becomes the text's preferred height divided by 25, and the width is
		// kept. For example, a height of 500 gives 20.
		panelBig.GetComponent <RectTransform>().sizeDelta = new Vector2(size.x, contentText.preferredHeight/25);
	}

	public void SetType(string _type){
		// "oneButton" hides accept, sets the reject caption to close, and centres reject
		// horizontally on the popup. Any other value changes nothing.
		if (_type == "oneButton") {
			btnAcceptGO.SetActive (false);
			btnRejectText.text = "Đóng";
			Vector3 pos = btnReject.transform.position;
			btnReject.transform.position = new Vector3 (popup.transform.position.x, pos.y, pos.z);

		}
	}

	public void SetButtonText(string textReject, string textAccept){
		// A null argument keeps the existing caption, so one caption can be changed alone.
		if(textAccept!=null){
			btnAcceptText.text = textAccept;
		};
		if(textReject != null){
			btnRejectText.text = textReject;
		}
	}

}
