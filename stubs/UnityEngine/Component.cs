// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (not Unity's code): the component side of
// the object tree, the enabled flag, coroutines and Invoke. The messages (Awake, Start, Update...) are
// called by Engine.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Component passes lookups, tag and name on to its GameObject; Behaviour hands enabling and
    /// disabling to Engine only while the object is live and active in the hierarchy; MonoBehaviour
    /// starts coroutines and Invoke through Engine.
    /// </summary>
    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal long creationOrder;

        public GameObject gameObject
        {
            get => gameObjectField;
            internal set => gameObjectField = value;
        }

        public Transform transform => gameObjectField.transform;

        public override string name
        {
            get => gameObjectField != null ? gameObjectField.name : base.name;
            set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; }
        }

        /// <summary>
        /// Only the strings are compared, so an undefined tag gives false here, unlike Unity, which
        /// throws.
        /// </summary>
        public bool CompareTag(string t) => gameObjectField.tag == t;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectField.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObjectField.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectField.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObjectField.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        // Lifecycle state kept by Engine.
        internal bool awoken, onEnableCalled, started;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (destroyed || gameObjectField == null || !gameObjectField.activeInHierarchy) return;
                if (value) Engine.ActivateComponent(this);
                else Engine.DisableComponent(this);
            }
        }

        public bool isActiveAndEnabled => enabledField && !destroyed && gameObjectField != null &&
                                          gameObjectField.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || gameObjectField == null || !gameObjectField.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            var it = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            var c = StartCoroutine(it);
            if (c != null) c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    }
}
