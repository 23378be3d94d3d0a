/// <summary>
/// Three promo outcomes: Nothing, Succes and AlreadyUse.
/// </summary>
public enum PromoResult
{
    Nothing,
    Succes,
    AlreadyUse
}
