/// <summary>
/// Three price kinds: Coins, USD and Ads.
/// </summary>
public enum PriceType
{
    Coins,
    USD,
    Ads
}
