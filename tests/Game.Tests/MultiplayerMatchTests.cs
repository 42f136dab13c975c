// The multiplayer match (issue 12): sessions, the lobby, the match, racing, Battleships. The game
// under test is this process's game, logged in as Alice, with the server's stand-in in process. The
// second player, Bob, is a second network object (ZENMERONet) that the test drives: it sends what
// a second game sends (NetMessage ids with the texts MultiplayerGame writes).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using EvvoVo;
using UnityEngine;
using Xunit;

public class MultiplayerMatchTests : GameTest, IDisposable
{
    const uint bobId = 2002;
    MultiplayerSession session;
    ZENMERONet bobNet;
    NetSession bob;
    readonly List<KeyValuePair<NetMessage, string[]>> bobGot = new List<KeyValuePair<NetMessage, string[]>>();
    bool bobClosed;

    public MultiplayerMatchTests()
    {
        GameServer.Api.Start(0);
        Scenes.Register();
        Program.Start();
        CloudSave_UserSession.logged_email = "alice@example.com";
        CloudSave_UserSession.logged_player_name = "Alice";
        CloudSave_UserSession.logged_account_id = 1001;
        Player.Init();
    }

    void IDisposable.Dispose()
    {
        Dispose();
        GameServer.Api.Stop();
    }

    // ---- the host's part: frames, the menu, the second player ----

    // Runs frames (the network answers on its own time) until done.
    static void RunUntil(Func<bool> done, int ms = 10000)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < ms, "timed out");
            Engine.Frame();
            Thread.Sleep(1);
        }
    }

    static void RunSeconds(float seconds)
    {
        float end = Time.time + seconds;
        RunUntil(() => Time.time >= end);
    }

    // The multiplayer menu with its screens.
    void Menu()
    {
        var go = new GameObject("MultiplayerSession");
        go.SetActive(false);
        session = go.AddComponent<MultiplayerSession>();
        session.messageBox = Scenes.Child(go, "MessageBox");
        session.messageText = Scenes.Text(session.messageBox, "Text");
        session.infoBox = Scenes.Child(go, "InfoBox");
        session.infoBoxText = Scenes.Text(session.infoBox, "Text");
        session.startGameScreen = Scenes.Child(go, "StartGameScreen");
        Scenes.MultiplayerLobbyScreens(go);
        go.SetActive(true);
        Engine.Frame();
    }

    // What the start-game screen hands the session: the game and the player's first ship.
    static MultiplayerGameConfig Config(eMultiGameType type, int players)
    {
        var config = new MultiplayerGameConfig();
        config.gameType = type;
        config.playersCount = players;
        config.localPlayerShip = new MultiplayerShipInfo();
        config.localPlayerShip.id = Player.manifest[0].typeID;
        config.localPlayerShip.uid = Player.manifest[0].uid;
        return config;
    }

    static string ShipSave(int typeID)
    {
        var m = new Manifest();
        m.Init(eManifest.ship, typeID);
        return m.GetSaveString();
    }

    // Bob's network; the game's own is made first, as it is the game's (ZENMERONet.Instance).
    void BobOnline()
    {
        session.CreateNetworking();
        bobNet = new GameObject("Bob").AddComponent<ZENMERONet>();
    }

    void Hook(NetSession s)
    {
        bob = s;
        s.onMessage = (from, id, a) => bobGot.Add(new KeyValuePair<NetMessage, string[]>((NetMessage)id, a));
        s.onClosed = () => bobClosed = true;
        RunUntil(() => s.state != NetSessionState.Connecting);
    }

    // Bob offers a session on the master, as a game that hosts publishes it.
    void BobHosts(eMultiGameType type, int players, int shipType)
    {
        BobOnline();
        var config = Config(type, players);
        config.localPlayerShip.id = shipType;
        Hook(bobNet.CreateSession(players, new[] { "Bob", MultiplayerSession.GetSessionConfigCustomParam(config), "", "" }));
    }

    List<NetHostInfo> BobListsSessions()
    {
        List<NetHostInfo> hosts = null;
        bobNet.RequestHostsFromMaster(3, list => hosts = list);
        RunUntil(() => hosts != null);
        return hosts;
    }

    // Bob joins the game's session and tells who he is, with his ships.
    void BobJoins(params int[] ships)
    {
        if (!bobNet)
        {
            BobOnline();
        }
        NetHostInfo host = BobListsSessions().Find(h => h.localUID == session.GetNetSession().sessionId);
        Hook(bobNet.JoinSession(host));
        BobInfo(false, ships);
        RunUntil(() => MultiplayerGame.instance.FindPlayer(bob.localPlayerNum) != null);
    }

    // Player info as MultiplayerGame.SendPlayerInfo writes it.
    void BobInfo(bool ready, params int[] ships)
    {
        MultiplayerPlayer me = MultiplayerGame.instance ? MultiplayerGame.instance.FindPlayer(bob.localPlayerNum) : null;
        var a = new List<string> { bob.localPlayerNum.ToString(), "Bob", "0", "", bobId.ToString(), "", ((int)(me != null ? me.team : MultiplayerTeam.TeamA)).ToString(), ((int)(me != null ? me.party : eParty.netPlayer2)).ToString(), ready ? "1" : "0" };
        for (int i = 0; i < ships.Length; i++)
        {
            a.AddRange(new[] { ships[i].ToString(), (100 + i).ToString(), i.ToString(), ShipSave(ships[i]) });
        }
        bob.Send(-1, (int)NetMessage.eMsg_SetPlayerInfo, a.ToArray());
    }

    bool BobGot(NetMessage msg)
    {
        return bobGot.Exists(m => m.Key == msg);
    }

    MultiplayerManualLaunchSessionScreen Lobby { get { return session.manualLaunchSessionScreen; } }

    static void Click(GameObject button)
    {
        button.SendMessage("Click");
        Engine.Frame();
    }

    // ---- 1. sessions ----

    [Fact]
    public void Quick_start_offers_a_session_on_the_master_that_a_second_game_joins()
    {
        Menu();
        session.StartGame(Config(eMultiGameType.eMultiGameTypePvP, 2), true);
        RunUntil(() => MultiplayerGame.instance);
        Assert.True(MultiplayerGame.instance.IsServer());

        BobOnline();
        NetHostInfo listed = BobListsSessions().Find(h => h.localUID == session.GetNetSession().sessionId);
        Assert.Equal("Alice", listed.customParams[0]);
        Assert.Equal(eMultiGameType.eMultiGameTypePvP, MultiplayerSession.GetSessionConfigFromCustomParams(listed.customParams[1]).gameType);

        BobJoins(102);
        RunSeconds(1f);
        string waiting = session.waitForQuickStartScreen.textSession.text;
        Assert.Contains("Bob - " + Trl.Get("tShipType_" + ShipData.Get(102).type), waiting);
        // Full: the host starts by itself, every player loads the mission with one seed.
        RunUntil(() => BobGot(NetMessage.eMsg_LoadLevel));
        Assert.Equal(2, MultiplayerGame.instance.GetPlayers().Count);
        Assert.Empty(errors);
    }
}
