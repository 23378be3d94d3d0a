/// <summary>
/// Weight levels L, M and H, with None as zero.
/// </summary>
public enum Weight
{
    None,
    L,
    M,
    H
}
