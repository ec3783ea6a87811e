/// <summary>
/// Indices into PlayerAnimationInfo.contextSpecific (0 cheer, 1 and 2 peace, 3 shock).
/// </summary>
public static class ContextAnimation
{
    public const uint Hit = 4;
}
