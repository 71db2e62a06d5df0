// Stands in for UnityEngine's static helpers: Mathf, Random, Time, Debug, Input, KeyCode, Handheld, Application.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static System.Random rnd = new System.Random();
        public static void InitState(int seed) => rnd = new System.Random(seed);
        /// <summary>max is exclusive; Range(a, a) gives a.</summary>
        public static int Range(int min, int max) => max <= min ? min : rnd.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so this never returns max itself, and value never returns 1.
        /// Unity's float Range and value can both return their upper bound.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rnd.NextDouble();
        public static float value => (float)rnd.NextDouble();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public static class Debug
    {
        /// <summary>Stand-in only: where log lines go.</summary>
        public static Action<string> Sink = s => Console.Error.WriteLine(s);
        public static void Log(object message) => Sink(message?.ToString());
        public static void LogWarning(object message) => Sink("Warning: " + message);
        public static void LogError(object message) => Sink("Error: " + message);
    }

    public enum KeyCode { None = 0, Escape = 27, O = 111, T = 116 }

    public static class Input
    {
        static HashSet<KeyCode> keys = new(), nextKeys = new();
        static HashSet<int> down = new(), nextDown = new(), up = new(), nextUp = new();
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);
        /// <summary>Stand-in only: the key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => nextKeys.Add(key);
        /// <summary>Stand-in only: the button goes down (or up) during the next frame.</summary>
        public static void PressMouse(int button) => nextDown.Add(button);
        public static void ReleaseMouse(int button) => nextUp.Add(button);

        internal static void NextFrame()
        {
            (keys, nextKeys) = (nextKeys, keys); nextKeys.Clear();
            (down, nextDown) = (nextDown, down); nextDown.Clear();
            (up, nextUp) = (nextUp, up); nextUp.Clear();
        }
    }

    public static class Handheld
    {
        /// <summary>No vibration on this platform.</summary>
        public static void Vibrate() { }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always WindowsPlayer here, whereas Unity gives the platform the player actually runs on.
        /// Code that checks for Android never takes that branch under this class.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        /// <summary>Stand-in only: set by Quit(), for the host to end.</summary>
        public static bool QuitRequested { get; internal set; }
        public static void Quit() { QuitRequested = true; Engine.SendApplicationQuit(); }
    }
}
