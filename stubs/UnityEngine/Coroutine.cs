// Stand-in for UnityEngine's coroutine types (not Unity's code): Coroutine, YieldInstruction,
// WaitForSeconds, CustomYieldInstruction, AsyncOperation.
// Engine steps coroutines once per frame; StartCoroutine runs the iterator at once up to its first yield.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        internal bool done;
        // What the coroutine waits for before its next step.
        internal long waitFrame;          // resume in a frame numbered above this
        internal float waitUntilTime;     // resume when Time.time >= this
        internal Func<bool> waitCondition; // resume when this gives true

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
        }

        internal void Stop() => done = true;

        internal bool Ready() =>
            Engine.frameCount > waitFrame && Time.time >= waitUntilTime && (waitCondition == null || waitCondition());

        // Runs the iterator up to its next yield and records what it waits for.
        internal void Step()
        {
            while (!done)
            {
                bool more;
                try { more = root.MoveNext(); }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogException(e);
                    return;
                }
                if (!more) { done = true; return; }
                waitFrame = Engine.frameCount;
                waitUntilTime = 0f;
                waitCondition = null;
                switch (root.Current)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        waitUntilTime = Time.time + w.seconds;
                        return;
                    case Coroutine c:
                        if (c.done) { waitFrame = -1; continue; }
                        waitFrame = -1;
                        waitCondition = () => c.done;
                        return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) { waitFrame = -1; continue; }
                        waitCondition = () => !cy.keepWaiting;
                        return;
                    case IEnumerator nested:
                        var nc = owner.StartCoroutine(nested);
                        if (nc == null || nc.done) continue;
                        waitFrame = -1;
                        waitCondition = () => nc.done;
                        return;
                    case WWW www:
                        if (www.isDone) { waitFrame = -1; continue; }
                        waitCondition = () => www.isDone;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) { waitFrame = -1; continue; }
                        waitCondition = () => op.isDone;
                        return;
                    default:
                        return; // numbers, WaitForEndOfFrame, WaitForFixedUpdate: next frame
                }
            }
        }
    }
}
