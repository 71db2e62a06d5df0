// Stands in for UnityEngine.Resources: text assets, text prefabs and blank placeholders from Resources/.
// A text prefab (Resources/<path>.prefab) has one item a line; indentation nests items:
//   Name               an object: the first line is the root, deeper objects are children of the one above
//   Name [inactive]    an object that starts inactive
//   +Type              a component of the object above (type name, looked up in every loaded assembly);
//                      +Transform / +RectTransform stand for the object's own transform
//   member = value     a field or property of the component above: a number, true/false, text, an enum name,
//                      "x y z" for a vector or colour, a path from the root to an object of this prefab
//                      ("." = the root; a component-typed member gets that object's component), items split by ";"
//   # a comment
// Objects read are placeholders (DESIGN.md): children and components the file leaves out are made on lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Stand-in only: the folder read.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<(Type, string), Object> loaded = new();

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue((typeof(T), path), out var o)) return (T)o;
            string file = Path.Combine(Root, path), name = Path.GetFileName(path);
            if (typeof(T) == typeof(TextAsset)) o = File.Exists(file + ".txt") ? new TextAsset(File.ReadAllText(file + ".txt")) : null;
            else if (typeof(T) == typeof(GameObject)) o = File.Exists(file + ".prefab") ? Prefab.Read(file + ".prefab") : Prefab.Make(name, null);
            else o = (Object)Activator.CreateInstance(typeof(T), true);
            if (o != null) o.name = name;
            return (T)(loaded[(typeof(T), path)] = o);
        }
    }

    static class Prefab
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, Type> types = new();

        internal static GameObject Make(string name, Transform parent)
        {
            var g = new GameObject(name, true, true) { placeholder = true };
            if (parent != null) { g.transform.SetParent(parent, false); g.asset = false; }
            return g;
        }

        internal static GameObject Read(string file)
        {
            GameObject root = null;
            var stack = new Stack<(int indent, object item)>();
            var sets = new List<(Component c, string member, string value, int line)>();
            var lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; n++)
            {
                string text = lines[n].Trim();
                if (text.Length == 0 || text[0] == '#') continue;
                int indent = lines[n].Length - lines[n].TrimStart().Length;
                while (stack.Count > 0 && stack.Peek().indent >= indent) stack.Pop();
                object above = stack.Count > 0 ? stack.Peek().item : null;
                int eq = text.IndexOf('=');
                if (eq > 0 && above is Component c) sets.Add((c, text[..eq].Trim(), text[(eq + 1)..].Trim(), n + 1));
                else if (text[0] == '+' && above is GameObject g)
                    stack.Push((indent, g.AddComponent(FindType(text[1..].Trim()) ?? throw Error(file, n + 1, "unknown component " + text))));
                else if (eq < 0 && text[0] != '+' && (above is GameObject || root == null))
                {
                    bool off = text.EndsWith("[inactive]");
                    var o = Make(off ? text[..^10].Trim() : text, (above as GameObject)?.transform);
                    o.self = !off;
                    root ??= o;
                    stack.Push((indent, o));
                }
                else throw Error(file, n + 1, "misplaced line");
            }
            foreach (var (c, member, value, line) in sets)
            {
                var (type, set) = Member(c, member) ?? throw Error(file, line, "no member " + member);
                try { set(Parse(value, type, root)); }
                catch (Exception e) { throw Error(file, line, e.Message); }
            }
            return root;
        }

        static Exception Error(string file, int line, string what) => new FormatException($"{file}:{line}: {what}");

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                t ??= all.FirstOrDefault(x => x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
            }
            return types[name] = t;
        }

        static (Type, Action<object>)? Member(object target, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) return (p.PropertyType, v => p.SetValue(target, v));
                var f = t.GetField(name, all);
                if (f != null) return (f.FieldType, v => f.SetValue(target, v));
            }
            return null;
        }

        static object Parse(string s, Type t, GameObject root)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = s.Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).Select(x => Parse(x, e, root)).ToList();
                var list = (IList)Activator.CreateInstance(t.IsArray ? typeof(List<>).MakeGenericType(e) : t);
                items.ForEach(x => list.Add(x));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(e, items.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var tr = s == "." ? root.transform : root.transform.Find(s.Split('/'), 0, false) ?? throw new Exception("no object " + s);
                return t == typeof(GameObject) ? tr.gameObject : tr.GetComponent(t);
            }
            var f = s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, Inv)).ToArray();
            if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
            if (t == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            return Convert.ChangeType(s, t, Inv);
        }
    }
}
