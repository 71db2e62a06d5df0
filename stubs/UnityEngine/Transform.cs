// Stands in for UnityEngine.Transform and RectTransform: the hierarchy, local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal List<Transform> kids = new();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value.x, value.y, value.z); }
        Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 position
        {
            get => p == null ? lp : p.rotation * Vector3.Scale(p.lossyScale, lp) + p.position;
            set => lp = p == null ? value : Div(Quaternion.Inverse(p.rotation) * (value - p.position), p.lossyScale);
        }
        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);

        public Transform parent { get => p; set => SetParent(value); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (p != null) p.kids.Remove(this); else Engine.roots.Remove(go);
            p = parent;
            if (p != null) p.kids.Add(this); else if (!go.asset) Engine.roots.Add(go);
            if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? ws : Div(ws, p.lossyScale); }
            if (was != go.activeInHierarchy) Engine.SetLive(go, !was);
        }

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public int GetSiblingIndex() => p == null ? Engine.roots.IndexOf(go) : p.kids.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here. Unity instead moves it within the scene's root
            // order, and GetSiblingIndex reads that order from Engine.roots.
            if (p == null) return;
            p.kids.Remove(this);
            p.kids.Insert(Mathf.Clamp(index, 0, p.kids.Count), this);
        }

        /// <summary>A descendant by name or "a/b" path, inactive ones included. Inside a placeholder a missing
        /// child is made (as a placeholder too).</summary>
        public Transform Find(string n) => Find(n.Split('/'), 0, true);
        internal Transform Find(string[] parts, int i, bool make)
        {
            var t = this;
            for (; i < parts.Length; i++)
            {
                var next = t.kids.Find(k => k.name == parts[i]);
                if (next == null)
                {
                    if (!make || !t.go.placeholder) return null;
                    next = new GameObject(parts[i], true, false) { placeholder = true }.transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        /// <summary>The direct children, inactive ones included.</summary>
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>Anchors sit at the parent's centre here, so this is localPosition's x and y.</summary>
        public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }
        /// <summary>
        /// Centred on the origin here. Unity offsets rect.x and rect.y by the pivot, so the two
        /// agree only for a pivot of (0.5, 0.5).
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
