/// <summary>
/// Two values, Left and Right, naming a horizontal direction.
/// </summary>
public enum HorizontalDirection
{
    Left,
    Right
}
