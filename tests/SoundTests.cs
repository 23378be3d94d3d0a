using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>Raises a game event as a script does; as the engine, a handler's exception is only logged.</summary>
    static void Raise(System.Action raise)
    {
        try { raise(); }
        catch (System.Exception e) { Debug.LogException(e); }
    }

    static void Stick()
    {
        Raise(() => EventManager.KnifeThrusted(Vector3.zero, false));
    }

    /// <summary>The source that plays the sound effects (SoundManager.Play without a position).</summary>
    static AudioSource Effects()
    {
        return GameObject.Find("SoundManagerContainer").GetComponent<AudioSource>();
    }

    static AudioClip Clip(string key)
    {
        return ((SoundList)Resources.Load("SoundData/SoundListData")).clips.First(c => c.key == key).variants[0];
    }

    static bool Playing(AudioClip clip)
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == clip && s.isPlaying && s.loop);
    }

    [Fact]
    public void AStickPlaysTheWeaponsStickSoundAndAWeaponChangeSwitchesIt()
    {
        GameScene.StartPlayed(folder);
        Stick();
        Assert.Same(Clip("lightHit"), Effects().oneShots.Last());

        Raise(() => EventManager.ChangeWeapon(10));
        Stick();
        Assert.Same(Clip("axeHit"), Effects().oneShots.Last());
        float force = 1f;
        Raise(() => EventManager.KnifeSwiped(ref force));
        Assert.Same(Clip("axeUp"), Effects().oneShots.Last());
    }

    [Fact]
    public void TheAmbienceLoopsUntilTheMenuAndWithSoundOffNothingPlays()
    {
        GameScene.StartPlayed(folder);
        PlayerActions.Press("SoundController", "SwitchSoundMode", "Target");
        Engine.Frames(120);
        Assert.True(Playing(Clip("ambienceTarget")));
        PlayerActions.Press("GuiManager", "ButtonHome");
        Assert.False(Playing(Clip("ambienceTarget")));

        PlayerActions.Press("GuiManager", "ButtonSettings");
        PlayerActions.Press("SettingsControl", "SwitchSound");
        int played = Effects().oneShots.Count;
        PlayerActions.Press("SoundController", "SwitchSoundMode", "Target");
        Stick();
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        Assert.False(Playing(Clip("ambienceTarget")));
        Assert.Equal(played, Effects().oneShots.Count);
    }

    [Fact]
    public void AThrottledKeyDoesNotPlayTwiceWithinItsTime()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        Engine.Frames(10);
        AudioClip coin = Clip("guiCoin");
        int played = Effects().oneShots.Count(c => c == coin);
        gameManager.SetMoney(10);
        gameManager.SetMoney(10);
        Engine.Frames(3);
        gameManager.SetMoney(10);
        Assert.Equal(played + 1, Effects().oneShots.Count(c => c == coin));
        Engine.Frames(4);
        gameManager.SetMoney(10);
        Assert.Equal(played + 2, Effects().oneShots.Count(c => c == coin));
        Assert.Equal(140, gameManager.playerData.coins);
    }
}
