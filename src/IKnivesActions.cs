using UnityEngine;

/// <summary>
/// What a bot's knife does on the player's knife events; BotsManager passes them on.
/// </summary>
public interface IKnivesActions
{
    void OnSwitchMode(GameMode mode);

    void OnGameOver(ref Collider col);

    void OnKnifeSwiped(ref float value);

    void OnKnifeThrusted(Vector3 pos, bool newThrust);

    void OnRestart();

    void OnKnifeTarget(ref int points);
}
