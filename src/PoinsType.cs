/// <summary>
/// Two point kinds, Thrust and Turn.
/// </summary>
public enum PoinsType
{
    Thrust,
    Turn
}
