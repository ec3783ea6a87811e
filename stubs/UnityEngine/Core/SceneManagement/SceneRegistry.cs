// Stand-in for Unity's scene bookkeeping behind SceneManager (scenes built by the host's registered builders).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public int handle;
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    internal static class SceneRegistry
    {
        private sealed class Registration
        {
            public string name;
            public int buildIndex;
            public Action build;
        }

        private sealed class PendingOp
        {
            public SceneData scene;
            public Registration registration;
            public LoadSceneMode mode;
            public bool unload;
            public AsyncOperation operation;
        }

        private static readonly List<Registration> registrations = new List<Registration>();
        private static readonly Dictionary<int, SceneData> byHandle = new Dictionary<int, SceneData>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<PendingOp> pending = new List<PendingOp>();
        private static int nextHandle = 1;
        private static int buildingHandle;
        private static int dontDestroyHandle;
        internal static int activeHandle;

        static SceneRegistry()
        {
            Reset();
        }

        public static void Reset()
        {
            registrations.Clear();
            byHandle.Clear();
            scenes.Clear();
            pending.Clear();
            buildingHandle = 0;
            dontDestroyHandle = 0;
            SceneData initial = Create("Untitled", -1);
            initial.isLoaded = true;
            scenes.Add(initial);
            activeHandle = initial.handle;
        }

        private static SceneData Create(string name, int buildIndex)
        {
            SceneData data = new SceneData { handle = nextHandle++, name = name, buildIndex = buildIndex };
            byHandle[data.handle] = data;
            return data;
        }

        public static SceneData Get(int handle)
        {
            return byHandle.TryGetValue(handle, out SceneData data) ? data : null;
        }

        public static int TargetHandle => buildingHandle != 0 ? buildingHandle : activeHandle;

        public static int DontDestroyOnLoadHandle()
        {
            if (dontDestroyHandle == 0)
            {
                SceneData data = Create("DontDestroyOnLoad", -1);
                data.isLoaded = true;
                dontDestroyHandle = data.handle;
            }
            return dontDestroyHandle;
        }

        public static void Register(string name, int buildIndex, Action build)
        {
            registrations.RemoveAll(r => r.name == name || r.buildIndex == buildIndex);
            registrations.Add(new Registration { name = name, buildIndex = buildIndex, build = build });
        }

        private static Registration Find(string name, int buildIndex)
        {
            foreach (Registration r in registrations)
            {
                if (name != null ? r.name == name : r.buildIndex == buildIndex)
                {
                    return r;
                }
            }
            return null;
        }

        public static AsyncOperation QueueLoad(string name, int buildIndex, LoadSceneMode mode)
        {
            Registration r = Find(name, buildIndex);
            if (r == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            SceneData data = Create(r.name, r.buildIndex);
            scenes.Add(data);
            AsyncOperation op = new AsyncOperation();
            pending.Add(new PendingOp { scene = data, registration = r, mode = mode, operation = op });
            return op;
        }

        public static AsyncOperation QueueUnload(SceneData data)
        {
            // Unity refuses to unload the last loaded scene and returns null, but this stub queues
            // that unload too.
            if (data == null || !scenes.Contains(data))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pending.Add(new PendingOp { scene = data, unload = true, operation = op });
            return op;
        }

        public static SceneData FindLoaded(string name, int buildIndex)
        {
            foreach (SceneData s in scenes)
            {
                if (name != null ? s.name == name : s.buildIndex == buildIndex)
                {
                    return s;
                }
            }
            return null;
        }

        public static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                PendingOp op = pending[0];
                if (!op.unload && !op.operation.allowSceneActivation)
                {
                    op.operation.progress = 0.9f;
                    return;
                }
                pending.RemoveAt(0);
                if (op.unload)
                {
                    Unload(op.scene);
                }
                else
                {
                    Load(op);
                }
                op.operation.Complete();
            }
        }

        private static void Load(PendingOp op)
        {
            SceneData data = op.scene;
            if (!scenes.Contains(data))
            {
                return;
            }
            if (op.mode == LoadSceneMode.Single)
            {
                foreach (SceneData other in scenes.ToArray())
                {
                    if (other != data && other.isLoaded)
                    {
                        Unload(other);
                    }
                }
                activeHandle = data.handle;
            }
            data.isLoaded = true;
            int previous = buildingHandle;
            buildingHandle = data.handle;
            try
            {
                Engine.RunDeferred(op.registration.build);
            }
            finally
            {
                buildingHandle = previous;
            }
            SceneManager.RaiseLoaded(new Scene(data.handle), op.mode);
        }

        private static void Unload(SceneData data)
        {
            if (!scenes.Contains(data))
            {
                return;
            }
            foreach (GameObject root in new Scene(data.handle).GetRootGameObjects())
            {
                Engine.DestroyNow(root);
            }
            data.isLoaded = false;
            scenes.Remove(data);
            if (activeHandle == data.handle)
            {
                activeHandle = 0;
                foreach (SceneData s in scenes)
                {
                    if (s.isLoaded)
                    {
                        activeHandle = s.handle;
                        break;
                    }
                }
            }
            SceneManager.RaiseUnloaded(new Scene(data.handle));
        }
    }
}
