// Index into Savegame.progress.
public enum QuestCase : byte
{
    Oddo = 12,
}
