// Stand-in for UnityEngine.InputSystem's PlayerInput with "Send Messages" notifications, fed by the host: written from the callers in src/.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] private InputActionAsset m_Actions;
        [SerializeField] private string m_DefaultActionMap;

        private string currentMapName;

        private InputActionMap current => m_Actions != null && currentMapName != null ? m_Actions.FindActionMap(currentMapName) : null;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                current?.Disable();
                currentMapName = null;
                m_Actions = value;
                if (isActiveAndEnabled)
                {
                    Activate();
                }
            }
        }

        public string defaultActionMap
        {
            get => m_DefaultActionMap;
            set => m_DefaultActionMap = value;
        }

        public InputActionMap currentActionMap
        {
            get => current;
            set
            {
                current?.Disable();
                currentMapName = value?.name;
                value?.Enable();
            }
        }

        public string currentControlScheme { get; private set; }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            InputActionMap map = m_Actions != null ? m_Actions.FindActionMap(mapNameOrId) : null;
            if (map == null)
            {
                Debug.LogError("Cannot find action map '" + mapNameOrId + "' in actions of " + name);
                return;
            }
            currentActionMap = map;
        }

        // Host side of Unity's SwitchCurrentControlScheme: sets the scheme and sends OnControlsChanged(PlayerInput).
        public void SwitchCurrentControlScheme(string controlScheme)
        {
            if (currentControlScheme == controlScheme)
            {
                return;
            }
            currentControlScheme = controlScheme;
            gameObject.SendMessage("OnControlsChanged", this, SendMessageOptions.DontRequireReceiver);
        }

        // Host side (not Unity API): the device gives the action `actionName` ("Action" or "Map/Action") a value.
        // The action must be in an enabled map of `actions`; then On<Action>(InputValue) goes to this GameObject.
        public bool Send(string actionName, object value)
        {
            if (m_Actions == null || !enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            string mapName = null;
            int slash = actionName.IndexOf('/');
            if (slash >= 0)
            {
                mapName = actionName.Substring(0, slash);
                actionName = actionName.Substring(slash + 1);
            }
            foreach (InputActionMap map in m_Actions.mapList)
            {
                if (!map.enabled || (mapName != null && !string.Equals(map.name, mapName, System.StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                InputAction action = map.Find(actionName);
                if (action != null)
                {
                    gameObject.SendMessage("On" + action.name, new InputValue(value), SendMessageOptions.DontRequireReceiver);
                    return true;
                }
            }
            return false;
        }

        private void OnEnable()
        {
            Activate();
        }

        private void Activate()
        {
            if (m_Actions == null)
            {
                return;
            }
            if (current != null)
            {
                current.Enable();
            }
            else if (!string.IsNullOrEmpty(m_DefaultActionMap))
            {
                SwitchCurrentActionMap(m_DefaultActionMap);
            }
            else if (m_Actions.mapList.Count > 0)
            {
                currentActionMap = m_Actions.mapList[0];
            }
        }

        private void OnDisable()
        {
            current?.Disable();
        }
    }
}
