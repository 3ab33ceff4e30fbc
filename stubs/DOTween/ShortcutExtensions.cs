// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the DO* methods the game's scripts call on
// transforms, and DOKill. Each tween's target is the transform it moves. The scripts never ask for
// snapping, so the snapping flag is taken and not applied.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.position,
                p => target.position = Vector3.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.position.y, p =>
            {
                var v = target.position;
                v.y = from + (endValue - from) * p;
                target.position = v;
            });
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.position.z, p =>
            {
                var v = target.position;
                v.z = from + (endValue - from) * p;
                target.position = v;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.y, p =>
            {
                var v = target.localPosition;
                v.y = from + (endValue - from) * p;
                target.localPosition = v;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = Vector3.LerpUnclamped(from, endValue, p));
        }

        // FastBeyond360 (the one mode the game's scripts use) turns from the start angles to the end
        // angles as given, whole turns included.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.eulerAngles,
                p => target.eulerAngles = Vector3.LerpUnclamped(from, endValue, p));
        }

        // Kills the tweens whose target is this component.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(t => ReferenceEquals(t.target, target), complete);
        }
    }
}
