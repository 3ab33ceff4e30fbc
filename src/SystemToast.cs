/*
 * One pooled toast line. UIHelper.Toast spawns it, parents it and calls SetData, which shows the
 * text on the default black style and starts the hide timer: after showTime seconds the toast is
 * deactivated and returned to the pool. SetType recolours the background for the win toasts.
 * A toast reused from the pool kills the timer of its earlier life first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SystemToast : MonoBehaviour
{
    public Text txtContent;
    public Image background;
    public float showTime = 2.5f;

    public void SetData(string str)
    {
        DOTween.Kill(this);
        transform.DOKill();
        gameObject.SetActive(true);
        txtContent.text = str;
        SetType(ToastType.BLACK);

        DOVirtual.DelayedCall(showTime, () =>
        {
            transform.DOKill();
            gameObject.SetActive(false);
            // The pool hands the object out again with the position UIHelper.Toast then shifts,
            // so it goes back at its spawn place.
            transform.localPosition = Vector3.zero;
            ObjectPoolExtensions.Recycle(gameObject);
        }).SetId(this);
    }

    public void SetType(ToastType type)
    {
        if (background == null)
        {
            return;
        }

        switch (type)
        {
            case ToastType.RED: background.color = new Color(0.75f, 0.1f, 0.1f, 0.85f); break;
            case ToastType.YELLOW: background.color = new Color(0.9f, 0.7f, 0f, 0.85f); break;
            case ToastType.GREEN: background.color = new Color(0.1f, 0.6f, 0.2f, 0.85f); break;
            default: background.color = new Color(0f, 0f, 0f, 0.7f); break;
        }
    }

    private void OnDestroy()
    {
        DOTween.Kill(this);
    }
}
