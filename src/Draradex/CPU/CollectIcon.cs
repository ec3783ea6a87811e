/*
 * Static entry point for collect icons. DisplayIcon finds the first Info whose context matches,
 * shows its icon with the count in the quest log for showDuration seconds, fires onCollect and
 * calls Peace on the main player. The instance stored in Awake serves all static calls, and an
 * unmatched context does nothing.
 */
using UnityEngine;
using UltEvents;

public sealed class CollectIcon : MonoBehaviour
{
    [System.Serializable]
    private class Info
    {
        public Sprite icon;
        public uint context;
        public UltEvent onCollect;
    }

    [SerializeField] private float showDuration = 6f;
    [SerializeField] private Info[] infos;
    private static CollectIcon self;

    void Awake()
    {
        self = this;
    }

    public static void DisplayIcon(uint context, uint count)
    {
        foreach (Info info in self.infos)
        {
            if (info.context == context)
            {
                QuestlogUpdater.Icon(info.icon, self.showDuration, count, 0, true);
                info.onCollect.Invoke();
                Player player = PlayerInfo.GetMainPlayer();
                if (player)
                {
                    player.Peace();
                }
                break;
            }
        }
    }
}
