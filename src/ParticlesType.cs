/// <summary>
/// Two particle effect kinds, Thrust and Fall.
/// </summary>
public enum ParticlesType
{
    Thrust,
    Fall
}
