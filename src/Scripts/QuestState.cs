/*
 * Ties one quest slot to one progress value. The value is compared against the savegame's
 * per-quest progress table and can also be written back to it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Quests/Quest State")]
public sealed class QuestState : ScriptableObject
{
    public byte quest;
    public byte progress;

    public bool active { get => Savegame.self.progress[quest] == progress; }
    /// <summary>
    /// minimum holds from this progress onward, maximum holds up to it, and active holds only at
    /// exactly this value.
    /// </summary>
    public bool minimum { get => Savegame.self.progress[quest] >= progress; }
    public bool maximum { get => Savegame.self.progress[quest] <= progress; }

    public void SetProgress() => QuestUtilities.SetProgress(quest, progress);
}
