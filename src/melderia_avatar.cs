/*
 * Sets the avatar image by looking up the given name in ImageSheet's avatar dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_avatar : MonoBehaviour {

	public Image avatar;

	public void ChangeImage(string avaName){
		avatar.sprite = ImageSheet.instance.avaDics [avaName];
	}
}
