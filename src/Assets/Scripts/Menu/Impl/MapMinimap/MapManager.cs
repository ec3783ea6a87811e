using UnityEngine;

namespace MapMinimap
{
    // The world map of the pause menu; its UI is shown while the map page is open.
    public sealed class MapManager : MonoBehaviour
    {
        public static MapManager self { get; private set; }

        public MapUI mapUI;

        private void Awake()
        {
            self = this;
        }
    }
}
