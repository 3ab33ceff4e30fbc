/*
 * Holds references to a cashout entry's gold text, display name, button and reward image.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_cashout : MonoBehaviour
{
	public Text gold, displayName;
	public Button btn;
	public Image reward;
}
