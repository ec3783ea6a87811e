// Index into Savegame.progress.
public enum Story : byte
{
  ButterflyStory = 11,
}
