/// <summary>
/// Three coin categories: Endless, Trees and Race.
/// </summary>
public enum CoinsType
{
    Endless,
    Trees,
    Race
}
