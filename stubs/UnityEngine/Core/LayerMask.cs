// Stand-in for UnityEngine.LayerMask with a fixed layer table (Unity's built-in layers and the names the game uses): written from the callers in src/.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Names come from this fixed table, not from the project's layer settings as in Unity, so
        /// a name missing here gives -1 from NameToLayer.
        /// </summary>
        private static readonly string[] layerNames = BuildTable();

        private int mask;

        private static string[] BuildTable()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            string[] game = { "Ground", "PlayerNot", "EnemyOnly", "No Clipping", "PlayerTriggerable", "CameraTriggerable", "CameraOnly", "PlayerTrigger", "Wall Riddle" };
            for (int i = 0; i < game.Length; i++)
            {
                names[8 + i] = game[i];
            }
            return names;
        }

        public static implicit operator int(LayerMask m)
        {
            return m.mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (layerNames[i] != null && layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }
}
