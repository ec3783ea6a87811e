// Stand-in for Unity's player loop and object registry (lifecycle messages in Unity's order, destroy queue, Invoke timers).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        private struct PendingDestroy
        {
            public Object target;
            public double due;
        }

        private sealed class InvokeTimer
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float repeatRate;
            public bool cancelled;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        private static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
        private static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        private static readonly List<GameObject> deferred = new List<GameObject>();
        private static int deferDepth;
        internal static bool quitRequested;

        /// <summary>
        /// Reseeds Random with 0, while Unity seeds it with a varying value at startup.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components)
                {
                    c.isDestroyed = true;
                }
            }
            foreach (ScriptableObject so in scriptableObjects)
            {
                so.isDestroyed = true;
            }
            gameObjects.Clear();
            components.Clear();
            scriptableObjects.Clear();
            exceptions.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            deferred.Clear();
            deferDepth = 0;
            quitRequested = false;
            Coroutines.Clear();
            Time.Reset();
            AudioListener.pause = false;
            RenderSettings.skybox = null;
            Input.Clear();
            Random.InitState(0);
        }

        /// <summary>
        /// Each exception is also kept in exceptions until Reset, which Unity's Debug.LogException
        /// does not do.
        /// </summary>
        public static void ReportException(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        public static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
            go.sceneHandle = SceneRegistry.TargetHandle;
            if (deferDepth > 0)
            {
                go.awakeDeferred = true;
                deferred.Add(go);
            }
        }

        public static void RegisterScriptableObject(ScriptableObject so)
        {
            scriptableObjects.Add(so);
        }

        public static IEnumerable<GameObject> SceneGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed && !go.transform.root.gameObject.isAsset)
                {
                    yield return go;
                }
            }
        }

        public static int RootSiblingIndex(GameObject go)
        {
            int index = 0;
            foreach (GameObject other in gameObjects)
            {
                if (other == go)
                {
                    return index;
                }
                if (!other.isDestroyed && other.transform.parent == null && other.sceneHandle == go.sceneHandle)
                {
                    index++;
                }
            }
            return index;
        }

        public static IEnumerable<Object> FindObjects(Type type, bool includeInactive, bool includeAssets)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (ScriptableObject so in scriptableObjects.ToArray())
                {
                    if (!so.isDestroyed && type.IsInstanceOfType(so))
                    {
                        yield return so;
                    }
                }
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.isDestroyed)
                {
                    continue;
                }
                if (!includeAssets && go.transform.root.gameObject.isAsset)
                {
                    continue;
                }
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        public static void RunDeferred(Action build)
        {
            deferDepth++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
            {
                WakeDeferred();
            }
        }

        public static void BeginDefer()
        {
            deferDepth++;
        }

        public static void EndDefer()
        {
            deferDepth--;
            if (deferDepth == 0)
            {
                WakeDeferred();
            }
        }

        private static void WakeDeferred()
        {
            List<GameObject> list = new List<GameObject>(deferred);
            deferred.Clear();
            foreach (GameObject go in list)
            {
                go.awakeDeferred = false;
            }
            foreach (GameObject go in list)
            {
                if (!go.isDestroyed && go.activeInHierarchy)
                {
                    WakeObject(go);
                }
            }
        }

        public static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true))
            {
                foreach (Component existing in go.components)
                {
                    if (!existing.isDestroyed && existing.GetType() == type)
                    {
                        Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                        return null;
                    }
                }
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component c = AttachNew(go, type);
            if (c != null && !go.awakeDeferred && go.activeInHierarchy)
            {
                Wake(c);
            }
            return c;
        }

        public static Component AttachNew(GameObject go, Type type)
        {
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return null;
            }
            if (deferDepth > 0 || go.transform == null || go.transform.root.gameObject.isAsset)
            {
                // built as a scene or prefab asset: the loader's stored values; a script added while playing keeps its own
                Cloner.FillSerializedDefaults(c);
            }
            c.AttachTo(go);
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        private static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transform;
            if (old.GetType() == type || type.IsAssignableFrom(old.GetType()))
            {
                return null;
            }
            Transform replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.AttachTo(go);
            replacement.TakeHierarchyFrom(old);
            go.ReplaceTransform(replacement);
            old.isDestroyed = true;
            int index = components.IndexOf(old);
            if (index >= 0)
            {
                components[index] = replacement;
            }
            else
            {
                components.Add(replacement);
            }
            replacement.awoken = old.awoken;
            replacement.enableRunning = old.enableRunning;
            return replacement;
        }

        private static void Wake(Component c)
        {
            if (c.awoken || c.isDestroyed)
            {
                return;
            }
            c.awoken = true;
            MessageSet m = Messages.For(c);
            Messages.Call(c, m.Awake);
            if (!c.isDestroyed && c.IsEnabledFlag && c.gameObject.activeInHierarchy && !c.enableRunning)
            {
                c.enableRunning = true;
                Messages.Call(c, m.OnEnable);
            }
        }

        private static void WakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.isDestroyed || !go.activeInHierarchy)
                {
                    return;
                }
                if (!c.awoken)
                {
                    Wake(c);
                }
                else if (!c.isDestroyed && c.IsEnabledFlag && !c.enableRunning)
                {
                    c.enableRunning = true;
                    Messages.Call(c, Messages.For(c).OnEnable);
                }
            }
        }

        private static void Disable(Component c)
        {
            if (!c.enableRunning)
            {
                return;
            }
            c.enableRunning = false;
            Messages.Call(c, Messages.For(c).OnDisable);
        }

        private static void CollectSubtree(Transform t, List<GameObject> result)
        {
            result.Add(t.gameObject);
            foreach (Transform child in t.children.ToArray())
            {
                CollectSubtree(child, result);
            }
        }

        private static void ActivateHierarchy(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(go.transform, subtree);
            foreach (GameObject g in subtree)
            {
                if (!g.isDestroyed && !g.awakeDeferred && g.activeInHierarchy)
                {
                    WakeObject(g);
                }
            }
        }

        private static void DeactivateHierarchy(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(go.transform, subtree);
            foreach (GameObject g in subtree)
            {
                if (g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    Disable(c);
                }
                Coroutines.StopAll(g);
            }
        }

        public static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                ActivateHierarchy(go);
            }
            else if (wasActive && !now)
            {
                DeactivateHierarchy(go);
            }
        }

        public static void OnParentChanged(GameObject go, bool wasActive)
        {
            OnActiveChanged(go, wasActive);
        }

        public static void OnEnabledChanged(Behaviour b)
        {
            GameObject go = b.gameObject;
            if (go == null || !b.awoken || go.awakeDeferred || b.isDestroyed)
            {
                return;
            }
            if (b.enabled && go.activeInHierarchy && !b.enableRunning)
            {
                b.enableRunning = true;
                Messages.Call(b, Messages.For(b).OnEnable);
            }
            else if (!b.enabled)
            {
                Disable(b);
            }
        }

        /// <summary>
        /// A child object moves its whole root to the kept scene here, without the warning Unity
        /// gives that DontDestroyOnLoad only works for root objects.
        /// </summary>
        public static void MarkDontDestroyOnLoad(GameObject go)
        {
            GameObject root = go.transform.root.gameObject;
            root.sceneHandle = SceneRegistry.DontDestroyOnLoadHandle();
        }

        public static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new PendingDestroy { target = obj, due = t > 0f ? Time.timeExact + t : double.NegativeInfinity });
        }

        public static void ProcessDestroyQueue()
        {
            bool any = true;
            while (any)
            {
                any = false;
                double now = Time.timeExact;
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    if (destroyQueue[i].due <= now)
                    {
                        Object target = destroyQueue[i].target;
                        destroyQueue.RemoveAt(i);
                        i--;
                        any = true;
                        DestroyNow(target);
                    }
                }
            }
        }

        public static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.isDestroyed = true;
                    if (obj is ScriptableObject so)
                    {
                        scriptableObjects.Remove(so);
                    }
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(go.transform, subtree);
            if (go.activeInHierarchy && !go.awakeDeferred)
            {
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Disable(c);
                    }
                }
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c.awoken && !c.isDestroyed)
                    {
                        Messages.Call(c, Messages.For(c).OnDestroy);
                    }
                }
            }
            foreach (GameObject g in subtree)
            {
                Coroutines.StopAll(g);
                foreach (Component c in g.components)
                {
                    c.isDestroyed = true;
                    c.enableRunning = false;
                }
                g.isDestroyed = true;
            }
            go.transform.DetachFromParentForDestroy();
        }

        private static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c.awoken)
            {
                Messages.Call(c, Messages.For(c).OnDestroy);
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                CancelInvoke(mb, null);
            }
            c.isDestroyed = true;
            c.gameObject.components.Remove(c);
        }

        public static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            invokes.Add(new InvokeTimer { owner = owner, methodName = methodName, due = Time.timeExact + time, repeatRate = repeatRate });
        }

        public static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeTimer timer in invokes)
            {
                if (ReferenceEquals(timer.owner, owner) && (methodName == null || timer.methodName == methodName))
                {
                    timer.cancelled = true;
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeTimer timer in invokes.ToArray())
            {
                if (timer.cancelled || Time.timeExact < timer.due)
                {
                    continue;
                }
                if (!timer.owner)
                {
                    timer.cancelled = true;
                    continue;
                }
                if (timer.repeatRate > 0f)
                {
                    timer.due += timer.repeatRate;
                }
                else
                {
                    timer.cancelled = true;
                }
                MethodInfo m = Messages.Find(timer.owner.GetType(), timer.methodName);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + timer.owner.GetType().Name + "." + timer.methodName + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(timer.owner, m, null);
            }
            invokes.RemoveAll(t => t.cancelled);
        }

        private static void RunStarts()
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.isDestroyed && c.awoken && !c.started && c.enableRunning)
                {
                    c.started = true;
                    Messages.Call(c, Messages.For(c).Start);
                }
            }
        }

        private static void RunPass(Func<MessageSet, MethodInfo> select)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.isDestroyed || !c.started || !c.enableRunning)
                {
                    continue;
                }
                MethodInfo m = select(Messages.For(c));
                if (m != null)
                {
                    Messages.Invoke(c, m, null);
                }
            }
        }

        public static void RunFrame(float frameTime)
        {
            SceneRegistry.ProcessPending();

            float unscaled = Math.Max(frameTime, 0f);
            float clamped = Math.Min(unscaled, 1f / 3f);
            Time.frameCountValue++;
            Time.unscaledDeltaTimeValue = unscaled;
            Time.unscaledTimeValue += unscaled;
            Time.deltaTimeValue = clamped * Time.timeScaleValue;
            Time.timeValue += Time.deltaTimeValue;

            RunStarts();

            while (Time.fixedTimeValue + Time.fixedDeltaTimeValue <= Time.timeValue + 1e-9)
            {
                Time.fixedTimeValue += Time.fixedDeltaTimeValue;
                Time.inFixedStep = true;
                try
                {
                    RunPass(m => m.FixedUpdate);
                    try
                    {
                        Physics.Simulate(Time.fixedDeltaTimeValue);
                    }
                    catch (Exception e)
                    {
                        ReportException(e);
                    }
                    Coroutines.Resume(CoroutinePhase.FixedUpdate);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            RunStarts();
            RunPass(m => m.Update);
            Coroutines.Resume(CoroutinePhase.Update);
            RunInvokes();
            RunStarts();
            RunPass(m => m.LateUpdate);
            ProcessDestroyQueue();
            Coroutines.Resume(CoroutinePhase.EndOfFrame);
            ProcessDestroyQueue();

            gameObjects.RemoveAll(g => g.isDestroyed);
            components.RemoveAll(c => c.isDestroyed);
        }
    }
}
