/*
 * On Start, applies Global's main text colour. The first three array values become RGB, and alpha
 * is 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_label : MonoBehaviour {

	public Text text;

	void Start(){
		SetTextColor(Global._G.mainTextColor);
	}
	public void SetTextColor(double[] _colors){
		text.color = new Color((float)_colors [0],(float)_colors [1], (float)_colors [2]);
	}
}
