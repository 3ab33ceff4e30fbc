/*
 * Shows one of two strings in a Text, depending on a Toggle on the same GameObject. ChangeStatus
 * runs once in Start and must be called again whenever the toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSubText : MonoBehaviour {
    public string IsOn;
    public string IsOff;
    private Toggle toggle;
    public Text toggleStatus;

    // Use this for initialization
    private void Start () {
        this.toggle = base.GetComponent<Toggle>();
        ChangeStatus();
	}
	
	// Update is called once per frame
	private void Update () {
		
	}

    public void ChangeStatus()
    {
        if (this.toggle.isOn)
        {
            this.toggleStatus.text = this.IsOn;
        }
        else
        {
            this.toggleStatus.text = this.IsOff;
        }
    }
}
