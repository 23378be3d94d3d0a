/// <summary>
/// Three drag colors: White, Green and Red.
/// </summary>
public enum DragColor
{
    White,
    Green,
    Red
}
