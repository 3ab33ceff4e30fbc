/*
 * Holds references to one game's stats row: its icons and its name, win, loss and level texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_stat : MonoBehaviour {

	public Image gameIcon;
	public Image statIcon1, statIcon2, statIcon3;
	public Text gameName, winCount, loseCount, levelCount;
	public int level;

}
