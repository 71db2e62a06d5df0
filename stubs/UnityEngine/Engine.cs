// Stand-in only: the engine's frame loop and message delivery (the host and tests drive it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Object> doomed = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<Call> invokes = new();
        internal static double clock, fixedClock;
        internal static int frame;

        internal sealed class Call(MonoBehaviour m, string name, double at, float rate)
        {
            internal readonly MonoBehaviour m = m;
            internal readonly string name = name;
            internal readonly float rate = rate;
            internal double at = at;
        }

        /// <summary>The current root GameObjects.</summary>
        public static GameObject[] Roots => roots.ToArray();

        /// <summary>Runs one frame.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Input.NextFrame();
            SceneManager.LoadPending();
            Time.deltaTime = deltaTime * Time.timeScale;
            clock += Time.deltaTime;
            Time.time = (float)clock;
            foreach (var m in behaviours.ToArray())
                if (m.live && !m.started && m.Alive) { m.started = true; Send(m, "Start"); }
            // Fixed steps run for all the scaled time that has passed, with no cap, so one long
            // Step runs more FixedUpdates than Unity would; Unity limits a frame's time by
            // Time.maximumDeltaTime.
            for (; fixedClock + Time.fixedDeltaTime <= clock + 1e-6; fixedClock += Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Time.deltaTime = deltaTime * Time.timeScale;
            }
            Each("Update");
            foreach (var i in invokes.ToArray())
            {
                if (!i.m.Alive) invokes.Remove(i);
                if (clock + 1e-6 < i.at || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                Send(i.m, i.name);
            }
            foreach (var c in coroutines.ToArray())
                if (!c.owner.Alive) c.done = true;
                else if (!c.done && c.Ready) c.Step();
            coroutines.RemoveAll(c => c.done);
            Each("LateUpdate");
            while (doomed.Count > 0) { var o = doomed[0]; doomed.RemoveAt(0); Kill(o); }
            behaviours.RemoveAll(m => m.destroyed);
        }

        /// <summary>Steps frames of 1/30 s for that much game time.</summary>
        public static void Run(float seconds)
        {
            for (; seconds > 1e-6f; seconds -= 1 / 30f) Step(Math.Min(seconds, 1 / 30f));
        }

        /// <summary>Destroys every object and resets time, input and loaded resources.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) Kill(r);
            roots.Clear(); behaviours.Clear(); doomed.Clear(); coroutines.Clear(); invokes.Clear();
            clock = fixedClock = 0; frame = 0;
            Time.time = Time.deltaTime = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
            Input.NextFrame(); Input.NextFrame();
            Resources.loaded.Clear();
            SceneManager.pending = -1;
            Application.QuitRequested = false;
        }

        public static void SendApplicationPause(bool pause) => Each("OnApplicationPause", pause, false);
        public static void SendApplicationQuit() => Each("OnApplicationQuit", null, false);

        static void Each(string message, object arg = null, bool started = true)
        {
            foreach (var m in behaviours.ToArray())
                if (m.live && (m.started || !started) && m.Alive) Send(m, message, arg);
        }

        #region Messages

        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        /// <summary>A method by name declared on the type or its bases below MonoBehaviour, any access.</summary>
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var mi)) return mi;
            for (var t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = mi;
        }

        /// <summary>Calls a message; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void Send(MonoBehaviour m, string name, object arg = null)
        {
            var mi = Method(m.GetType(), name);
            if (mi == null) return;
            try { mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        /// <summary>Awake the first time, then OnEnable if enabled, while the object is active.</summary>
        internal static void Wake(MonoBehaviour m)
        {
            if (!m.gameObject.activeInHierarchy) return;
            if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
            if (m.Alive && m.enabled && !m.live && m.gameObject.activeInHierarchy) { m.live = true; Send(m, "OnEnable"); }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (m.live) { m.live = false; Send(m, "OnDisable"); }
        }

        /// <summary>The object became active (or inactive) in the hierarchy: tell it and its active descendants.</summary>
        internal static void SetLive(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour m && m.Alive)
                    if (on) Wake(m);
                    else { Disable(m); coroutines.ForEach(x => x.done |= x.owner == m); }
            foreach (var k in g.transform.kids.ToArray())
                if (k.go.self) SetLive(k.go, on);
        }

        /// <summary>Destroys now: OnDisable, OnDestroy, then Unity's null.</summary>
        internal static void Kill(Object o)
        {
            // A Transform is silently kept here; Unity also refuses to destroy one but logs an
            // error.
            if (!o || o is Transform) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) SetLive(g, false);
                void Tree(GameObject x)
                {
                    foreach (var c in x.comps.ToArray()) KillComponent(c);
                    foreach (var k in x.transform.kids.ToArray()) Tree(k.go);
                    x.destroyed = true;
                }
                Tree(g);
                if (g.transform.p != null) g.transform.p.kids.Remove(g.transform); else roots.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m) Disable(m);
                KillComponent(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                coroutines.ForEach(x => x.done |= x.owner == m);
                if (m.awoken) Send(m, "OnDestroy");
                m.live = false;
            }
            c.destroyed = true;
        }

        #endregion
    }
}
