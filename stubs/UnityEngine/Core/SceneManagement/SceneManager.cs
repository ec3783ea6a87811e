// Stand-in for UnityEngine.SceneManagement.SceneManager (loads the host's registered scenes at the next frame): written from the callers in src/.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        internal static void ResetEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            sceneUnloaded?.Invoke(scene);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            SceneRegistry.QueueLoad(sceneName, -1, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            SceneRegistry.QueueLoad(null, sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return SceneRegistry.QueueLoad(sceneName, -1, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return SceneRegistry.QueueUnload(SceneRegistry.FindLoaded(sceneName, -1));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            // The options are ignored in this stub, while Unity uses them to decide what happens
            // to the scene's objects on unload.
            return UnloadSceneAsync(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneRegistry.activeHandle);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData data = SceneRegistry.FindLoaded(name, -1);
            return data != null ? new Scene(data.handle) : default;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null)
            {
                throw new System.ArgumentException("gameObject is null");
            }
            if (!scene.IsValid() || !scene.isLoaded)
            {
                throw new System.ArgumentException("Scene to move to is invalid or not loaded.");
            }
            if (go.transform.parent != null)
            {
                throw new System.ArgumentException("Gameobject is not a root in a scene");
            }
            go.sceneHandle = scene.handle;
        }
    }
}
