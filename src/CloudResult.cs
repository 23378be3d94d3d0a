/// <summary>
/// Four cloud outcomes: Unavailable, Error, Saved and Downloaded.
/// </summary>
public enum CloudResult
{
    Unavailable,
    Error,
    Saved,
    Downloaded
}
