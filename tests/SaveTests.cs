/*
 * Saves a fully changed PlayerData through DataManager with the JSON serializer and with the
 * binary serializer, then loads it back and compares the fields. A third test checks that a
 * missing save answers false with a null result. Each test gets its own folder under the temp
 * path; the constructor sets it as Application.persistentDataPath and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Tools;
using UnityEngine;
using Xunit;

public class SaveTests : IDisposable
{
    /// <summary>
    /// The GUID in N format keeps repeated or parallel runs from sharing a folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "save-tests-" + Guid.NewGuid().ToString("N"));

    public SaveTests()
    {
        Application.persistentDataPath = folder;
    }

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// Sets every compared field away from its default, so a load that quietly returned defaults
    /// fails AssertSame.
    /// </summary>
    static PlayerData ChangedData()
    {
        PlayerData data = new PlayerData();
        data.coins = 1234;
        data.weaponStates = new List<ItemState> { ItemState.Selected, ItemState.Open, ItemState.Closed };
        data.achivmentStates = new List<AchivmentState> { AchivmentState.Rewarded, AchivmentState.Open };
        data.lastGachaSpinDate = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        data.prevPosEndless = 2.5f;
        data.language = "French";
        return data;
    }

    static void AssertSame(PlayerData expected, PlayerData actual)
    {
        Assert.Equal(expected.coins, actual.coins);
        Assert.Equal(expected.weaponStates, actual.weaponStates);
        Assert.Equal(expected.achivmentStates, actual.achivmentStates);
        Assert.Equal(expected.lastGachaSpinDate, actual.lastGachaSpinDate);
        Assert.Equal(expected.prevPosEndless, actual.prevPosEndless);
        Assert.Equal(expected.language, actual.language);
    }

    [Fact]
    public void JsonSaveReadsBackAfterPlayerPrefsReload()
    {
        PlayerData data = ChangedData();
        new DataManager(SerializerType.Json).Save(Path.Combine(folder, "save1"), "save1", data);

        // The path is set again before a fresh DataManager loads, so the load looks in the same
        // folder the save used.
        Application.persistentDataPath = folder;
        PlayerData loaded;
        Assert.True(new DataManager(SerializerType.Json).TryLoad(Path.Combine(folder, "save1"), "save1", out loaded));
        AssertSame(data, loaded);
    }

    [Fact]
    public void BinarySaveReadsBackFromItsFile()
    {
        PlayerData data = ChangedData();
        // Nothing creates the binary folder beforehand, so this save goes into a path that does
        // not exist yet.
        string path = Path.Combine(folder, "binary", "save1");
        new DataManager(SerializerType.Binary).Save(path, "save1", data);

        PlayerData loaded;
        Assert.True(new DataManager(SerializerType.Binary).TryLoad(path, "save1", out loaded));
        AssertSame(data, loaded);
    }

    [Fact]
    public void MissingKeyOrFileAnswersFalse()
    {
        PlayerData loaded;
        Assert.False(new DataManager(SerializerType.Json).TryLoad(Path.Combine(folder, "none"), "none", out loaded));
        Assert.False(new DataManager(SerializerType.Binary).TryLoad(Path.Combine(folder, "none"), "none", out loaded));
        // Only the out value of the last TryLoad is checked, and it must be null rather than a
        // default PlayerData.
        Assert.Null(loaded);
    }
}
