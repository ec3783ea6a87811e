using System.Collections.Generic;
using UnityEngine;

namespace MapMinimap
{
    // An icon on the map, found by its id (a quest's icon has the quest index); a tracked quest's icon flares.
    public sealed class MapIcon : MonoBehaviour
    {
        private static readonly Dictionary<string, MapIcon> icons = new Dictionary<string, MapIcon>();

        [SerializeField] private string id;
        [SerializeField] private GameObject flare;

        public static MapIcon Get(string id)
        {
            icons.TryGetValue(id, out var icon);
            return icon;
        }

        private void Awake()
        {
            icons[id] = this;
        }

        private void OnDestroy()
        {
            if (icons.TryGetValue(id, out var icon) && icon == this)
            {
                icons.Remove(id);
            }
        }

        public void SetFlaring(bool flaring)
        {
            flare.SetActive(flaring);
        }
    }
}
