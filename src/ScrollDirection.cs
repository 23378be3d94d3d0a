/// <summary>
/// Scroll directions Left and Right, kept separate from Direction.
/// </summary>
public enum ScrollDirection
{
    Left,
    Right
}
