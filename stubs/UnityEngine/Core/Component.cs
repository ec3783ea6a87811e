// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (forwarding to the GameObject, enabled state): written from the callers in src/.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;
        internal bool awoken;
        internal bool started;
        internal bool enableRunning;

        // A component made with `new` has no engine object behind it: it equals null, as in Unity, till the engine attaches it to a GameObject.
        public Component()
        {
            isDestroyed = true;
        }

        internal void AttachTo(GameObject go)
        {
            owner = go;
            isDestroyed = false;
        }

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        internal override string GetObjectName()
        {
            return owner?.name;
        }

        internal override void SetObjectName(string value)
        {
            if (owner != null)
            {
                owner.name = value;
            }
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        internal virtual bool IsEnabledFlag => true;

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            owner.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.BroadcastMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Engine.OnEnabledChanged(this);
            }
        }

        internal override bool IsEnabledFlag => enabledValue;

        internal void SetEnabledSilently(bool value)
        {
            enabledValue = value;
        }

        public bool isActiveAndEnabled => enabledValue && !isDestroyed && gameObject != null && gameObject.activeInHierarchy && awoken;
    }
}
