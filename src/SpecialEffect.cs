/*
 * A one-off win effect (jackpot, big win) laid over a game. SetData shows the sprite and text at
 * the given local position, pops the effect in from nothing and destroys it after lifeTime
 * seconds. A null sprite leaves only the text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEffect : MonoBehaviour
{
    public Image image;
    public Text txtContent;
    public float lifeTime = 3f;

    public void SetData(Sprite sprite, string content, Vector3 position)
    {
        if (sprite != null)
        {
            image.sprite = sprite;
        }
        if (image.gameObject != gameObject)
        {
            image.gameObject.SetActive(sprite != null);
        }

        txtContent.text = content;
        txtContent.gameObject.SetActive(!string.IsNullOrEmpty(content));

        transform.localPosition = position;
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutCubic);

        Destroy(gameObject, lifeTime);
    }

    private void OnDestroy()
    {
        transform.DOKill();
    }
}
