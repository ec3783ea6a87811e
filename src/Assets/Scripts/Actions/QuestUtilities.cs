/// <summary>
/// Advances quests: a quest's progress is its byte in the savegame, and the quest log tells the player.
/// </summary>
public static class QuestUtilities
{
    public static void SetProgress(QuestCase quest, byte progress) => SetProgress((byte)quest, progress);

    public static void SetProgress(byte quest, byte progress)
    {
        if (Savegame.self.progress[quest] == progress)
            return;
        Savegame.self.progress[quest] = progress;
        QuestlogUpdater.QuestChanged(quest);
        PlayerInfo.ScheduleSave();
    }
}
