// Stand-in for UnityEngine.Transform and RectTransform (not Unity's code): parent/children tree with local
// position, rotation and scale; world values are computed through the parents. Every GameObject's
// transform is a RectTransform, so UI code can cast it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentField;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get => parentField;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentField != null) t = t.parentField;
                return t;
            }
        }

        [Obsolete] public int GetChildCount() => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        /// <summary>
        /// A loop runs over a copy of the children taken when it starts, so reparenting inside a
        /// foreach doesn't change what is visited; Unity's enumerator reads the live child list.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            for (var a = p; a != null; a = a.parentField)
                if (a == this) return; // would make a cycle
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            bool ddol = root.gameObject.dontDestroyOnLoad;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SetParentRaw(p);
            if (p == null) go.dontDestroyOnLoad = ddol;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive)
            {
                if (nowActive) Engine.Activate(go);
                else Engine.Deactivate(go);
            }
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        internal void SetParentRaw(Transform p)
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        }

        internal void CopyLocalFrom(Transform src)
        {
            localPos = src.localPos;
            localRot = src.localRot;
            localScl = src.localScl;
            if (this is RectTransform r && src is RectTransform s) r.CopyRectFrom(s);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { t = t.parentField; if (t == null) return null; continue; }
                Transform found = null;
                foreach (var c in t.children)
                    if (c.name == part && !c.destroyed) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        // ---- local values ----
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        // ---- world values ----
        public Vector3 position
        {
            get => parentField == null ? localPos : parentField.TransformPoint(localPos);
            set => localPos = parentField == null ? value : parentField.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRot : parentField.rotation * localRot;
            set => localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Parent scales are multiplied axis by axis and rotation is ignored, so under a rotated,
        /// unevenly scaled parent this differs from Unity's lossyScale, which takes rotation into
        /// account.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                var s = localScl;
                for (var p = parentField; p != null; p = p.parentField) s = Vector3.Scale(s, p.localScl);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localRot * Vector3.Scale(p, localScl) + localPos;
            return parentField == null ? v : parentField.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100f, 100f);
        Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        internal void CopyRectFrom(RectTransform s)
        {
            size = s.size;
            aMin = s.aMin;
            aMax = s.aMax;
            pivotField = s.pivotField;
        }

        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 anchorMin { get => aMin; set => aMin = value; }
        public Vector2 anchorMax { get => aMax; set => aMax = value; }

        // The anchor offset is not modelled: anchoredPosition is the local position's x and y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// This is anchoredPosition minus size times pivot, with the anchors unused; Unity gives
        /// the same value only when anchorMin equals anchorMax.
        /// </summary>
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(size, pivotField);
            set
            {
                var d = value - offsetMin;
                size -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivotField);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(size, Vector2.one - pivotField);
            set
            {
                var d = value - offsetMax;
                size += d;
                anchoredPosition += Vector2.Scale(d, pivotField);
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
