/// <summary>
/// Prize kinds, with Knife pinned to zero and Money as one.
/// </summary>
public enum PrizeType
{
    Knife = 0,
    Money
}
