/// <summary>
/// Coin ratio values: None, then x1, x2 and x3.
/// </summary>
public enum CoinsRatio
{
    None,
    x1,
    x2,
    x3
}
