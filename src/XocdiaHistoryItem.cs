/*
 * Shows one result's sprite, keeping the current sprite when given null, and sets the image alpha
 * to 0.5 when faded or 1 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class XocdiaHistoryItem : MonoBehaviour
{
    public Image image;

    private void Start () {
    }
	
	public void SetData(Sprite sprite, bool isFade)
    {
        if (sprite != null)
        {
            image.sprite = sprite;
        }

        Color color = image.color;
        color.a = isFade ? 0.5f : 1f;
        image.color = color;
    }
}
