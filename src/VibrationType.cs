/// <summary>
/// Vibration patterns Light to Heavy, plus Success, Double and Triple.
/// </summary>
public enum VibrationType
{
    Light,
    Medium,
    Heavy,
    Success,
    Double,
    Triple
}
