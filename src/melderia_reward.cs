/*
 * A reward popup with gold and chip amounts. Close and accept are wired in Start to destroy it,
 * while OnShow and OnHide only toggle its active state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class melderia_reward : MonoBehaviour {


	public GameObject popup;
	public GameObject goldGroup, chipGroup;
	public Text gold, chip;
	public Text annouce;
	public Button btnAccept;
	public Button btnClose;

	void Start () {

		popup.SetActive (true);
		btnClose.onClick.AddListener(() => {
			OnClose();
		});
		btnAccept.onClick.AddListener(() => {
			OnClose();
		});
	}

	public void OnClose(){
		Destroy (popup);
	}

	public void OnShow(){
		popup.SetActive (true);
	}

	public void OnHide(){
		popup.SetActive (false);
	}

}
