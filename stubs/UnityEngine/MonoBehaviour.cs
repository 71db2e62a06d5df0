// Stands in for UnityEngine.Behaviour, MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour m && go is not null && go.activeInHierarchy)
                    if (value) Engine.Wake(m); else Engine.Disable(m);
            }
        }
        public bool isActiveAndEnabled => on && go is not null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>awoken: Awake ran; started: Start ran; live: OnEnable ran and OnDisable has not.</summary>
        [NonSerialized] internal bool awoken, started, live;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => c.done |= c.owner == this);

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Call(this, methodName, Engine.clock + time, 0));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Call(this, methodName, Engine.clock + time, repeatRate));
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.m == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.m == this && i.name == methodName);
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.m == this && i.name == methodName);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new();
        internal bool done;
        internal int frame;
        internal double wakeAt;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready => Engine.frame >= frame && Engine.clock + 1e-6 >= wakeAt && (waitFor == null || waitFor.done);

        /// <summary>Runs up to the next yield.</summary>
        internal void Step()
        {
            waitFor = null;
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                try { if (!e.MoveNext()) { stack.Pop(); continue; } }
                catch (Exception x) { Debug.LogError(x); break; }
                frame = Engine.frame + 1;
                switch (e.Current)
                {
                    case WaitForSeconds w: wakeAt = Engine.clock + w.seconds; return;
                    case Coroutine c: waitFor = c; return;
                    case IEnumerator n: stack.Push(n); continue;
                    default: return;
                }
            }
            done = true;
        }
    }
}
