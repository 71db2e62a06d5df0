// Stands in for UnityEngine's plain components and assets (they keep what they are given) and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new();
        public float speed { get; set; } = 1;
        /// <summary>
        /// Play, Rebind and SetTrigger do nothing in this stub, so no state is played or reset and
        /// no trigger is set, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) { }
        public void Rebind() { }
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) { }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Nothing is played here, whereas Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Camera : Behaviour { }
    public class Canvas : Behaviour { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Material : Object { }
    public class AudioClip : Object { }
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    /// <summary>Android only; never reached on this platform.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new NotSupportedException();
        public void Call(string methodName, params object[] args) => throw new NotSupportedException();
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException();
        public T CallStatic<T>(string methodName, params object[] args) => throw new NotSupportedException();
        public T GetStatic<T>(string fieldName) => throw new NotSupportedException();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public delegate void AndroidJavaRunnable();
}
