// Stand-in for UnityEngine.SceneManagement.Scene (a handle to a loaded or unloaded scene): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int handleValue;

        internal Scene(int handle)
        {
            handleValue = handle;
        }

        internal int handle => handleValue;

        private SceneData Data => SceneRegistry.Get(handleValue);

        public string name => Data?.name;

        public int buildIndex => Data?.buildIndex ?? -1;

        public bool isLoaded => Data != null && Data.isLoaded;

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            // A scene that is not loaded gives an empty array here, unlike Unity, which throws an
            // ArgumentException.
            if (isLoaded)
            {
                foreach (GameObject go in Engine.SceneGameObjects())
                {
                    if (go.transform.parent == null && go.sceneHandle == handleValue)
                    {
                        roots.Add(go);
                    }
                }
            }
            return roots.ToArray();
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.handleValue == handleValue;
        }

        public override int GetHashCode()
        {
            return handleValue;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public enum UnloadSceneOptions
    {
        UnloadAllEmbeddedSceneObjects = 1
    }
}
