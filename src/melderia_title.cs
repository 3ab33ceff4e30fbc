using UnityEngine;
using UnityEngine.UI;

public class melderia_title : MonoBehaviour {

	public Text text;
	// The unselected look of the tab; topUser hides it on the chosen tab.
	public Image title;

}
