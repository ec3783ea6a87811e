// Stand-in for UnityEngine.GameObject (components, activation, tag, layer, scene, Find): written from the callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal int sceneHandle;
        internal bool awakeDeferred;
        private Transform cachedTransform;
        private int layerValue;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            cachedTransform = new Transform();
            cachedTransform.AttachTo(this);
            components.Add(cachedTransform);
            Engine.RegisterGameObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => cachedTransform;

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !active)
                {
                    return false;
                }
                Transform parent = cachedTransform.parent;
                if (parent == null)
                {
                    return !isAsset;
                }
                return parent.gameObject.activeInHierarchy;
            }
        }

        public int layer
        {
            get => layerValue;
            set
            {
                if (value < 0 || value > 31)
                {
                    throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                }
                layerValue = value;
            }
        }

        public string tag
        {
            get => tagValue;
            // Any string is accepted and null becomes Untagged, while Unity throws when the tag is
            // not defined in its tag list.
            set => tagValue = value ?? "Untagged";
        }

        public Scene scene
        {
            get
            {
                GameObject root = cachedTransform.root.gameObject;
                return root.isAsset ? default : new Scene(root.sceneHandle);
            }
        }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            Engine.OnActiveChanged(this, wasActive);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            int index = components.IndexOf(cachedTransform);
            components[index] = replacement;
            cachedTransform = replacement;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (isDestroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(typeof(T), result);
            return result.ToArray();
        }

        internal void CollectComponents<T>(Type type, List<T> result)
        {
            foreach (Component c in components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    result.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in cachedTransform.children)
            {
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(typeof(T), includeInactive, result);
            return result.ToArray();
        }

        internal void CollectInChildren<T>(Type type, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(type, result);
            foreach (Transform child in cachedTransform.children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T), false);
        }

        internal Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = cachedTransform; t != null; t = t.parent)
            {
                GameObject go = t.gameObject;
                if (includeInactive || go.activeInHierarchy)
                {
                    Component found = go.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = BroadcastInternal(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private bool BroadcastInternal(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = Messages.Send(this, methodName, value);
            foreach (Transform child in cachedTransform.children.ToArray())
            {
                received |= child.gameObject.BroadcastInternal(methodName, value);
            }
            return received;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in Engine.SceneGameObjects())
            {
                if (!go.activeInHierarchy || go.name != first)
                {
                    continue;
                }
                if (fromRoot && go.cachedTransform.parent != null)
                {
                    continue;
                }
                if (rest == null)
                {
                    return go;
                }
                Transform found = go.cachedTransform.Find(rest);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// An undefined tag simply finds nothing in this stub, while Unity throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneGameObjects())
            {
                if (go.activeInHierarchy && go.tagValue == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Engine.SceneGameObjects())
            {
                if (go.activeInHierarchy && go.tagValue == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
