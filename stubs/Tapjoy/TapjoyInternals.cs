// Stand-in for the Tapjoy SDK's internals (outside code, not available here): the Android binding and
// the holder of the scene hooks and functions the bootstrap hands over. The native side is not rebuilt:
// installing records that it happened, and the scene events are kept as the SDK would see them.
using System;
using System.Collections.Generic;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    public static class ApiBindingAndroid
    {
        public static int InstallCount { get; private set; }

        public static void Install() { InstallCount++; }
    }

    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        /// <summary>The scene events received, in order ("loaded Main 0").</summary>
        public static readonly List<string> Events = new List<string>();

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene) { Events.Add("active " + newScene.name); }

        public static void OnSceneLoaded(SceneCompat scene, int mode) { Events.Add("loaded " + scene.name + " " + mode); }

        public static void OnSceneUnloaded(SceneCompat scene) { Events.Add("unloaded " + scene.name); }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    public sealed class SceneCompat
    {
        public readonly object scene;
        public readonly bool isValid;
        public readonly int buildIndex;
        public readonly string name;
        public readonly string path;

        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            this.scene = scene;
            this.isValid = isValid;
            this.buildIndex = buildIndex;
            this.name = name;
            this.path = path;
        }
    }
}
