/// <summary>
/// Game modes from Meditation to Boom, with None as the zero value.
/// </summary>
public enum GameMode
{
    None,
    Meditation,
    Endless,
    Trees,
    Target,
    EndlessMultiPlayer,
    Race,
    Fight,
    Boom
}
