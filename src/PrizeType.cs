/// <summary>
/// DailyPrizeControl compares the number to 0 for a knife.
/// </summary>
public enum PrizeType
{
    Knife = 0,
    Money
}
