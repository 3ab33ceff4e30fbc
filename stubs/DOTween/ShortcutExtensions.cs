// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the DO* methods the game's scripts call on
// transforms, and DOKill. Each tween's target is the transform it moves.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.position,
                p => target.position = Snap(Vector3.LerpUnclamped(from, endValue, p), snapping));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.position.y, p =>
            {
                var v = target.position;
                v.y = Snap(from + (endValue - from) * p, snapping);
                target.position = v;
            });
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.position.z, p =>
            {
                var v = target.position;
                v.z = Snap(from + (endValue - from) * p, snapping);
                target.position = v;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.localPosition.y, p =>
            {
                var v = target.localPosition;
                v.y = Snap(from + (endValue - from) * p, snapping);
                target.localPosition = v;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = Vector3.LerpUnclamped(from, endValue, p));
        }

        // Fast turns each axis the short way (at most 180 degrees); FastBeyond360 turns from the
        // start angles to the end angles as given, whole turns included.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, to = endValue;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                if (mode == RotateMode.Fast)
                    to = new Vector3(from.x + Short(endValue.x - from.x), from.y + Short(endValue.y - from.y),
                        from.z + Short(endValue.z - from.z));
            }, p => target.eulerAngles = Vector3.LerpUnclamped(from, to, p));
        }

        // Kills the tweens whose target is this component.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(t => ReferenceEquals(t.target, target), complete);
        }

        // An angle difference brought within -180..180.
        private static float Short(float d)
        {
            d %= 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        private static float Snap(float v, bool snapping)
        {
            return snapping ? Mathf.Round(v) : v;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}
