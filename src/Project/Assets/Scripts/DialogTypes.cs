/*
 * Serializable dialog data types: four continue modes, a holder for a UltEvent array, and name
 * strings with or without a UltEvent.
 */
using UltEvents;
public enum DialogContinueType
{
    None,
    Default,
    Auto,
    Manual
}
[System.Serializable]
public sealed class ChoiceEvents
{
    public UltEvent[] events;
}
[System.Serializable]
public sealed class NamedEvent
{
    public string name;
    public UltEvent dialogEvent;
}
[System.Serializable]
public sealed class NameMapping
{
    public string name;
}
