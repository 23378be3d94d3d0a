/// <summary>
/// Money is zero here while PrizeType gives zero to Knife.
/// </summary>
public enum RewardType
{
    Money,
    Knife
}
