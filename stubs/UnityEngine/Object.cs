// Stand-in for UnityEngine.Object (not Unity's code): names, Instantiate (clones a GameObject tree and
// points references inside the tree at the clones), Destroy at the end of the frame, DontDestroyOnLoad,
// and Unity's "destroyed object == null" rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Implemented by values that Instantiate must not share between original and clone (e.g. UnityEvent:
    // its run-time listeners are not copied). The clone step uses the returned object instead.
    public interface IEngineClone
    {
        object CloneForInstantiate();
    }

    public class Object
    {
        string objName = "";
        internal bool destroyed;

        public virtual string name
        {
            // A destroyed object still returns its name here, where Unity throws
            // MissingReferenceException.
            get => objName;
            set => objName = value ?? "";
        }

        public override string ToString() => name + " (" + GetType().Name + ")";

        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        // A destroyed object compares equal to null, as in Unity.
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb && (!la || ReferenceEquals(a, b));
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other == null) return !Alive(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() => GetInstanceID();

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects");
                return;
            }
            go.dontDestroyOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Engine.AllObjectsSnapshot())
                if (go.activeInHierarchy)
                {
                    if (go is T g) list.Add(g);
                    foreach (var c in go.components)
                        if (c is T t && !c.destroyed) list.Add(t);
                }
            return list.ToArray();
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => CloneObject(original, null, false, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            CloneObject(original, null, false, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        static Object CloneObject(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A plain asset (Sprite, Texture...): shallow copy.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.SuspendActivation++;
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component sc && !(sc is Transform))
                        CopyFields(sc, (Component)pair.Value, map);
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, worldSpace);
                if (parent == null && !pos.HasValue)
                {
                    t.position = srcGo.transform.position;
                    t.rotation = srcGo.transform.rotation;
                }
                if (pos.HasValue) t.position = pos.Value;
                if (rot.HasValue) t.rotation = rot.Value;
            }
            finally
            {
                Engine.SuspendActivation--;
            }
            Engine.Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.activeSelfField = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocalFrom(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = go.AddComponentNoActivate(c.GetType());
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        // Copies the fields Unity would serialize (public or [SerializeField], not [NonSerialized]);
        // other fields keep what the new component's constructor gave them, as in Unity.
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledField = sb.enabledField;
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, src, dst, map);
        }

        static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                          BindingFlags.DeclaredOnly))
            {
                if (!IsSerializedField(f)) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            // decimal counts as serializable here, though Unity's serializer does not store
            // decimal fields.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Arrays or lists of arrays or lists pass here by recursion, whereas Unity does not
            // serialize such nested collections.
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) || typeof(IEngineClone).IsAssignableFrom(t);
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null on the copy, whereas Unity's serializer fills a null field
            // of a [Serializable] class type with a new instance.
            if (v == null || depth > 10) return v;
            if (v is IEngineClone ec) return ec.CloneForInstantiate();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                foreach (var e in src) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (t.Namespace == "UnityEngine" && t.IsValueType) return v;
            // A [Serializable] class or struct: copied by value, as Unity's serializer does.
            object copy;
            // The copy keeps the value's run-time type, whereas Unity serializes the field as its
            // declared type and drops subclass data.
            try { copy = Activator.CreateInstance(t, true); }
            catch { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.DeclaredOnly))
                    if (IsSerializedField(f)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
