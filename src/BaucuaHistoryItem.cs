/*
 * Shows one round's face sprites, dimmed when marked as faded.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaucuaHistoryItem : MonoBehaviour
{
    public Image[] images;

    private void Start()
    {
    }

    /// <summary>
    /// sprites needs at least as many entries as images; the alpha is 0.5 when faded and 1
    /// otherwise.
    /// </summary>
    public void SetData(bool isFade, Sprite[] sprites)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].sprite = sprites[i];
            var color = images[i].color;
            color.a = isFade ? .5f : 1f;
            images[i].color = color;
        }
    }
}
