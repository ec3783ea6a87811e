public static class HideableArea
{
    /// <summary>Savegame.activated contexts: areas found hidden, and the collectables in them.</summary>
    public static class Type
    {
        public const uint Hidden = 35;
        public const uint Collectable = 36;
    }
}
