/// <summary>
/// Three top-level game states: Menu, GamePlay and GameOver.
/// </summary>
public enum GameState
{
    Menu,
    GamePlay,
    GameOver
}
