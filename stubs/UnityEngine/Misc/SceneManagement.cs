// Stand-in for UnityEngine.SceneManagement (engine host, not rebuilt): the host's one scene, loaded
// once at start (sceneLoaded and activeSceneChanged are raised then).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal bool loaded;
        public string name { get { return loaded ? "Main" : null; } }
        public string path { get { return loaded ? "Assets/Scenes/Main.unity" : null; } }
        public int buildIndex { get { return loaded ? 0 : -1; } }
        public bool IsValid() { return loaded; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return 1; } }

        public static Scene GetActiveScene() { return new Scene { loaded = true }; }

        public static Scene GetSceneAt(int index) { return new Scene { loaded = index == 0 }; }

        /// <summary>The host has loaded the scene: it becomes the active one.</summary>
        internal static void Loaded()
        {
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
            activeSceneChanged?.Invoke(new Scene(), GetActiveScene());
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
