// Stand-in for UnityEngine.EventSystems' EventSystem (the current system and its selected object): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        private GameObject selected;

        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object; Unity also sends deselect and select events.
            this.selected = selected;
        }

        protected virtual void OnEnable()
        {
            enabledSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            enabledSystems.Remove(this);
        }
    }
}
