// The scene filler: what Unity's scene files would give the components. For a component it creates a child
// object for every empty serialized field (public, or [SerializeField]; not [HideInInspector]) whose type is
// a GameObject, a Transform, a Unity/UI component or one of the game's own MonoBehaviours, named after the
// field, and recurses into the game's own components it adds. Arrays and lists of such types get the size
// given by hand (Size), else stay empty. Strings become "", [Serializable] classes get an instance, as
// Unity's serializer does. Prefabs (Prefab) are made under the inactive holder of the scene; hand-given
// parents (Under) and objects that start hidden (Hidden) are the only other knowledge it takes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Filler
    {
        public static readonly Assembly GameAssembly = typeof(login).Assembly;
        public static int MaxDepth = 8;

        static readonly Dictionary<string, int> sizes = new Dictionary<string, int>();
        static readonly HashSet<string> prefabs = new HashSet<string>();
        static readonly HashSet<string> hidden = new HashSet<string>();
        static readonly Dictionary<string, string> under = new Dictionary<string, string>();
        static readonly Dictionary<string, List<Type>> with = new Dictionary<string, List<Type>>();
        static readonly Dictionary<string, List<Action<GameObject>>> then =
            new Dictionary<string, List<Action<GameObject>>>();
        static readonly HashSet<string> same = new HashSet<string>();
        static readonly List<(Type type, Action<Component> hook)> after = new List<(Type, Action<Component>)>();

        // Where prefabs go: an inactive root object of the scene being built (see Scenes.Holder).
        public static Transform PrefabHolder;

        // ---- hand knowledge ----

        public static void Size(Type t, string field, int n) { sizes[t.Name + "." + field] = n; }

        public static void Prefab(Type t, params string[] fields)
        {
            foreach (var f in fields) prefabs.Add(t.Name + "." + f);
        }

        public static void Hidden(Type t, params string[] fields)
        {
            foreach (var f in fields) hidden.Add(t.Name + "." + f);
        }

        // The objects of these fields are made inside the object of parentField (of the same component).
        public static void Under(Type t, string parentField, params string[] fields)
        {
            foreach (var f in fields) under[t.Name + "." + f] = parentField;
        }

        // The object of this field also carries these components (filled when they are the game's own).
        public static void With(Type t, string field, params Type[] components)
        {
            if (!with.TryGetValue(t.Name + "." + field, out var list)) with[t.Name + "." + field] = list = new List<Type>();
            list.AddRange(components);
        }

        // Runs after the object of this field is made (and filled): adds what the scripts read by index.
        public static void Then(Type t, string field, Action<GameObject> hook)
        {
            if (!then.TryGetValue(t.Name + "." + field, out var list)) then[t.Name + "." + field] = list = new List<Action<GameObject>>();
            list.Add(hook);
        }

        // The component of this field sits on the owner's own object (a popup script and its popup).
        public static void Same(Type t, params string[] fields)
        {
            foreach (var f in fields) same.Add(t.Name + "." + f);
        }

        // Runs after any component of type T (or a subclass) has been filled.
        public static void After<T>(Action<T> hook) where T : Component
        {
            after.Add((typeof(T), c => hook((T)c)));
        }

        // ---- reflection helpers for hooks ----

        public static T GetField<T>(object owner, string name)
        {
            var f = FindField(owner.GetType(), name);
            if (f == null) throw new MissingFieldException(owner.GetType().Name, name);
            return (T)f.GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            var f = FindField(owner.GetType(), name);
            if (f == null) throw new MissingFieldException(owner.GetType().Name, name);
            f.SetValue(owner, value);
        }

        // Destroys the object the filler made for a field and leaves the field empty.
        public static void ClearField(Component owner, string name)
        {
            var f = FindField(owner.GetType(), name);
            if (f == null) return;
            var v = f.GetValue(owner) as UnityEngine.Object;
            var go = v as GameObject ?? (v as Component)?.gameObject;
            if (go != null && go != owner.gameObject) UnityEngine.Object.DestroyImmediate(go);
            f.SetValue(owner, null);
        }

        // Points a component field at the component of that type on the given object (made there if
        // missing), dropping the object the filler had made for it.
        public static void ReplaceWithSame(Component owner, string name, GameObject target)
        {
            var f = FindField(owner.GetType(), name);
            ClearField(owner, name);
            var c = target.GetComponent(f.FieldType) ?? AddAndFill(target, f.FieldType, 0);
            f.SetValue(owner, c);
        }

        // ---- objects ----

        public static GameObject NewObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        // A child object with the given components (and an Animator, which the scripts often ask for).
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = NewObject(name, parent == null ? null : parent.transform);
            foreach (var t in components) AddAndFill(go, t, 0);
            Decorate(go);
            return go;
        }

        public static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name, typeof(T)).GetComponent<T>();
        }

        // Adds a component and fills it when it is one of the game's own.
        public static Component AddAndFill(GameObject go, Type t, int depth, string context = null)
        {
            var c = go.GetComponent(t);
            if (c == null || c.GetType() != t) c = go.AddComponent(t);
            if (t == typeof(Button) && go.GetComponent<Image>() == null) go.AddComponent<Image>();
            if (IsGameType(t)) Fill(c, depth + 1, context);
            return c;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return (T)AddAndFill(go, typeof(T), 0);
        }

        // Every object the filler makes carries an Animator: the scripts call GetComponent<Animator>() on many
        // of them, and the stand-in only records what is asked of it.
        static void Decorate(GameObject go)
        {
            if (go.GetComponent<Animator>() == null) go.AddComponent<Animator>();
        }

        public static Sprite BlankSprite(string name)
        {
            var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        static bool IsGameType(Type t) => t.Assembly == GameAssembly;

        static bool IsUnityObjectType(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);

        // ---- filling ----

        public static T Fill<T>(T c) where T : Component
        {
            Fill(c, 0);
            return c;
        }

        public static void Fill(Component c, int depth) => Fill(c, depth, null);

        // context: "Owner.field" of the field this component was made for; sizes may be given per context
        // ("popup_topup.pm.tabs") as well as per class ("PopUpBehaviourScript.tabs").
        public static void Fill(Component c, int depth, string context)
        {
            if (c == null || depth > MaxDepth) return;
            var chain = new List<Type>();
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                              BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) FillField(c, f, depth, context);
            foreach (var (type, hook) in after.ToArray())
                if (type.IsInstanceOfType(c)) hook(c);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.GetCustomAttribute<HideInInspector>() != null) return false;
            if (f.Name.Contains("<")) return false; // compiler-made backing fields
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        static string Key(FieldInfo f) => f.DeclaringType.Name + "." + f.Name;

        static int SizeOf(string key, string context, FieldInfo f)
        {
            if (context != null && sizes.TryGetValue(context + "." + f.Name, out int n)) return n;
            if (sizes.TryGetValue(key, out n)) return n;
            // A tabbed popup has one page per tab.
            if (f.Name == "contents" && f.DeclaringType == typeof(PopUpBehaviourScript) && context != null &&
                sizes.TryGetValue(context + ".tabs", out n)) return n;
            return -1;
        }

        static void FillField(Component owner, FieldInfo f, int depth, string context = null)
        {
            var ft = f.FieldType;
            var value = f.GetValue(owner);
            string key = Key(f);
            if (IsUnityObjectType(ft))
            {
                if (value is UnityEngine.Object o && o != null) return;
                if (same.Contains(key) && typeof(Component).IsAssignableFrom(ft))
                {
                    var c = owner.gameObject.GetComponent(ft) ?? AddAndFill(owner.gameObject, ft, depth, key);
                    f.SetValue(owner, c);
                    return;
                }
                var made = Make(ft, f.Name, ParentFor(owner, f, depth), key, depth);
                if (made != null) f.SetValue(owner, made);
                return;
            }
            if (ft.IsArray)
            {
                var et = ft.GetElementType();
                if (value != null && (((Array)value).Length > 0 || !IsUnityObjectType(et))) return;
                int n = Math.Max(SizeOf(key, context, f), 0);
                var arr = Array.CreateInstance(et, IsUnityObjectType(et) ? n : 0);
                if (IsUnityObjectType(et))
                {
                    var parent = ParentFor(owner, f, depth);
                    for (int i = 0; i < n; i++) arr.SetValue(Make(et, f.Name + "_" + i, parent, key, depth), i);
                }
                f.SetValue(owner, arr);
                return;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = ft.GetGenericArguments()[0];
                if (value == null)
                {
                    value = Activator.CreateInstance(ft);
                    f.SetValue(owner, value);
                }
                var list = (IList)value;
                int n = SizeOf(key, context, f);
                if (list.Count == 0 && IsUnityObjectType(et) && n > 0)
                {
                    var parent = ParentFor(owner, f, depth);
                    for (int i = 0; i < n; i++) list.Add(Make(et, f.Name + "_" + i, parent, key, depth));
                }
                return;
            }
            if (value != null) return;
            if (ft == typeof(string))
            {
                f.SetValue(owner, "");
                return;
            }
            var plain = NewPlain(ft, 0);
            if (plain != null) f.SetValue(owner, plain);
        }

        // A [Serializable] class of the game (or a UnityEvent): a fresh instance with its own fields filled
        // the same way, as Unity's serializer gives them.
        static object NewPlain(Type t, int depth)
        {
            if (depth > 3 || t.IsAbstract || t.IsInterface || t.IsValueType || t.IsGenericType) return null;
            bool isEvent = typeof(UnityEventBase).IsAssignableFrom(t);
            if (!isEvent && !(t.IsSerializable && IsGameType(t))) return null;
            if (t.GetConstructor(Type.EmptyTypes) == null) return null;
            object o;
            try { o = Activator.CreateInstance(t); }
            catch { return null; }
            if (isEvent) return o;
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && !IsUnityObjectType(ft.GetElementType()))
                        f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(o, Activator.CreateInstance(ft));
                    else if (!IsUnityObjectType(ft))
                    {
                        var inner = NewPlain(ft, depth + 1);
                        if (inner != null) f.SetValue(o, inner);
                    }
                }
            return o;
        }

        static Transform ParentFor(Component owner, FieldInfo f, int depth)
        {
            string key = Key(f);
            if (prefabs.Contains(key) && PrefabHolder != null) return PrefabHolder;
            if (under.TryGetValue(key, out string parentField))
            {
                var pf = FindField(owner.GetType(), parentField);
                if (pf != null)
                {
                    var pv = pf.GetValue(owner) as UnityEngine.Object;
                    if (pv == null)
                    {
                        FillField(owner, pf, depth);
                        pv = pf.GetValue(owner) as UnityEngine.Object;
                    }
                    var go = pv as GameObject ?? (pv as Component)?.gameObject;
                    if (go != null) return go.transform;
                }
            }
            return owner.transform;
        }

        static FieldInfo FindField(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                         BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static object Make(Type t, string name, Transform parent, string key, int depth)
        {
            if (t == typeof(Sprite)) return BlankSprite(name);
            if (t == typeof(GameObject))
            {
                var g = NewChild(name, parent, key);
                Finish(g, key, depth);
                return g;
            }
            if (typeof(Transform).IsAssignableFrom(t))
            {
                var g = NewChild(name, parent, key);
                Finish(g, key, depth);
                return g.transform;
            }
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            var ct = t;
            if (ct.IsAbstract)
            {
                if (ct.IsAssignableFrom(typeof(Image))) ct = typeof(Image);
                else return null;
            }
            if (ct == typeof(Camera)) return null;
            var go = NewChild(name, parent, key);
            var c = AddAndFill(go, ct, depth, key);
            Finish(go, key, depth);
            return c;
        }

        static GameObject NewChild(string name, Transform parent, string key)
        {
            var go = NewObject(name, parent);
            Decorate(go);
            if (hidden.Contains(key)) go.SetActive(false);
            return go;
        }

        // The extra components and the hooks of the field's object.
        static void Finish(GameObject go, string key, int depth)
        {
            if (with.TryGetValue(key, out var types))
                foreach (var t in types) AddAndFill(go, t, depth, key);
            if (then.TryGetValue(key, out var hooks))
                foreach (var h in hooks) h(go);
        }
    }

    // An InputField on the object of a Text that a script reads (Unity's InputField writes its text
    // component); typing into it sets the Text.
    public class TextMirror : MonoBehaviour
    {
        public InputField field;
        public Text text;

        public static void Attach(Text text)
        {
            if (text == null) return;
            var field = text.GetComponent<InputField>() ?? text.gameObject.AddComponent<InputField>();
            var m = text.gameObject.AddComponent<TextMirror>();
            m.field = field;
            m.text = text;
        }

        void Awake()
        {
            field.onValueChanged.AddListener(v => text.text = v);
        }
    }

    // Stands in for a listener wired in Unity's inspector (a persistent call): it lives on the object of the
    // Button, Toggle, Slider or InputField, survives Instantiate (its target is a serialized reference, so a
    // clone points at the clone's component), and adds the call when it wakes.
    public class PersistentCall : MonoBehaviour
    {
        public UnityEngine.Object target;
        public string method;
        public string argument;     // a constant argument, or null for none / the event's own value
        public bool passEventValue; // Toggle/Slider/InputField: pass the new value
        public bool passSource;     // pass the source's own component (e.g. the Toggle) as the argument
        public bool onlyWhenOn;     // Toggle: call only when it turns on (a tab tapped)

        public static PersistentCall Wire(GameObject source, UnityEngine.Object target, string method, string argument = null,
            bool passEventValue = false, bool passSource = false)
        {
            var pc = source.AddComponent<PersistentCall>();
            pc.target = target;
            pc.method = method;
            pc.argument = argument;
            pc.passEventValue = passEventValue;
            pc.passSource = passSource;
            return pc;
        }

        void Awake()
        {
            var button = GetComponent<Button>();
            var toggle = GetComponent<Toggle>();
            var slider = GetComponent<Slider>();
            var input = GetComponent<InputField>();
            if (button != null) button.onClick.AddListener(() => Call(null));
            else if (toggle != null) toggle.onValueChanged.AddListener(v =>
            {
                if (!onlyWhenOn || v) Call(v);
            });
            else if (slider != null) slider.onValueChanged.AddListener(v => Call(v));
            else if (input != null) input.onValueChanged.AddListener(v => Call(v));
        }

        void Call(object eventValue)
        {
            if (target == null) return;
            foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public |
                                                             BindingFlags.NonPublic))
            {
                if (m.Name != method) continue;
                var ps = m.GetParameters();
                if (ps.Length == 0 && argument == null && !passEventValue && !passSource)
                {
                    Invoke(m, null);
                    return;
                }
                if (ps.Length != 1) continue;
                object arg;
                if (passSource) arg = GetComponent(ps[0].ParameterType);
                else if (passEventValue) arg = eventValue;
                else if (argument == null) continue;
                else if (ps[0].ParameterType == typeof(string)) arg = argument;
                else if (ps[0].ParameterType == typeof(int)) arg = int.Parse(argument);
                else if (ps[0].ParameterType == typeof(float)) arg = float.Parse(argument,
                    System.Globalization.CultureInfo.InvariantCulture);
                else if (ps[0].ParameterType == typeof(bool)) arg = bool.Parse(argument);
                else continue;
                if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) continue;
                Invoke(m, new[] { arg });
                return;
            }
            Debug.LogError("PersistentCall: no method " + method + " on " + target.GetType().Name);
        }

        void Invoke(MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }
    }
}
