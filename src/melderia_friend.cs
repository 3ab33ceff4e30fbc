/*
 * A friend list entry showing the name, a selection marker and an online tag. It also carries the
 * friend's id, gold, chip, status and gender.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_friend : MonoBehaviour
{

	public Button thisButton;
	public GameObject friendSelected, tagOn, tagOff;
	public Image avatar;
	public Text displayName;
	public string gold;
	public string chip;
	public int id;
	public string status;
	public int gender;



	public void SetName(string name)
	{
		displayName.text = name;
	}

	public void SetSelected(bool _selected)
	{
		friendSelected.SetActive(_selected);
	}

	public void SetStatus(string _status)
	{
		// The status is compared with the string "True". Only one tag is ever hidden, so both tags
		// must start active.
		if (_status == "True")
		{
			tagOff.SetActive(false);
		}
		else
		{
			tagOn.SetActive(false);
		}
	}

}
