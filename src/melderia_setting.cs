/*
 * The settings popup. Show loads the sound and display flags from PlayerPrefs into the toggles,
 * defaulting to 1 (on). Closing writes them back as 0 or 1 and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class melderia_setting : MonoBehaviour {

	public Toggle toggleSound, togleDisplay;
	public Button buttonClose;
	public _PopupMessage popUp;
	void Awake () {

		buttonClose.onClick.AddListener(() => {
			// Values are stored in the Hide callback, so they are saved only when closing through
			// this button. "display" is the same key the announcement popup writes.
			popUp.Hide(()=>{
				OnSetting();
			}, false);
		});
	}

	public void Show(){
		toggleSound.isOn = PlayerPrefs.GetInt("sound", 1) == 1 ? true: false;
		togleDisplay.isOn = PlayerPrefs.GetInt("display", 1) == 1? true: false;
		popUp.Show("Cài đặt", string.Empty, string.Empty, null, string.Empty, null, true);
	}

	void OnSetting(){
		int sound = 0;
		int display = 0;
		if(toggleSound.isOn){
			sound = 1;
		}
		if(togleDisplay.isOn){
			display = 1;
		}
		PlayerPrefs.SetInt("sound", sound);
		PlayerPrefs.SetInt("display", display);
		PlayerPrefs.Save();
	}
}
