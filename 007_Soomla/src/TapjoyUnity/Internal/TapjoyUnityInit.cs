/*
 * On the first Awake of any instance, installs the Android API binding and connects Unity's
 * SceneManager to UnityDependency. Scene events are forwarded to it, and scene queries and JSON
 * serialization are supplied to it as delegates. Every Scene is wrapped into a SceneCompat before
 * it is passed on.
 */
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by all instances; later instances skip setup and do not add the
        /// scene handlers a second time.
        /// </summary>
        static bool initialized;

        void Awake()
        {
            if (!initialized)
            {
                initialized = true;
                ApiBindingAndroid.Install();

                SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
                // The LoadSceneMode enum is passed on as its int value.
                SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
                SceneManager.sceneUnloaded += (scene) => UnityDependency.OnSceneUnloaded(Wrap(scene));

                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));

                UnityDependency.ToJson = (obj) => JsonUtility.ToJson(obj);
            }
        }

        static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
