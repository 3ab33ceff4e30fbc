/*
 * Holds references, set on the component, to one top-user row's texts, objects, buttons, avatar
 * and image; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_topuser : MonoBehaviour {

	public Text displayName, gold, level, currentText, tPosition;
	public GameObject gameGroup, levelBar;
	public Button[] achievement;
	public _PlayerScript avatar;
	public Image position;

}
