// Stand-in for the Unity player's loop (not Unity's code): keeps every object, sends the MonoBehaviour
// messages (found by reflection whatever their access), steps coroutines and Invoke timers, runs the
// destroy queue and scene loads. The host drives it by calling Frame() from one thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- host-facing API ----
        public static Action<string> BuildScene;
        public static string[] SceneNames = { "Main_2", "List_game_Portable" };
        public static string DataFolder;
        public static string ResourcesFolder;
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
        public static event Action OnFrame;

        // ---- state ----
        internal static long frameCount;
        internal static int SuspendActivation;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static float frameTime, deltaTime = 0.02f;
        internal static string activeScene = "";
        static bool inFrame;

        // Time.time: fixed during a frame; between frames (the host's commands) it follows the clock.
        internal static float Now => inFrame ? frameTime : (float)clock.Elapsed.TotalSeconds;
        static float lastFrameTime;
        static long order;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static string pendingScene;
        static AsyncOperation pendingOp;
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat;
        }

        // A prefab as Unity keeps one: an object tree outside every scene. It gets no messages, is not
        // found by look-ups, survives LoadScene; Instantiate makes live copies of it.
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name, false);
            go.isAsset = true;
            return go;
        }

        public static int ActiveSceneIndex => Array.IndexOf(SceneNames, activeScene);

        // One frame: pending Start, Update, FixedUpdate, coroutines and Invoke timers, OnFrame, LateUpdate,
        // destroy queue, pending scene load.
        public static void Frame()
        {
            frameCount++;
            float now = (float)clock.Elapsed.TotalSeconds;
            // deltaTime is the raw clock gap since the last Frame() call, with no cap, where Unity
            // clamps it to Time.maximumDeltaTime (a third of a second by default). The first frame
            // takes a fixed 0.02.
            deltaTime = frameCount == 1 ? 0.02f : now - lastFrameTime;
            lastFrameTime = now;
            frameTime = now;
            inFrame = true;
            try { RunFrame(); }
            finally { inFrame = false; }
        }

        static void RunFrame()
        {
            var snap = behaviours.ToArray();
            foreach (var b in snap)
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    var r = Call(b, "Start");
                    if (r is IEnumerator it && b is MonoBehaviour mb) mb.StartCoroutine(it);
                }
            foreach (var b in snap)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            // FixedUpdate runs exactly once per frame here, after Update, where Unity runs it zero
            // or more times per frame on a fixed time step and before Update.
            foreach (var b in snap)
                if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");

            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                try
                {
                    if (c.Ready()) c.Step();
                }
                catch (Exception e)
                {
                    c.done = true;
                    Debug.LogException(e);
                }
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (frameTime < inv.time) continue;
                if (inv.repeat < 0f) invokes.Remove(inv);
                else inv.time += Math.Max(inv.repeat, 0.001f);
                // A method name that no class in the owner's chain declares is skipped silently,
                // where Unity logs an error that the invoked method couldn't be called.
                Call(inv.owner, inv.method);
            }

            try { OnFrame?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }

            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");

            RunDestroyQueue();
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);

            if (pendingScene != null)
            {
                var op = pendingOp;
                LoadSceneNow(pendingScene);
                op?.Complete();
            }
        }

        public static void LoadSceneNow(string name)
        {
            pendingScene = null;
            pendingOp = null;
            foreach (var go in RootObjects())
                if (!go.dontDestroyOnLoad) DestroyNow(go);
            destroyQueue.RemoveAll(e => e.obj.destroyed);
            activeScene = name;
            SuspendActivation++;
            try { BuildScene?.Invoke(name); }
            finally { SuspendActivation--; }
            // As when Unity loads a scene: every object is built first, then Awake/OnEnable run.
            foreach (var go in RootObjects()) Activate(go);
        }

        public static List<GameObject> RootObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in objects)
                if (!go.destroyed && !go.isAsset && go.transform.parent == null) list.Add(go);
            return list;
        }

        public static void Quit()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.awoken) Call(b, "OnApplicationQuit");
            foreach (var go in RootObjects()) DestroyNow(go);
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingOp = op;
        }

        // ---- registration and lifecycle ----
        internal static void Register(GameObject go)
        {
            go.creationOrder = ++order;
            objects.Add(go);
        }

        internal static void Register(Component c)
        {
            c.creationOrder = ++order;
            if (c is Behaviour b) behaviours.Add(b);
        }

        internal static GameObject[] AllObjectsSnapshot()
        {
            objects.RemoveAll(o => o.destroyed);
            return objects.ToArray();
        }

        // Sends Awake/OnEnable to every component of the tree that is active in the hierarchy and not yet
        // awake or enabled.
        internal static void Activate(GameObject go)
        {
            if (SuspendActivation > 0 || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) ActivateComponent(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (SuspendActivation > 0 || !(c is Behaviour b) || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledField && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void DisableComponent(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    DisableComponent(b);
                    if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Now + t));

        static void RunDestroyQueue()
        {
            if (destroyQueue.Count == 0) return;
            var due = destroyQueue.FindAll(e => e.time <= frameTime);
            destroyQueue.RemoveAll(e => e.time <= frameTime);
            foreach (var e in due) DestroyNow(e.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // A Transform passed in takes its whole GameObject down with it in this stub, where
            // Unity refuses with an error to destroy a transform component.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.SetParentRaw(null);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    DisableComponent(b);
                    if (b is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    if (b is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
                    if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
                }
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && !c.done && match(c)) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Now + time, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                 BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition)
                    {
                        m = mi;
                        break;
                    }
            methodCache[key] = m;
            return m;
        }

        static object Call(Component target, string message, object arg = null, bool withArg = false)
        {
            var m = FindMethod(target.GetType(), message, withArg ? 1 : 0);
            if (m == null) return null;
            try { return m.Invoke(target, withArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendMessage(GameObject go, string method, object value)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (value != null && FindMethod(mb.GetType(), method, 1) != null) Call(mb, method, value, true);
                    else Call(mb, method);
                }
        }
    }

    public static class Time
    {
        public static float time => Engine.Now;
        public static float deltaTime => Engine.deltaTime;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() =>
            new Scene { name = Engine.activeScene, buildIndex = Engine.ActiveSceneIndex };

        /// <summary>
        /// Any name is accepted and handed to BuildScene at the end of the frame, where Unity logs
        /// an error and loads nothing for a scene missing from the build settings. An index outside
        /// SceneNames throws IndexOutOfRangeException in the overload below.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, null);

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(Engine.SceneNames[sceneBuildIndex], null);
    }
}
