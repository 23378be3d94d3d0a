/// <summary>
/// Eleven ordered states: L to L3, M to M7, then H.
/// </summary>
public enum ScrolState
{
    L,
    L2,
    L3,
    M,
    M2,
    M3,
    M4,
    M5,
    M6,
    M7,
    H
}
