using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    /// <summary>
    /// MonoBehavior to be added to a GameObject in a scene to initialize Tapjoy plugin.
    /// </summary>
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        private static bool initialized = false;

        private void Awake()
        {
#if !UNITY_EDITOR
            if (!initialized)
            {
                initialized = true;

                ApiBindingAndroid.Install();

                // Wire some Unity static events into Tapjoy SDK.

                SceneManager.activeSceneChanged += (oldScene, newScene) =>
                    UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));

                SceneManager.sceneLoaded += (scene, mode) =>
                    UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);

                SceneManager.sceneUnloaded += (scene) =>
                    UnityDependency.OnSceneUnloaded(Wrap(scene));

                // ...and wire some Unity APIs.

                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));

                UnityDependency.ToJson = JsonUtility.ToJson;
            }
#endif
        }

        private static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(
                scene,
                scene.IsValid(),
                scene.buildIndex,
                scene.name,
                scene.path);
        }
    }
}
