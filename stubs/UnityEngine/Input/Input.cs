// Stand-in for UnityEngine's legacy Input (keys and buttons the host sets; Down/Up hold for one frame): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private struct Switch
        {
            public bool down;
            public int changeFrame;
        }

        private static readonly Dictionary<KeyCode, Switch> keys = new Dictionary<KeyCode, Switch>();
        private static readonly Dictionary<string, Switch> buttons = new Dictionary<string, Switch>();

        internal static void Clear()
        {
            keys.Clear();
            buttons.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return IsDown(keys, key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return WentTo(keys, key, true);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return WentTo(buttons, buttonName, false);
        }

        // Host side (not Unity API): a change becomes visible in the next frame, and Down/Up report it in that frame only.
        public static void SetKey(KeyCode key, bool down)
        {
            Set(keys, key, down);
        }

        public static void SetButton(string buttonName, bool down)
        {
            Set(buttons, buttonName, down);
        }

        private static void Set<TKey>(Dictionary<TKey, Switch> table, TKey id, bool down)
        {
            if (IsDown(table, id) != down)
            {
                table[id] = new Switch { down = down, changeFrame = Time.frameCount + 1 };
            }
            else if (table.TryGetValue(id, out Switch current) && current.down != down)
            {
                table[id] = new Switch { down = down, changeFrame = int.MinValue };
            }
        }

        private static bool IsDown<TKey>(Dictionary<TKey, Switch> table, TKey id)
        {
            if (!table.TryGetValue(id, out Switch s))
            {
                return false;
            }
            return Time.frameCount >= s.changeFrame ? s.down : !s.down;
        }

        private static bool WentTo<TKey>(Dictionary<TKey, Switch> table, TKey id, bool down)
        {
            return table.TryGetValue(id, out Switch s) && s.down == down && Time.frameCount == s.changeFrame;
        }
    }
}
