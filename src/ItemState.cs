/// <summary>
/// Saves keep the state as its number, so the order stays.
/// </summary>
public enum ItemState
{
    Closed,
    Open,
    Selected
}
