/// <summary>
/// Two horizontal directions, Left and Right.
/// </summary>
public enum Direction
{
    Left,
    Right
}
