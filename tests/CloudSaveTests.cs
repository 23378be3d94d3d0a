/*
 * Checks the cloud save, with Firebase Storage and the sign-in kept as files in the save folder.
 * An upload followed by a reinstall offers a restore that brings back coins, weapons and levels. A
 * missing cloud file is reported and then uploaded. The sister app's played flag in the cloud
 * gives its knife once, after the swipe tutorial. A cloud file too large to download is kept, and
 * the device loses upload rights. Reinstall deletes only PlayerPrefs.json, so the sign-in and
 * storage files survive the restart.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using Firebase.Storage;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameScene;

public class CloudSaveTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // A static flag; if left true it would change how the next test starts.
        IOSARKitChecker.Supported = false;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// Fetched on every use, because each restart makes a new GameManager.
    /// </summary>
    GameManager gameManager { get { return GameScene.Get<GameManager>(); } }

    /// <summary>A first start (the platform sign-in hands its user to the cloud): consent, disclaimer, the tutorial done.</summary>
    void FirstStartSignedIn()
    {
        Play(folder);
        Engine.Frames(5);
    }

    /// <summary>The app reinstalled: the local save is gone, the cloud account and its files stay.</summary>
    void Reinstall()
    {
        File.Delete(Path.Combine(folder, "PlayerPrefs.json"));
        GameScene.Start(folder);
    }

    [Fact]
    public void UploadedSaveIsRestoredOnAFreshInstall()
    {
        FirstStartSignedIn();
        // 400 is added so the restored balance differs from a fresh install's 100.
        int coins = gameManager.playerData.coins + 400;
        gameManager.playerData.coins = coins;
        gameManager.playerData.weaponStates[3] = ItemState.Open;
        gameManager.playerDataU4.maxFightLevel = 4;
        gameManager.playerDataU7.maxBoomLevel = 2;
        PlayerActions.Press("ButtonHome");
        PlayerActions.Press("Menu/ButtonSettings");
        PlayerActions.Press("Settings/ButtonCloudSave");
        PlayerActions.Press("popUpCloudSave/Upload");
        Engine.Frames(5);
        Assert.Equal(LocalizationManager.Instance.GetTextByKey("cs_complete"), PlayerActions.Show("GuiManager.cloudResultText.text"));

        Reinstall();
        // Before any restore, the reinstall starts from a fresh 100 coins.
        Assert.Equal(100, gameManager.playerData.coins);
        // After 200 frames the restore question is up, with the splash still behind it.
        Engine.Frames(200);
        Assert.True(GameScene.Shown("GuiManager.popUpRestoreCloudSave.gameObject"));
        Assert.True(GameScene.Shown("SplashScreenController.splashScreenGo"));

        PlayerActions.Press("popUpRestoreCloudSave/Ok");
        // 70 frames after Ok carry the restore through to the end of the splash.
        Engine.Frames(70);
        Assert.False(GameScene.Shown("SplashScreenController.splashScreenGo"));
        // The restore writes the cloud's coins back, then SetMoney(1) adds one.
        Assert.Equal(coins + 1, gameManager.playerData.coins);
        // The back key in the menu saves and exits.
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Frame();

        // The restart reads back what the back key saved, and allowUpload is now true.
        GameScene.Start(folder);
        Assert.Equal(coins + 1, gameManager.playerData.coins);
        Assert.Equal(ItemState.Open, gameManager.playerData.weaponStates[3]);
        Assert.Equal(4, gameManager.playerDataU4.maxFightLevel);
        Assert.Equal(2, gameManager.playerDataU7.maxBoomLevel);
        Assert.True(gameManager.playerDataU3.allowUpload);
    }

    [Fact]
    public void MissingCloudFileReportsUnavailableAndUploads()
    {
        GameScene.Start(folder);
        Engine.Frames(5);
        // No cloud file for local-user exists yet after this first start.
        Assert.Empty(CloudFiles("local-user"));

        Reinstall();
        List<object> shown = new List<object>();
        // Records each text that differs from the one before over ten frames, so the assert sees
        // the order unavailable, then complete, with repeats collapsed.
        for (int i = 0; i < 10; i++)
        {
            Engine.Frame();
            object text = PlayerActions.Show("GuiManager.cloudResultText.text");
            if (shown.Count == 0 || !Equals(shown[shown.Count - 1], text)) shown.Add(text);
        }
        Assert.Equal(new object[] { LocalizationManager.Instance.GetTextByKey("cs_unavailable"), LocalizationManager.Instance.GetTextByKey("cs_complete") }, shown);
        Assert.Single(CloudFiles("local-user"));
        // Downloaded stays false because there was nothing to restore.
        Assert.False(GameScene.Get<FirebaseStorageControl>().Downloaded);
    }

    [Fact]
    public void SisterAppPlayedGivesItsKnifeOnce()
    {
        // Supported is set true for the two tests that expect the sister-app sync to run.
        IOSARKitChecker.Supported = true;
        FirstStartSignedIn();
        PutSisterAppFile();
        PlayerActions.Background(true);

        GameScene.Start(folder);
        Engine.Frames(5);
        Assert.True(GameScene.Get<FirebaseStorageControl>().Synced);
        Assert.True(gameManager.IsFlippyFriendsPlayed);
        // The knife is given as weapon 99 and selected.
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[99]);
        PlayerActions.Background(true);

        GameScene.Start(folder);
        Engine.Frames(5);
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[99]);
        // A second restart keeps weapon 99 selected with only one Selected weapon, so the knife is
        // not given twice.
        Assert.Single(gameManager.playerData.weaponStates.FindAll(s => s == ItemState.Selected));
    }

    [Fact]
    public void SisterAppSyncWithoutItsFileEndsTheSplashAndDuringTheSwipeTutorialWaits()
    {
        IOSARKitChecker.Supported = true;
        FirstStartSignedIn();
        PlayerActions.Background(true);

        // No sister-app file: nothing to give, and the splash does not wait its full time for it.
        GameScene.Start(folder);
        Engine.Frames(5);
        Assert.True(GameScene.Get<FirebaseStorageControl>().Synced);
        Assert.False(gameManager.IsFlippyFriendsPlayed);
        // 240 more frames and the splash is gone.
        Engine.Frames(240);
        Assert.False(GameScene.Shown("SplashScreenController.splashScreenGo"));

        // A fresh install still in the swipe tutorial: the knife waits for the tutorial.
        PutSisterAppFile();
        Reinstall();
        Engine.Frames(5);
        // swipeTutor is still true on the fresh install, so the flag is not taken yet and weapon
        // 99 stays Closed.
        Assert.True(gameManager.playerData.swipeTutor);
        Assert.False(gameManager.IsFlippyFriendsPlayed);
        Assert.Equal(ItemState.Closed, gameManager.playerData.weaponStates[99]);
    }

    [Fact]
    public void AFailedDownloadOnADeviceNotAllowedToUploadKeepsTheCloudSave()
    {
        GameScene.Start(folder);
        Engine.Frames(5);
        // The cloud save holds more than the download reads, so the download fails.
        byte[] cloud = new byte[1024 * 1024 + 1];
        CloudFile("local-user").PutBytesAsync(cloud).Wait();

        Reinstall();
        Engine.Frames(10);
        // The failed download clears allowUpload, so this start does not upload over the cloud
        // file, which keeps its full length.
        Assert.False(gameManager.playerDataU3.allowUpload);
        Assert.Equal(LocalizationManager.Instance.GetTextByKey("cs_unavailable"), PlayerActions.Show("GuiManager.cloudResultText.text"));
        Assert.Equal(cloud.Length, File.ReadAllBytes(Assert.Single(CloudFiles("local-user"))).Length);
    }

    string[] CloudFiles(string name)
    {
        string root = Path.Combine(folder, "firebase-storage");
        // Searches every subfolder for files with exactly this name, and returns none when there
        // is no storage folder.
        return Directory.Exists(root) ? Directory.GetFiles(root, name, SearchOption.AllDirectories) : new string[0];
    }

    /// <summary>The sister app's flags ("played") in the player's cloud folder, as that app writes them (GZip + BinaryFormatter).</summary>
    void PutSisterAppFile()
    {
        MemoryStream bytes = new MemoryStream();
        // The GZip stream is disposed before ToArray, which flushes its last compressed block into
        // the buffer.
        using (GZipStream zip = new GZipStream(bytes, CompressionMode.Compress))
            new BinaryFormatter().Serialize(zip, new FlippyFriendsSyncData { isFlippyFriendsPlayed = true });
        CloudFile("flippyFriendsSyncData").PutBytesAsync(bytes.ToArray()).Wait();
    }

    /// <summary>A file in the signed-in player's cloud folder.</summary>
    StorageReference CloudFile(string name)
    {
        // The user id is read from the first property's value in the sign-in file, so the file
        // lands in the folder of the signed-in user.
        string userId = (string)JObject.Parse(File.ReadAllText(Path.Combine(folder, "firebase-auth.json"))).First.First["userId"];
        return FirebaseStorage.DefaultInstance.GetReferenceFromUrl("gs://bucket/users/" + userId + "/" + name);
    }
}
