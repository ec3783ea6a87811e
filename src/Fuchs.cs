/// <summary>
/// The fox's butterflies: found ones (collect context) and those brought to the fox (delivered context), by butterfly index.
/// </summary>
public static class Fuchs
{
    public const uint collectContext = 13;
    public const uint deliveredContext = 26;
}
