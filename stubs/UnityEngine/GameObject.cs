// Stand-in for UnityEngine.GameObject (not Unity's code): a named node holding components, with its
// transform (always a RectTransform), active state and tag; component look-ups as the game calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset; // a prefab made by Engine.NewPrefab: outside every scene, never active
        internal long creationOrder;
        readonly RectTransform rectTransform;

        /// <summary>
        /// Any string can be set as a tag in this stub, while Unity throws for a tag not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool activate)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform unless it belongs to the UI.
            rectTransform = new RectTransform();
            rectTransform.gameObject = this;
            components.Add(rectTransform);
            Engine.Register(this);
            if (activate) Engine.Activate(this);
        }

        public Transform transform => rectTransform;

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                var t = rectTransform;
                for (; ; t = (RectTransform)t.parent)
                {
                    if (!t.gameObject.activeSelfField) return false;
                    if (t.parent == null) return !t.gameObject.isAsset;
                }
            }
        }

        // Active as far as child look-ups go: a prefab's tree counts as active, as in Unity.
        bool ActiveForLookup
        {
            get
            {
                for (Transform t = rectTransform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfField) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            bool after = activeInHierarchy;
            if (before == after) return;
            if (after) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = AddComponentNoActivate(type);
            if (c is Transform) return c;
            if (activeInHierarchy) Engine.ActivateComponent(c);
            return c;
        }

        internal Component AddComponentNoActivate(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
            // [RequireComponent] and [DisallowMultipleComponent] are not read here, unlike Unity,
            // which adds the required components first and refuses a second copy of a component
            // that disallows one.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) =>
            (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveForLookup) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in rectTransform.children)
            {
                if (!includeInactive && !child.gameObject.activeSelfField) continue;
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !ActiveForLookup) return;
            foreach (var c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in rectTransform.children)
                if (includeInactive || child.gameObject.activeSelfField)
                    child.gameObject.CollectInChildren(list, includeInactive);
        }

        // ---- finding ----

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllObjectsSnapshot())
                if (go.activeInHierarchy && go.tag == tag) list.Add(go);
            return list.ToArray();
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            // An object where no component has the method is passed over silently, where Unity's
            // BroadcastMessage, with its default RequireReceiver option, logs an error when
            // nothing receives the message.
            Engine.SendMessage(this, methodName, value);
            foreach (var child in rectTransform.children.ToArray())
                child.gameObject.BroadcastMessage(methodName, value);
        }
    }
}
