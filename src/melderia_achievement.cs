/*
 * Fills one achievement row: an icon from the shared sprite sheet, the description, a progress bar
 * with an "actual/target" label, gold and chip rewards, and the button caption. Each setter works
 * on its own and is called by whatever code builds the row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class melderia_achievement : MonoBehaviour {

	public Image gameIcon;
	public GameObject actualBar;
	public GameObject chipGroup, goldGroup;
	public Button button;
	public Text content, gold, chip, actualText, btnText;
	public Image done;
	public float percent;

	public void SetIcon(string imgName){
		// The "icon_lobby_yoker" name is remapped to the "icon_lobby_-1" key. Any other name is
		// used directly as a key, so a name missing from slotDics throws KeyNotFoundException.
		if (imgName == "icon_lobby_yoker") {
			gameIcon.sprite=ImageSheet.instance.slotDics["icon_lobby_-1"];
		} else {
			gameIcon.sprite = ImageSheet.instance.slotDics[imgName];
		}

	}

	public void SetText (string text){
		content.text = text;
	}

	public void SetPercent(float _percent, float actual, float target){
		percent = _percent;
		// Clamps the value: above 1 becomes 1 and below 0.01 becomes 0. For example, 1.3 gives 1
		// and 0.005 gives 0.
		if (percent > 1) {
			percent = 1;
		} else if (percent < 0.01) {
			percent = 0;
		}

		Vector3 position = actualBar.transform.position;
		Vector3 size = actualBar.GetComponent <RectTransform>().sizeDelta;
		// The width is scaled from the current sizeDelta, so repeated calls compound: a bar 200
		// wide set to 0.5 twice ends up 50 wide. The position saved before the resize is restored
		// afterwards.
		actualBar.GetComponent <RectTransform>().sizeDelta = new Vector2(size.x * percent, size.y);

		actualText.text = actual + "/" + target;
		actualBar.transform.position = position;
	}

	public void SetMoney(int _gold, int _chip){
		gold.text = Ultility.FormatNumber(_gold);
		chip.text = Ultility.FormatNumber(_chip);

		// A zero amount hides its group. If only one reward is left, that group moves 0.25 units
		// from chipGroup's position: chip down, gold up.
		int numOfRewards = 0;
		if (_gold != 0) {
			numOfRewards++;
		} else {goldGroup.SetActive (false);}
		if (_chip != 0) {
			numOfRewards++;
		} else {chipGroup.SetActive (false);}

		Vector3 pos = chipGroup.transform.position;
		pos.y -= 0.25f;

		Vector3 pos2 = chipGroup.transform.position;
		pos2.y += 0.25f;

		if (numOfRewards == 1) {
			if (_chip != 0) {
				chipGroup.transform.position = pos;
			}
			if (_gold != 0) {
				goldGroup.transform.position = pos2;
			}
		}
	}

	public void SetBtnText(string _text){
		btnText.text = _text;
	}
}
