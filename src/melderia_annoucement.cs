/*
 * Builds an announcement popup with one cloned tab button per SystemMessage. Clicking a tab shows
 * its content and moves the highlight onto it. Closing the popup stores the "show on start" toggle
 * in PlayerPrefs under "display".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class melderia_annoucement : MonoBehaviour {


	public _PopupMessage PopUp;
	public Button ButtonTab;
	public GameObject TabView;
	public Text ContentView;
	public GameObject Hightlight;
	public Toggle ShowAnnouceOnStart;
	public Button ButtonClose;


	void Awake(){

		// The preference is written inside the Hide callback, after the popup hides, and is then
		// flushed with PlayerPrefs.Save.
		ButtonClose.onClick.AddListener (delegate {
			PopUp.Hide(()=>{
				if(ShowAnnouceOnStart.isOn)
				{
					PlayerPrefs.SetInt("display", 1);
				}else{
					PlayerPrefs.SetInt("display", 0);
				}

				PlayerPrefs.Save();
			}, true);
		});
	}
	public void FillData(List<SystemMessage> data){

		// With an empty list the highlight is hidden and no tabs are built.
		if(data.Count < 1){
			Hightlight.SetActive(false);
		}

		Button[] listBtn = new Button[data.Count];
		for(int i =0; i < data.Count; i++)
		{
			// A per-iteration copy of the index, so each click closure reads its own message and
			// button rather than the final value of i.
			int index = i;
			listBtn[i] = Instantiate (ButtonTab);
			listBtn[i].gameObject.SetActive (true);
			listBtn[i].GetComponentInChildren<Text> ().text = data[i].title.ToUpper();
			listBtn[i].onClick.AddListener (delegate {
				ContentView.text = data[index].content;
				Vector3 position = listBtn[index].transform.position;
				Hightlight.transform.position = new Vector3(position.x, position.y, position.z);
			});
			listBtn[i].transform.SetParent (TabView.transform, false);
		}

		// Only the first message is shown up front, and only when its display type is TEXT.
		if (data.Count >= 1 && data [0].contentDisplayType == SystemMessage.SystemMessageContentDisplayType.TEXT) {
			ContentView.text = data [0].content;
		}
	}
}
