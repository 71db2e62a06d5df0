// Stands in for UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;
        public virtual string name { get => objName; set => objName = value; }
        internal virtual bool Alive => !destroyed;

        static bool Dead(Object o) => o is null || !o.Alive;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => this == o as Object;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent);

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.doomed.Add(obj); }
        public static void DestroyImmediate(Object obj) => Engine.Kill(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity warns and ignores a target that is not a root object or a component on one.
            // Here keep is set on any object without a warning. Scene loads read keep only on root
            // objects.
            if (go) go.keep = true;
        }

        /// <summary>The first component of type T on an active object in the scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var r in Engine.roots.ToArray())
                if (r.GetComponentsInChildren(typeof(T)) is { Length: > 0 } found) return (T)(Object)found[0];
            return null;
        }

        #region Instantiate: copy the hierarchy, then the fields, remapping references inside it

        static T Clone<T>(T original, Transform parent) where T : Object
        {
            var src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, null, map);
            foreach (var (o, c) in map)
                if (o is Component && o is not Transform) CopyFields(o, c, map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            root.asset = false;
            if (parent == null)
            {
                Engine.roots.Add(root);
                root.transform.position = src.transform.position;
                root.transform.rotation = src.transform.rotation;
                if (root.activeSelf) Engine.SetLive(root, true);
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, s.transform is RectTransform, true) { self = s.self, placeholder = s.placeholder };
            Transform st = s.transform, t = g.transform;
            map[s] = g; map[st] = t;
            (t.lp, t.lr, t.ls) = (st.lp, st.lr, st.ls);
            if (t is RectTransform r) r.sizeDelta = ((RectTransform)st).sizeDelta;
            if (parent != null) { t.p = parent; parent.kids.Add(t); g.asset = false; }
            foreach (var c in s.comps)
                if (c is not Transform)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = g; g.comps.Add(n); map[c] = n;
                    if (n is MonoBehaviour m) Engine.behaviours.Add(m);
                }
            foreach (var k in st.kids) CopyTree(k.go, t, map);
            return g;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields (every field of the
        /// stand-ins' own types), except readonly/[NonSerialized] ones and values that are not plain data,
        /// object references, or arrays/lists of those.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Plain(f.FieldType, true)
                        && (f.IsPublic || t.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>
        /// Any value type passes here, so a field of a custom struct is copied whole. Unity
        /// serializes such a struct only when its type is marked [Serializable], so otherwise the
        /// clone's field keeps its default.
        /// </summary>
        static bool Plain(Type t, bool list) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || list && (t.IsArray ? Plain(t.GetElementType(), false)
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Plain(t.GetGenericArguments()[0], false));

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
                default: return v;
            }
        }

        #endregion
    }
}
