// Multiplayer joined for the player (issue 17), with two games and the server's stand-in (in
// process, on free ports): this process's game, signed in as Alice, and a second game (SecondGame),
// signed in as Bob. Each goes from its menu's start screen by clicks: the start-game screen, quick
// start or an own session, the lobby with its chat and cargo shop, and the match.
using System;
using System.Diagnostics;
using System.Threading;
using EvvoVo;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a fresh instance, so this constructor runs before every test. Alice's game runs
/// here through GameTest's helpers. Bob's is reached only through SecondGame's name-based calls and
/// dynamic values, so every type used against his objects must be his own copy, fetched through T.
/// </summary>
public class MultiplayerTwoGamesTests : GameTest, IDisposable
{
    readonly SecondGame bob;
    /// <summary>
    /// Each game's MultiplayerSession component, set by Menus. Until a test calls Menus these are
    /// null, so Menu, Lobby and the path overload of Click fail before then.
    /// </summary>
    dynamic aliceMenu;
    dynamic bobMenu;
    /// <summary>
    /// The ship added after Player.Init. The quick-start test compares its uid with the ship Alice
    /// takes into the match.
    /// </summary>
    Manifest aliceShip;

    public MultiplayerTwoGamesTests()
    {
        // The ports the games actually use are read back from the Api in Menus, not from these
        // options.
        foreach (string service in new[] { "reply", "reply2", "sessions", "chatrooms" })
        {
            GameServer.Api.Options[service] = "0";
        }
        GameServer.Api.Start(0);
        Scenes.Register();
        Program.Start();
        // The session identity is set before Player.Init, which runs after it. The distinct
        // account ids and names keep the two players apart.
        CloudSave_UserSession.logged_email = "alice@example.com";
        CloudSave_UserSession.logged_player_name = "Alice";
        CloudSave_UserSession.logged_account_id = 1001;
        Player.Init();
        // Comes after Player.Init, so ChooseShip's single NextShip click moves Alice from her
        // start ship to this one.
        aliceShip = Player.AddShip(102);

        // Bob gets the same setup, but no ship. Each test adds his ships before starting, and the
        // order they are added in decides what his NextShip clicks show.
        bob = new SecondGame();
        bob.Set("CloudSave_UserSession", "logged_email", "bob@example.com");
        bob.Set("CloudSave_UserSession", "logged_player_name", "Bob");
        bob.Set("CloudSave_UserSession", "logged_account_id", 2002u);
        bob.Call("Player", "Init");
    }

    /// <summary>
    /// xUnit calls this after each test. Bob's game goes first, then the inherited GameTest
    /// Dispose, and the server stops last, once neither game still uses it.
    /// </summary>
    void IDisposable.Dispose()
    {
        bob.Dispose();
        Dispose();
        GameServer.Api.Stop();
    }

    // ---- the host's part for both games ----

    // Both games run frames (the network answers on its own time) until done.
    void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // Allows 20 seconds of wall-clock time. The failure message joins both games' error
            // lists, so a hang shows what went wrong in either game.
            Assert.True(clock.ElapsedMilliseconds < 20000, "timed out; errors: " + string.Join(" | ", errors) + " | " + string.Join(" | ", bob.errors));
            Engine.Frame();
            bob.Frame();
            // The 1 ms sleep leaves time between frames for network replies to arrive.
            Thread.Sleep(1);
        }
    }

    void RunSeconds(float seconds)
    {
        // Uses only Alice's Time.time, which Engine.Frame advances. For example, RunSeconds(0.5f)
        // keeps both games framing until half a second of her time has passed.
        float end = Time.time + seconds;
        RunUntil(() => Time.time >= end);
    }

    // Each game's own type of that name (game is null for Alice's).
    static Type T(SecondGame game, Type type)
    {
        // Bob's game has its own copies of each type, so Alice's type is looked up in his game by
        // its full name. For example, T(bob, typeof(TextMesh)) gives his UnityEngine.TextMesh.
        return game == null ? type : game.Type(type.FullName);
    }

    static dynamic Static(SecondGame game, Type type, string member)
    {
        Type t = T(game, type);
        System.Reflection.FieldInfo f = t.GetField(member);
        // Tries a public static field first, then a property. If neither exists, GetProperty
        // returns null and the call throws.
        return f != null ? f.GetValue(null) : t.GetProperty(member).GetValue(null);
    }

    dynamic Menu(SecondGame game) { return game == null ? aliceMenu : bobMenu; }

    static dynamic Find(dynamic parent, string path)
    {
        // Transform.Find takes a slash path relative to the parent, such as
        // "StartGameScreen/Ship". A missing child gives null, and the .gameObject access then
        // throws.
        return parent.transform.Find(path).gameObject;
    }

    void Click(SecondGame game, dynamic button)
    {
        if (game == null)
        {
            ClickOn(button);
        }
        else
        {
            game.Click(button);
        }
        // After either click, both games get one frame, so the click's effects and any message it
        // sends are under way before the next step.
        Engine.Frame();
        bob.Frame();
    }

    void Click(SecondGame game, string path)
    {
        Click(game, Find(Menu(game), path));
    }

    static string Text(SecondGame game, dynamic go)
    {
        // Reads the TextMesh with the right game's component type and turns line breaks into
        // spaces, so multi-line labels can be matched as one line.
        return ((string)go.GetComponent(T(game, typeof(TextMesh))).text).Replace("\n", " ");
    }

    static dynamic Game(SecondGame game)
    {
        return Static(game, typeof(MultiplayerGame), "instance");
    }

    static bool IsSet(object o)
    {
        // A null value counts as false. Otherwise the value is cast through dynamic, which uses
        // the runtime type's own bool conversion, the same one behind the
        // `MultiplayerGame.instance &&` checks.
        return o != null && (bool)(dynamic)o;
    }

    // The multiplayer menu of both games, loaded as the game loads it, their network settings
    // pointed at the stand-in's free ports.
    void Menus()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MultiplayerMenuScene);
        bob.Call("UnityEngine.SceneManagement.SceneManager", "LoadScene", Scenes.MultiplayerMenuScene);
        // One frame lets the scene load before FindObjectsOfType runs. Only the first
        // MultiplayerSession found is used.
        Engine.Frame();
        bob.Frame();
        aliceMenu = UnityEngine.Object.FindObjectsOfType<MultiplayerSession>()[0];
        bobMenu = bob.Call("UnityEngine.Object", "FindObjectsOfType", bob.Type("MultiplayerSession"))[0];
        // Null stands for Alice here, as it does in T. Each game's NetConfig ports are pointed at
        // the running server before any click.
        foreach (SecondGame game in new[] { null, bob })
        {
            Type net = T(game, typeof(NetConfig));
            net.GetField("masterSessionsPort").SetValue(null, GameServer.Api.SessionsPort);
            net.GetField("masterIPReplyPort").SetValue(null, GameServer.Api.ReplyPort);
            net.GetField("masterIPReplySecondPort").SetValue(null, GameServer.Api.Reply2Port);
        }
        Engine.Frame();
        bob.Frame();
    }

    // From the start screen: the start-game screen, a game type, the next ship in the fleet (its
    // type shown), and quick start (1) or an own session (0).
    void StartGame(SecondGame game, eMultiGameType type, int shipType, int quick, params string[] switches)
    {
        Click(game, "StartScreen/StartGame");
        Assert.True((bool)Menu(game).startGameScreen.activeSelf);
        // The button's index is the type's position in Alice's MultiplayerConfig.gameTypes. The
        // same index is used for Bob's screen.
        Click(game, "StartGameScreen/GameType" + Array.IndexOf(MultiplayerConfig.gameTypes, type));
        Assert.StartsWith(Trl.Get("tNetGameType_" + type), Text(game, Find(Menu(game), "StartGameScreen/Game")));
        ChooseShip(game, shipType);
        // Extra toggles on the start-game screen, clicked in the order given, such as "AmmoDrops"
        // in the racing test.
        foreach (string name in switches)
        {
            Click(game, "StartGameScreen/" + name);
        }
        // Only 1 picks QuickStart; any other value picks OwnSession.
        Click(game, "StartGameScreen/" + (quick == 1 ? "QuickStart" : "OwnSession"));
    }

    void ChooseShip(SecondGame game, int shipType)
    {
        // Makes one step from the ship currently shown. Bob adds 601 and then 102, so his first
        // StartGame shows 601, and the later ChooseShip in BothInLobby moves on to 102.
        Click(game, "StartGameScreen/NextShip");
        Assert.Contains(Trl.Get("tShipType_" + ShipData.Get(shipType).type), Text(game, Find(Menu(game), "StartGameScreen/Ship")));
    }

    // Alice's own session (the start ship, then the sloop): Bob's quick start finds no game of his
    // tier (a brig) and offers his own; from his waiting screen he joins hers, choosing his sloop
    // (join and select ship), into her lobby.
    void BothInLobby(eMultiGameType type)
    {
        Menus();
        StartGame(null, type, 102, 0);
        RunUntil(() => MultiplayerGame.instance != null && Lobby(null).activeSelf == true);
        bob.Call("Player", "AddShip", 601);
        bob.Call("Player", "AddShip", 102);
        // Bob quick-starts with the 601. Waiting for that screen text confirms that Alice's
        // session was found but did not match his ship.
        StartGame(bob, type, 601, 1);
        dynamic wait = bobMenu.waitForQuickStartScreen;
        RunUntil(() => Text(bob, wait.textSession.gameObject).Contains(Trl.Get("tNetInfoOtherSessionOnMasterNotMatchingShip")));
        // The session text sits inside its button, so its parent object is the thing clicked. The
        // click brings Bob back to the start-game screen to pick another ship.
        Click(bob, wait.sessionsButtonsTexts[0].transform.parent.gameObject);
        Assert.True((bool)bobMenu.startGameScreen.activeSelf);
        ChooseShip(bob, 102);
        Click(bob, "StartGameScreen/OwnSession");
        // Alice counting 2 players shows that Bob's join has reached the host. The name line may
        // update later, so the next wait checks it separately.
        RunUntil(() => IsSet(Game(bob)) && (bool)Lobby(bob).activeSelf && Game(null).GetPlayers().Count == 2);
        RunUntil(() => Text(null, Lobby(null).transform.Find("Line1/Name").gameObject) == "Bob");
    }

    dynamic Lobby(SecondGame game) { return Menu(game).manualLaunchSessionScreen.gameObject; }

    // Both ready, the host starts; both games are in the mission.
    void ReadyAndStart()
    {
        Click(null, "ManualLaunchSessionScreen/Ready");
        Click(bob, "ManualLaunchSessionScreen/Ready");
        // The host's Start is clicked only after every ready state has arrived at Alice's game.
        RunUntil(() => MultiplayerGame.instance.AreAllPlayersReady());
        Click(null, "ManualLaunchSessionScreen/Start");
        InMission();
    }

    void InMission()
    {
        // The match counts as running only when both games report it started.
        RunUntil(() => MultiplayerGame.instance && MultiplayerGame.instance.IsGameStarted() && IsSet(Game(bob)) && (bool)Game(bob).IsGameStarted());
    }

    // ---- 1. quick start ----

    [Fact]
    public void Quick_start_from_the_start_game_screen_joins_the_second_game_into_the_firsts_session_and_starts()
    {
        // Bob's only ship is 102, the same as Alice's, so his quick start joins her session
        // instead of offering his own.
        bob.Call("Player", "AddShip", 102);
        Menus();
        StartGame(null, eMultiGameType.eMultiGameTypePvP, 102, 1);
        // Alice quick-starts first with no session open, so she ends up as the server, which the
        // next assert checks.
        RunUntil(() => MultiplayerGame.instance != null && aliceMenu.GetNetSession() != null && aliceMenu.GetNetSession().IsConnected() == true);
        Assert.True(MultiplayerGame.instance.IsServer());

        StartGame(bob, eMultiGameType.eMultiGameTypePvP, 102, 1);
        RunUntil(() => IsSet(Game(bob)));
        Assert.False((bool)Game(bob).IsServer());
        Assert.Equal((int)aliceMenu.GetNetSession().sessionId, (int)bobMenu.GetNetSession().sessionId);
        InMission();
        // Alice's side is compared by ship uid and Bob's by ship id 102, because only Alice's
        // Manifest object is held here.
        Assert.Equal(new[] { aliceShip.uid, 102 }, new[] { MultiplayerGame.instance.GetLocalPlayer().selectedShips[0].uid, (int)Game(bob).GetLocalPlayer().selectedShips[0].id });
        Assert.True(IsSet(Static(bob, typeof(Mission_Multiplayer), "instance")));
        Assert.Empty(errors);
        Assert.Empty(bob.errors);
    }

    // ---- 2. own session ----

    [Fact]
    public void Own_session_is_joined_from_the_quick_starts_list_with_a_chosen_ship_and_started_by_the_host()
    {
        BothInLobby(eMultiGameType.eMultiGameTypePvP);
        Assert.Equal(102, (int)Game(bob).GetLocalPlayer().selectedShips[0].id);
        Assert.Equal("Alice", Text(bob, Lobby(bob).transform.Find("Line1/Name").gameObject));
        ReadyAndStart();
        Assert.Equal(2, MultiplayerGame.instance.GetPlayers().Count);
        Assert.Empty(errors);
        Assert.Empty(bob.errors);
    }

    // ---- 3. session chat ----

    [Fact]
    public void Session_chat_reaches_the_other_game_team_lines_in_the_team_colour_and_opens_by_the_key_in_the_match()
    {
        BothInLobby(eMultiGameType.eMultiGameTypePvE);
        Click(null, "ManualLaunchSessionScreen/Chat");
        Input.Type("Fair winds\n");
        // Bob's chat is closed: his chat button blinks; opened, it shows the line.
        dynamic bobChatIcon = Find(Lobby(bob), "Chat/Icon").GetComponent(bob.Type("UnityEngine.Renderer"));
        // Waits for a frame in which the icon's renderer is off, meaning the button is blinking.
        RunUntil(() => !(bool)bobChatIcon.enabled);
        Click(bob, "ManualLaunchSessionScreen/Chat");
        dynamic bobChat = bobMenu.sessionChatScreen;
        Assert.Equal("Alice: Fair winds", Text(bob, Find(bobChat, "Line0")));
        // The game type is PvE, so both players are on one team. Bob should see this team-only
        // line in green, while the earlier line is not green.
        Click(null, "SessionChat/TeamOnly");
        Input.Type("Stay close\n");
        RunUntil(() => Text(bob, Find(bobChat, "Line1")) == "Alice: Stay close");
        Assert.Equal(Color.green.ToString(), Find(bobChat, "Line1").GetComponent(bob.Type("UnityEngine.TextMesh")).color.ToString());
        Assert.NotEqual(Color.green.ToString(), Find(bobChat, "Line0").GetComponent(bob.Type("UnityEngine.TextMesh")).color.ToString());

        // An empty line is not sent.
        Click(null, "SessionChat/OK");
        // Gives a wrongly sent empty line time to arrive. Both games must still hold exactly the
        // two lines.
        RunSeconds(0.5f);
        Assert.Equal(2, (int)Game(bob).GetChatLines().Count);
        Assert.Equal(2, MultiplayerGame.instance.GetChatLines().Count);

        // In the match the chat key opens the chat, with the lines said.
        Click(null, "SessionChat/Close");
        Click(bob, bobChat.transform.Find("Close").gameObject);
        ReadyAndStart();
        GameObject chat = Mission_UI.Instance().transform.Find("Chat/SessionChat").gameObject;
        Assert.False(chat.activeSelf);
        // The key is held for one frame and released on the next, so the chat opens on the press.
        // While the chat is open, game input keys are locked.
        Input.SetKey(KeyCode.Return, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Return, false);
        Engine.Frame();
        Assert.True(chat.activeSelf);
        Assert.True(LockGameInput.IsLockedInputKeys());
        Assert.Equal("Alice: Fair winds", chat.transform.Find("Line0").GetComponent<TextMesh>().text);
        Assert.Empty(errors);
        Assert.Empty(bob.errors);
    }

    // ---- 4. lobby cargo shop ----

    [Fact]
    public void Lobby_cargo_shop_buys_for_the_ship_taken_into_the_match_and_the_other_game_gets_its_cargo()
    {
        // The gold is added before the lobby, and the price check starts from 1000. For example,
        // at a price of 7 the gold drops from 1000 to 930 for ten rum.
        Player.AddGold(1000);
        BothInLobby(eMultiGameType.eMultiGameTypePvP);
        // The rum already in the hold is the baseline for the ten bought.
        int rum = aliceShip.hold.GetCount(eCargo.rum);
        Click(null, "ManualLaunchSessionScreen/CargoShop");
        GameObject shop = aliceMenu.cargoShopScreen;
        Assert.True(shop.activeSelf);
        Assert.False(Lobby(null).activeSelf);
        Click(null, "Ship_UI_Shop/Amount10");
        Click(null, shop.transform.Find("Cargo_" + eCargo.rum).gameObject);
        Assert.Equal(rum + 10, aliceShip.hold.GetCount(eCargo.rum));
        Assert.Equal(1000 - 10 * Cargo.BuyPrice(eCargo.rum), Player.GetGold());

        Click(null, "Ship_UI_Shop/Back");
        Assert.False(shop.activeSelf);
        Assert.True(Lobby(null).activeSelf);
        int alice = MultiplayerGame.instance.LocalPlayerNum();
        // Alice's player number is used to find her on Bob's side. After Back, her ship's save
        // string, with the new rum, must reach his game.
        RunUntil(() => (string)Game(bob).FindPlayer(alice).selectedShips[0].save == aliceShip.GetSaveString());
        Assert.Equal("Alice", (string)Game(bob).FindPlayer(alice).name);
        Assert.Empty(errors);
        Assert.Empty(bob.errors);
    }

    // ---- 5. racing ----

    // A game's ship sails from one point to another in a few frames.
    void Sail(SecondGame game, Vector3 from, Vector3 to)
    {
        for (int i = 0; i <= 4; i++)
        {
            // Five positions, at 0, 0.25, 0.5, 0.75 and 1 of the way, each followed by a frame on
            // both games, so the ship moves across pickups and gates in steps rather than jumping.
            Vector3 p = Vector3.Lerp(from, to, i / 4f);
            if (game == null)
            {
                ShipControl.GetShip().transform.position = p;
            }
            else
            {
                // Bob's ship needs a Vector3 from his own game.
                game.Call("ShipControl", "GetShip").transform.position = game.Vector3(p.x, p.y, p.z);
            }
            Engine.Frame();
            bob.Frame();
        }
    }

    // The scene's track of four gates, once round.
    void Lap(SecondGame game)
    {
        // Each from/to pair crosses one side of a square 500 units out from the origin. For
        // example, the first goes from x -50 to 50 at z -500, and the four are sailed in order.
        Vector3[] from = { new Vector3(-50, 0, -500), new Vector3(500, 0, -50), new Vector3(50, 0, 500), new Vector3(-500, 0, 50) };
        Vector3[] to = { new Vector3(50, 0, -500), new Vector3(500, 0, 50), new Vector3(-50, 0, 500), new Vector3(-500, 0, -50) };
        for (int i = 0; i < 4; i++)
        {
            Sail(game, from[i], to[i]);
        }
    }

    [Fact]
    public void Racing_pickups_taken_are_gone_in_the_other_game_and_both_finish_back_in_port()
    {
        bob.Call("Player", "AddShip", 102);
        Menus();
        // Only Alice's session has AmmoDrops switched on. Bob's quick start then joins hers.
        StartGame(null, eMultiGameType.eMultiGameTypeRacing, 102, 1, "AmmoDrops");
        RunUntil(() => MultiplayerGame.instance);
        StartGame(bob, eMultiGameType.eMultiGameTypeRacing, 102, 1);
        InMission();
        RunUntil(() => MultiplayerGame.instance.IsGameStartedCanSail() && (bool)Game(bob).IsGameStartedCanSail());

        // The first active pickup on Alice's side is matched to Bob's copy through its multiplayer
        // id.
        CargoPickup pickup = ShipsManager.cargoPickups.Find(p => p.gameObject.activeSelf);
        dynamic bobPickup = bob.Call("ShipsManager", "FindMultiplayerCargoPickup", pickup.GetMultiplayerID());
        Assert.True((bool)bobPickup.gameObject.activeSelf);
        // Sails from 30 units east onto the pickup. Alice's copy is gone at once, and Bob's only
        // after the network catches up.
        Sail(null, pickup.transform.position + new Vector3(30, 0, 0), pickup.transform.position);
        Assert.False(pickup.gameObject.activeSelf);
        RunUntil(() => !(bool)bobPickup.gameObject.activeSelf);

        // Alice finishes first; once Bob has, each game tells the race is over and goes back to port.
        Lap(null);
        // Finishing removes Alice's ship while the race waits for Bob.
        RunUntil(() => MultiplayerGame.instance.GetLocalPlayer().racingFinishPlace == 1 && !ShipControl.GetShip());
        Lap(bob);
        dynamic bobUI = bob.Call("Mission_UI", "Instance");
        RunUntil(() => Mission_UI.Instance().messageBox.activeSelf && (bool)bobUI.messageBox.activeSelf);
        Assert.Equal(Trl.Get("tNetRacingFinishedInfo"), Mission_UI.Instance().messageText.text);
        Assert.Equal(Trl.Get("tNetRacingFinishedInfo"), (string)bobUI.messageText.text);
        Click(null, Mission_UI.Instance().buttonOK);
        Click(bob, bobUI.buttonOK);
        RunUntil(() => !MultiplayerGame.instance && ShipControl.GetShip() && !IsSet(Game(bob)) && IsSet(bob.Call("ShipControl", "GetShip")));
        Assert.Equal(eParty.player, ShipControl.GetShip().party);
        // Bob's party is compared as a string, since his enum is a different type from Alice's
        // eParty.
        Assert.Equal("player", bob.Call("ShipControl", "GetShip").party.ToString());
        Assert.Empty(errors);
        Assert.Empty(bob.errors);
    }
}
