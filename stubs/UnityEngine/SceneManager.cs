// Stands in for UnityEngine.SceneManagement.SceneManager; scenes are laid by the host's SceneBuilder.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Stand-in only: makes scene i's root objects.</summary>
        public static Action<int> SceneBuilder;
        internal static int pending = -1;

        /// <summary>As in Unity, the load happens at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void LoadPending()
        {
            if (pending < 0) return;
            int i = pending;
            pending = -1;
            foreach (var r in Engine.roots.ToArray()) if (!r.keep) Engine.Kill(r);
            SceneBuilder?.Invoke(i);
        }
    }
}
