/*
 * The speech bubble over a seat. SetData shows the text and hides the bubble again after
 * showTime seconds; an empty text hides it at once. A new message restarts the timer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MessageToast : MonoBehaviour
{
    public Text txtContent;
    public float showTime = 3f;

    public void SetData(string str)
    {
        DOTween.Kill(this);
        if (string.IsNullOrEmpty(str))
        {
            gameObject.SetActive(false);
            return;
        }

        txtContent.text = str;
        gameObject.SetActive(true);
        DOVirtual.DelayedCall(showTime, () =>
        {
            gameObject.SetActive(false);
        }).SetId(this);
    }

    private void OnDestroy()
    {
        DOTween.Kill(this);
    }
}
