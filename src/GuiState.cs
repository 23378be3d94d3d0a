/// <summary>
/// Interface screen states, from Menu through About.
/// </summary>
public enum GuiState
{
    Menu,
    Concent,
    GamePlay,
    GameOver,
    Results,
    Weapons,
    GoldenShop,
    DailyPrize,
    Achivments,
    Settings,
    Language,
    About
}
