/*
 * Shows a quest's progress above a start value as "current/max", recomputed each time the object
 * is enabled.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class QuestCounter : MonoBehaviour
{
    private TextMeshProUGUI text;

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    [SerializeField] private uint quest;
    [SerializeField] private uint max;
    [SerializeField] private byte start;

    private void OnEnable()
    {
        var progress = Savegame.self.progress[quest];
        // Progress at or below `start` shows as 0, so the count never drops below zero. For
        // example, progress 5 with start 2 shows "3/max".
        if (progress > start)
        {
            progress -= start;
        }
        else
        {
            progress = 0;
        }
        text.text = $"{progress}/{max}";
    }
}
