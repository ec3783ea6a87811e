// Stand-in for UnityEngine.InputSystem's InputActionAsset, InputActionMap and InputAction (named maps and actions that enable and disable): written from the callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Maps and actions hold only names and a map-level flag: Enable binds nothing, and
    /// FindActionMap matches names but not the IDs Unity also accepts.
    /// </summary>
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> maps = new List<InputActionMap>();

        internal IReadOnlyList<InputActionMap> mapList => maps;

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in maps)
            {
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'", nameof(nameOrId));
            }
            return null;
        }

        // Host side (as Unity's InputActionSetupExtensions.AddActionMap): builds the asset a project would hold.
        public InputActionMap AddActionMap(string name)
        {
            // A repeated name is added again here, and in AddAction; Unity throws
            // InvalidOperationException for both.
            InputActionMap map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public bool enabled { get; private set; }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        // Host side (as Unity's InputActionSetupExtensions.AddAction).
        public InputAction AddAction(string name)
        {
            InputAction action = new InputAction(name, this);
            actionList.Add(action);
            return action;
        }

        internal InputAction Find(string actionName)
        {
            foreach (InputAction action in actionList)
            {
                if (string.Equals(action.name, actionName, StringComparison.OrdinalIgnoreCase))
                {
                    return action;
                }
            }
            return null;
        }
    }

    public sealed class InputAction
    {
        internal InputAction(string name, InputActionMap map)
        {
            this.name = name;
            actionMap = map;
        }

        public string name { get; }

        public InputActionMap actionMap { get; }
    }
}
