using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        Application.systemLanguage = SystemLanguage.English;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static string SettingsTitle()
    {
        PlayerActions.Press("GuiManager", "ButtonSettings");
        Engine.Frame();
        return PlayerActions.FindObject("Canvas/Settings/Title").GetComponent<Text>().text;
    }

    [Fact]
    public void TheDeviceLanguageComesFirstThenTheChosenOneIsKeptOverIt()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        GameManager gameManager = GameScene.StartPlayed(folder);
        Assert.Equal("Russian", gameManager.playerData.language);
        Assert.Equal("Настройки", SettingsTitle());

        PlayerActions.Press("GuiManager", "ButtonLanguage");
        Engine.Frame();
        Assert.True(PlayerActions.FindObject("Canvas/Language/Toggles/Russian").GetComponent<Toggle>().isOn);
        Assert.Equal("Язык", PlayerActions.FindObject("Canvas/Language/Title").GetComponent<TMPro.TMP_Text>().text);
        PlayerActions.FindObject("Canvas/Language/Toggles/English").GetComponent<Toggle>().isOn = true;
        Assert.Equal("English", gameManager.playerData.language);
        Assert.Equal("Language", PlayerActions.FindObject("Canvas/Language/Title").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(GuiState.Settings, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Assert.Equal("Settings", PlayerActions.FindObject("Canvas/Settings/Title").GetComponent<Text>().text);
        Engine.Call(gameManager, "OnApplicationFocus", false);

        gameManager = GameScene.StartPlayed(folder);
        Assert.Equal("English", gameManager.playerData.language);
        Assert.Equal("Settings", SettingsTitle());
    }

    [Fact]
    public void AnUnknownDeviceLanguageIsEnglishAndAMissingKeyShowsItself()
    {
        Application.systemLanguage = SystemLanguage.Unknown;
        GameManager gameManager = GameScene.StartPlayed(folder);
        Assert.Equal("English", gameManager.playerData.language);
        Assert.Equal("Settings", SettingsTitle());

        gameManager.SetLanguage("Russian");
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        Engine.Frame();
        PlayerActions.FindObject("Group/Toggle (0)").GetComponent<Toggle>().isOn = true;
        Assert.Equal("Воткни нож 10 раз", PlayerActions.Show("AchivmentsManager.discription.text"));
        Assert.Equal("no_such_key", LocalizationManager.Instance.GetTextByKey("no_such_key"));
    }

    [Fact]
    public void MusicOffStopsTheThemeAndOnPlaysItSoundOffSilencesTheSwitches()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        AudioClip theme = Clip("mainTheme");
        Assert.True(Playing(theme));

        PlayerActions.Press("GuiManager", "ButtonSettings");
        PlayerActions.Press("SettingsControl", "SwitchMusic");
        Engine.Frames(70);
        Assert.False(gameManager.playerDataU1.music);
        Assert.False(Playing(theme));
        PlayerActions.Press("SettingsControl", "SwitchMusic");
        Assert.True(gameManager.playerDataU1.music);
        Assert.True(Playing(theme));

        AudioSource gui = GameObject.Find("SoundManagerContainer").GetComponent<AudioSource>();
        int played = gui.oneShots.Count;
        PlayerActions.Press("SettingsControl", "SwitchSound");
        Assert.False(gameManager.playerDataU1.sound);
        PlayerActions.Press("SettingsControl", "SwitchDrag");
        Assert.Equal(played, gui.oneShots.Count);
        PlayerActions.Press("SettingsControl", "SwitchSound");
        Assert.Equal(played + 1, gui.oneShots.Count);
    }

    static AudioClip Clip(string key)
    {
        return ((SoundList)Resources.Load("SoundData/SoundListData")).clips.First(c => c.key == key).variants[0];
    }

    static bool Playing(AudioClip clip)
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == clip && s.isPlaying);
    }
}
