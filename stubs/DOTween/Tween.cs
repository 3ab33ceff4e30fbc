// Stand-in for DOTween's DG.Tweening core (Tween, Tweener, DOTween, DOVirtual, callbacks, Ease,
// RotateMode): real tweens stepped once a frame from Engine.OnFrame with Time.deltaTime. A tween
// waits its delay, takes its start value, moves linearly to its end value over its duration (the
// ease is stored, not applied) and then calls OnComplete. A tween whose target was destroyed is
// killed silently; an exception in a callback is logged and the tween goes on, as in DOTween's
// safe mode.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Linear, InOutSine, OutQuad, OutCubic, InOutCubic, OutQuart
    }

    public enum RotateMode
    {
        FastBeyond360
    }

    public abstract class Tween
    {
        public object id;
        public object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool active = true;
        private bool started;
        private float elapsed;

        // Takes the start value; called once, when the delay is over.
        internal abstract void Begin();

        // Sets the target to the value at progress p (0..1).
        internal abstract void Apply(float p);

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal void Step(float dt)
        {
            if (!active)
                return;
            if (TargetGone)
            {
                active = false;
                return;
            }
            elapsed += dt;
            if (!started)
            {
                if (elapsed < delay)
                    return;
                Start();
            }
            float t = elapsed - delay;
            if (t >= duration)
                Finish();
            else
                Safe(new Action(() => Apply(t / duration)));
        }

        private void Start()
        {
            started = true;
            Safe(new Action(Begin));
            Safe(onStart);
        }

        // Goes to the end value, calls OnComplete and stops.
        private void Finish()
        {
            if (!started)
                Start();
            active = false;
            Safe(new Action(() => Apply(1f)));
            Safe(onComplete);
        }

        internal void Kill(bool complete)
        {
            if (!active)
                return;
            if (complete && !TargetGone)
                Finish();
            active = false;
        }

        internal bool Matches(object idOrTarget)
        {
            if (idOrTarget == null)
                return false;
            return Equals(id, idOrTarget) || ReferenceEquals(target, idOrTarget);
        }

        private static void Safe(Action a)
        {
            if (a == null)
                return;
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
            }
        }

        private static void Safe(TweenCallback c)
        {
            if (c != null)
                Safe(new Action(c));
        }
    }

    public class Tweener : Tween
    {
        private readonly Action begin;
        private readonly Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.begin = begin;
            this.apply = apply;
            TweenManager.Add(this);
        }

        internal override void Begin()
        {
            begin?.Invoke();
        }

        internal override void Apply(float p)
        {
            apply(p);
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.OnFrame += Step;
        }

        internal static void Add(Tween t)
        {
            Hook();
            tweens.Add(t);
        }

        // Tweens made during a step start moving on the next one.
        private static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
                t.Step(dt);
            tweens.RemoveAll(t => !t.active);
        }

        internal static int Kill(Func<Tween, bool> which, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && which(t))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            tweens.RemoveAll(t => !t.active);
            return n;
        }
    }

    public static class DOTween
    {
        public static void Init()
        {
            TweenManager.Hook();
        }

        // Kills the tweens whose id is idOrTarget or whose target is idOrTarget.
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(t => t.Matches(targetOrId), complete);
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.Kill(t => true, complete);
        }

        public static int KillAll(bool complete, params object[] idsOrTargetsToExclude)
        {
            return TweenManager.Kill(t => Array.TrueForAll(idsOrTargetsToExclude, x => !t.Matches(x)), complete);
        }
    }

    public static class DOVirtual
    {
        // Calls callback after delay seconds.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tweener(null, delay, null, p => { });
            t.onComplete = callback;
            return t;
        }

        // Calls onVirtualUpdate each step with a value going from from to to over duration.
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, null, p => onVirtualUpdate(from + (to - from) * p));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
