/// <summary>
/// Item kinds: Selling, DailyGift and Achievement.
/// </summary>
public enum ItemType
{
    Selling,
    DailyGift,
    Achievement
}
