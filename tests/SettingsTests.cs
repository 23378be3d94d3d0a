/*
 * Drives settings and localization through the running scene. It covers which language the first
 * start takes from the device and that the stored one wins afterwards, the music and sound
 * switches, the language window, the font of a settings text, CSV parsing, and that destroyed
 * localized texts leave the language-change event. SettingsTitle opens the settings window and
 * reads its title, which is how most tests see the active language. Dispose resets the device
 * language to English because several tests change Application.systemLanguage, which later tests
 * would otherwise inherit.
 */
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
        PlayerActions.Press("Menu/ButtonSettings");
        // One frame lets the window's localized title update before it is read.
        Engine.Frame();
        return PlayerActions.FindObject("Canvas/Settings/Title").GetComponent<Text>().text;
    }

    [Fact]
    public void TheDeviceLanguageComesFirstThenTheStoredOneIsKeptOverIt()
    {
        // Set before StartPlayed so the first start, which has no stored language yet, takes it
        // from the device.
        Application.systemLanguage = SystemLanguage.Russian;
        GameManager gameManager = GameScene.StartPlayed(folder);
        Assert.Equal("Russian", gameManager.playerData.language);
        Assert.Equal("Настройки", SettingsTitle());
        // Going to the background is what writes the stored language that the restart below reads.
        PlayerActions.Background(true);

        // The device's language changes: the stored one stays (the game hides the settings' Language button).
        Application.systemLanguage = SystemLanguage.English;
        GameScene.Start(folder);
        Assert.Equal("Russian", GameScene.Get<GameManager>().playerData.language);
        Assert.Equal("Настройки", SettingsTitle());
    }

    [Fact]
    public void AnUnknownDeviceLanguageIsEnglishAndAMissingKeyShowsItself()
    {
        // Unknown has no matching language, so English is expected as the fallback.
        Application.systemLanguage = SystemLanguage.Unknown;
        GameManager gameManager = GameScene.StartPlayed(folder);
        Assert.Equal("English", gameManager.playerData.language);
        Assert.Equal("Settings", SettingsTitle());

        PlayerActions.Press("Settings/ButtonClose");
        PlayerActions.Press("ButtonBadges");
        Engine.Frame();
        // The first badge toggle shows its description, which is a localized text checked here in
        // English.
        PlayerActions.Press("Group/Toggle (0)");
        Assert.Equal("Stick the knife 10 times", PlayerActions.Show("AchivmentsManager.discription.text"));
        // A key with no entry comes back as the key itself.
        Assert.Equal("no_such_key", LocalizationManager.Instance.GetTextByKey("no_such_key"));
    }

    [Fact]
    public void MusicOffStopsTheThemeAndOnPlaysItSoundOffSilencesTheSwitches()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        AudioClip theme = Clip("mainTheme");
        Assert.True(Playing(theme));

        PlayerActions.Press("Menu/ButtonSettings");
        PlayerActions.Press("Settings/SwitchMusic");
        // Turning the music off is checked after 70 frames, while turning it back on is checked at
        // once.
        Engine.Frames(70);
        Assert.False(gameManager.playerDataU1.music);
        Assert.False(Playing(theme));
        PlayerActions.Press("Settings/SwitchMusic");
        Assert.True(gameManager.playerDataU1.music);
        Assert.True(Playing(theme));

        AudioSource gui = GameObject.Find("SoundManagerContainer").GetComponent<AudioSource>();
        // The one-shot count on the GUI source is taken first, so later counts show which presses
        // made a sound.
        int played = gui.oneShots.Count;
        PlayerActions.Press("Settings/SwitchSound");
        Assert.False(gameManager.playerDataU1.sound);
        // With sound off, the drag switch adds no one-shot. Turning sound back on plays one, hence
        // played + 1.
        PlayerActions.Press("Settings/SwitchDrag");
        Assert.Equal(played, gui.oneShots.Count);
        PlayerActions.Press("Settings/SwitchSound");
        Assert.Equal(played + 1, gui.oneShots.Count);
    }

    [Fact]
    public void TheLanguageWindowMovesTheCheckToTheStoredLanguageAndStaysOpen()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        GameScene.StartPlayed(folder);
        // The window as made: its English toggle on.
        Toggle english = PlayerActions.FindObject("Language/Toggles/English").GetComponent<Toggle>();
        // Forcing English on first shows that opening the window moves the check to the stored
        // Russian instead of leaving the toggle as made.
        english.isOn = true;
        GuiManager guiManager = GameScene.Get<GuiManager>();
        guiManager.ButtonLanguage();
        Engine.Frame();
        Assert.Equal(GuiState.Language, guiManager.GetCurrentGuiState());
        Assert.False(english.isOn);
        // The Color32 from uncheckColor is converted to Color so it can be compared with the Text
        // color.
        Assert.Equal((Color)(Color32)PlayerActions.Show("LanguageControl.uncheckColor"), english.GetComponentInChildren<Text>().color);
    }

    [Theory]
    [InlineData(typeof(UILocalizationField), typeof(Text))]
    [InlineData(typeof(UITextMeshProLocalizationField), typeof(TMPro.TextMeshProUGUI))]
    [InlineData(typeof(TextMeshLocalizationField), typeof(TextMesh))]
    public void ALocalizedTextDestroyedIsNoLongerCalledOnALanguageChange(System.Type field, System.Type text)
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        GameObject label = new GameObject("Label");
        label.AddComponent(text);
        // The field is added after its text component and given a frame to register before it is
        // destroyed. After one more frame, a language change must leave no handler in
        // onChangeLanguage.
        label.AddComponent(field);
        Engine.Frame();
        Object.Destroy(label);
        Engine.Frame();
        gameManager.SetLanguage("Russian");
        var handlers = (System.Delegate)typeof(LocalizationManager).GetField("onChangeLanguage", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        // Unity's overloaded == makes o == null true for a destroyed object, which is what the
        // predicate finds. A null delegate is treated as an empty list.
        Assert.DoesNotContain(handlers?.GetInvocationList() ?? new System.Delegate[0], h => h.Target is Object o && o == null);
    }

    [Fact]
    public void ASettingsTextTakesTheFontOfTheLanguageInUse()
    {
        // Japanese is expected to switch the settings title to additionalFont.
        Application.systemLanguage = SystemLanguage.Japanese;
        GameScene.StartPlayed(folder);
        SettingsTitle();
        Assert.Same(PlayerActions.Show("LocalizationManager.additionalFont"), PlayerActions.FindObject("Canvas/Settings/Title").GetComponent<Text>().font);
    }

    [Fact]
    public void TheLastCsvRowIsReadWithoutATrailingNewline()
    {
        var rows = new System.Collections.Generic.List<string[]>();
        // The last row has no trailing newline, and the quoted field holds a comma that must not
        // split it.
        fgCSVReader.LoadFromString("KEY,English\ns_ok,\"Ok, go\"\ns_back,Back", (i, line) => rows.Add(line.ToArray()));
        Assert.Equal(new[] { new[] { "KEY", "English" }, new[] { "s_ok", "Ok, go" }, new[] { "s_back", "Back" } }, rows);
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
