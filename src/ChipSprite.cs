/*
 * Moves a chip to a target position either instantly or with a half-second tween. The tween spins
 * the chip, shrinks it to 0.6 scale and toggles the Animator's isRunning flag while it flies. All
 * of a chip's tweens carry chipTweenId so they can be killed together, and a chip can recycle
 * itself when its move ends.
 */
using DG.Tweening;
using UnityEngine;

public class ChipSprite : MonoBehaviour
{
    public static readonly string chipTweenId = "chipTweenId";

    private Animator anim;
    private RectTransform rect;

    public bool isOwner;
    public int chipIndex;

    public void SetPosition(Vector3 position, bool isAnimate, float delay = 0f,
        bool destroyOnComplete = false, float fixedRotate = 0f)
    {
        anim = GetComponent<Animator>();
        rect = GetComponent<RectTransform>();
        float duration = 0.5f;
        // A fixedRotate of 0 means a random angle from 0 to 499 degrees (the int Range excludes
        // 500), so an exact 0° rotation can't be requested.
        var randomRotate = fixedRotate == 0f ? UnityEngine.Random.Range(0, 500) : fixedRotate;
        // Killing the rect's tweens first lets a new move replace one still in flight instead of
        // competing with it.
        rect.DOKill();
        if (isAnimate)
        {
            rect.DOMove(position, duration)
            .SetDelay(delay)
            .OnComplete(() =>
            {
                if (destroyOnComplete)
                    gameObject.Recycle();
            })
            .SetEase(Ease.Linear)
            .OnStart(() => anim.SetBool("isRunning", true))
            .SetId(chipTweenId);

            rect.DORotate((Vector3.forward * randomRotate), duration, RotateMode.FastBeyond360).SetDelay(delay).SetId(chipTweenId);
            // Scaling takes half the move time (0.25 s), so isRunning turns false before the chip
            // reaches its target.
            rect.DOScale((Vector3.one * 0.6f), duration * .5f).SetDelay(delay).OnComplete(() =>
                anim.SetBool("isRunning", false)).SetId(chipTweenId);
        }
        else
        {
            anim.SetBool("isRunning", false);
            transform.position = position;
            transform.localScale = Vector3.one * 0.6f;
            transform.rotation = Quaternion.Euler(Vector3.forward * randomRotate);
        }
    }
}
