using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Scripts.Network;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;
using static GameScene;

/// <summary>
/// Multiplayer: the game's LobbyController is one device and hosts the match; a plain
/// NetworkClient in the same process plays the other device.
/// </summary>
public class MultiplayerTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // The server, its handlers and the listed match are static: the next test starts without them.
        if (NetworkServer.active) NetworkServer.Shutdown();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>The other device: joins the listed match and says which knife it plays; keeps what it receives.</summary>
    static OtherPhone OtherDevice(int knifeId)
    {
        return new OtherPhone(Id(NetworkMessages.Type.PlayerConnected), id => new NetworkMessages.PlayerConnected { playerId = id, knifeId = knifeId },
            NetworkMessages.ReadMessage, Id(NetworkMessages.Type.StartGame), Id(NetworkMessages.Type.PlayerTurnInfo), Id(NetworkMessages.Type.PlayerEndTurn));
    }

    static short Id(NetworkMessages.Type type)
    {
        return NetworkMessages.ConvertToGlobalMessageType(type);
    }

    /// <summary>From a fresh save to play, then Endless and its multiplayer button; the other device joins.</summary>
    static GameManager Duel(string folder, out OtherPhone other, List<MessageBase> gameGot)
    {
        Play(folder);
        Engine.Frame();
        Assert.True(PlayerActions.Press("NextMode"));
        Assert.True(PlayerActions.Press("endlessMultiPlayer/ButtonMultiplayer"));
        Engine.Frames(3);
        // What the game's client receives for StartGame, beside the scene's listener.
        LobbyController lobby = GameScene.Get<LobbyController>();
        object startGame = ((NetworkMessages.Message[])Field(lobby, "m_messages"))[0];
        ((NetworkMessages.OnNetworkMessage)Field(startGame, "onMessageEvent")).AddListener(gameGot.Add);
        other = OtherDevice(3);
        Engine.Frames(6);
        return GameScene.Get<GameManager>();
    }

    static object Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    [Fact]
    public void ASecondDeviceJoinsTheGamesMatchAndItsThrowAndEndOfTurnAreReplayedOnTheOpponentsKnife()
    {
        List<MessageBase> gameGot = new List<MessageBase>();
        OtherPhone other;
        GameManager gm = Duel(folder, out other, gameGot);
        Assert.Equal(GameMode.EndlessMultiPlayer, GameScene.Get<Generator>().mode);
        Assert.Equal(0, GameScene.Get<LobbyController>().PlayerId);

        NetworkMessages.StartGame sent = Assert.IsType<NetworkMessages.StartGame>(Assert.Single(other.received));
        NetworkMessages.StartGame received = Assert.IsType<NetworkMessages.StartGame>(Assert.Single(gameGot));
        Assert.Equal(sent.randomSeed, received.randomSeed);
        Assert.Equal(new[] { 0, 3 }, received.selectedKnifes);
        Transform opponent = PlayerActions.FindObject("Knife3(Clone)").transform;
        Assert.True(opponent.gameObject.activeSelf);
        Assert.Equal(12, opponent.gameObject.layer);

        other.Send(Id(NetworkMessages.Type.PlayerTurnInfo), new NetworkMessages.PlayerTurnInfo { playerId = 1, force = new Vector2(10, 120), torque = 30, direction = -1 });
        Engine.Frames(2);
        Rigidbody rig = opponent.GetComponent<Rigidbody>();
        Assert.False(rig.isKinematic);
        Assert.Equal(new Vector3(10, 120, 0), rig.velocity);
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);

        other.Send(Id(NetworkMessages.Type.PlayerEndTurn), new NetworkMessages.PlayerEndTurn { playerId = 1, success = true, position = new Vector2(24, 3), rotation = new Vector3(0, 0, 30) });
        Engine.Frames(2);
        Assert.Equal(new Vector3(24, 3, 0), opponent.position);
        Assert.Equal(30f, opponent.eulerAngles.z, 3);
        Assert.NotEqual(new Vector3(24, 3, 0), gm.GetCurrentWeapons().position);
    }

    [Fact]
    public void TheGamesOwnThrowGoesOutAndComesBackAndItsLandingIsSentAsAnEndOfTurn()
    {
        OtherPhone other;
        GameManager gm = Duel(folder, out other, new List<MessageBase>());
        other.received.Clear();

        // The swipe only sends the throw; the knife leaves when the server relays it back.
        PlayerActions.Pointer("ClickDetector", "down", new Vector2(540, 300));
        Engine.Frame();
        PlayerActions.Pointer("ClickDetector", "drag", new Vector2(540, 1400));
        Engine.Frame();
        PlayerActions.Pointer("ClickDetector", "up", new Vector2(540, 1400));
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);
        Engine.Frames(2);
        Assert.False(gm.GetCurrentKnifeRig().isKinematic);
        NetworkMessages.PlayerTurnInfo turn = Assert.IsType<NetworkMessages.PlayerTurnInfo>(Assert.Single(other.received));
        Assert.Equal(0, turn.playerId);
        Assert.Equal((Vector2)gm.GetCurrentKnifeRig().velocity, turn.force);

        // It lands on a platform further on; the landing goes out as the end of the turn, and
        // its echo leaves the knife where it stuck.
        string knife = gm.GetCurrentWeapons().name;
        gm.GetCurrentWeapons().position = new Vector3(15, 7, 0);
        PlayerActions.Collide(knife + "/HeightTrigger", "MultiplayerPlatform0");
        Engine.Frame();
        PlayerActions.Collide(knife + "/Blade", "MultiplayerPlatform0");
        Engine.Frames(3);
        NetworkMessages.PlayerEndTurn end = Assert.IsType<NetworkMessages.PlayerEndTurn>(other.received.Last());
        Assert.Equal(0, end.playerId);
        Assert.True(end.success);
        Assert.Equal(new Vector2(15, 7), end.position);
        Assert.Equal(2, other.received.Count);
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);
        Assert.Equal(new Vector3(15, 7, 0), gm.GetCurrentWeapons().position);
        Assert.Equal(GameState.GamePlay, gm.gameState);
    }
}
