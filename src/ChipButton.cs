/*
 * Holds a chip choice's toggle, image and label; code here sets only the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipButton : MonoBehaviour
{
    public Toggle toggle;
    public Image image;
    public Text text;

    public void SetImage(Sprite sprite)
    {
    }

    public void SetText(string value)
    {
        text.text = value;
    }
}
