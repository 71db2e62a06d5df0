// Stands in for UnityEngine.GameObject and UnityEngine.Component: activation, components, lookups, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        /// <summary>keep: DontDestroyOnLoad; placeholder: missing children and components are made on lookup;
        /// asset: a loaded prefab (never active in the scene).</summary>
        internal bool self = true, keep, placeholder, asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name; this.asset = asset;
            transform = rect ? new RectTransform() : new Transform();
            transform.go = this; comps.Add(transform);
            if (!asset) Engine.roots.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.p == null ? !asset : transform.p.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy) Engine.SetLive(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && transform is not RectTransform) ToRect();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this; comps.Add(c);
            if (c is MonoBehaviour m) { Engine.behaviours.Add(m); Engine.Wake(m); }
            return c;
        }

        /// <summary>Swaps the Transform for a RectTransform, as Unity does when one is added.</summary>
        void ToRect()
        {
            Transform old = transform;
            var r = new RectTransform { go = this, p = old.p, kids = old.kids, lp = old.lp, lr = old.lr, ls = old.ls };
            foreach (var k in r.kids) k.p = r;
            if (old.p != null) old.p.kids[old.p.kids.IndexOf(old)] = r;
            comps[0] = transform = r;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            // Unity's GetComponent never adds a component; here only a placeholder object does,
            // and an abstract or non-Component type still gives null.
            return placeholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) ? AddComponent(type) : null;
        }
        public T[] GetComponents<T>() => comps.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public Component GetComponentInChildren(Type type)
        {
            var a = GetComponentsInChildren(type);
            return a.Length > 0 ? a[0] : null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        /// <summary>This object and its descendants in hierarchy order, skipping inactive ones unless asked.</summary>
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.self) return;
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) list.Add(c);
                foreach (var k in g.transform.kids) Walk(k.go);
            }
            Walk(this);
            return list.ToArray();
        }

        /// <summary>An active object by name, or by path ("a/b") from an object named like its first part.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            GameObject Search(GameObject g)
            {
                if (!g.self) return null;
                if (g.name == parts[0])
                {
                    var t = g.transform.Find(parts, 1, false);
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                foreach (var k in g.transform.kids) { var f = Search(k.go); if (f != null) return f; }
                return null;
            }
            foreach (var r in Engine.roots.ToArray()) { var f = Search(r); if (f != null) return f; }
            return null;
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour m && Engine.Method(m.GetType(), methodName) != null) { found = true; Engine.Send(m, methodName, value); }
            if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go.name; set => go.name = value; }
        internal override bool Alive => !destroyed && go is not null;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }
}
