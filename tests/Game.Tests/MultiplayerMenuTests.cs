// The multiplayer menu (issue 11): the way in, the player's name and settings, clans, the global
// chat, gifts and the items from the server, run through the game's own screens against the
// server stand-in (in process, on free loopback ports).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using EvvoVo;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MultiplayerMenuTests : GameTest, IDisposable
{
    readonly int chatPort;
    readonly Dictionary<string, string> sids = new Dictionary<string, string>();

    public MultiplayerMenuTests()
    {
        foreach (string service in new[] { "reply", "reply2", "sessions", "chatrooms" })
        {
            Api.Options[service] = "0";
        }
        Api.Start(0);
        lock (Api.Sync)
        {
            chatPort = Api.ChatRooms.Keys.First();
        }
        CloudSave_Config.URLtoServer = "http://127.0.0.1:" + Api.HttpPort + "/Server.php";
        Scenes.Register();
        Program.Start();
    }

    void IDisposable.Dispose()
    {
        Dispose();
        Api.Stop();
    }

    // ---- the host's part ----

    static void Until(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
            Engine.Frame();
            Thread.Sleep(2);
        }
    }

    static GameObject Find(Component screen, string path)
    {
        return screen.transform.Find(path).gameObject;
    }

    static void Click(Component screen, string path)
    {
        Find(screen, path).SendMessage("Click");
        Engine.Frame();
    }

    static string Text(Component screen, string path)
    {
        return Find(screen, path).GetComponent<TextMesh>().text;
    }

    // The message box's text, its wrapping undone; Close (or Yes) answers it.
    static string Message(MultiplayerSession session)
    {
        Until(() => session.messageBox.activeSelf);
        return session.messageText.text.Replace("\n", " ");
    }

    static void Answer(MultiplayerSession session, string button)
    {
        Click(session, "MessageBox/" + button);
    }

    // The texts of the rows the members screen made.
    static List<string> Rows(MultiplayerClanMembersScreen members, string template)
    {
        return members.transform.Find("List").GetComponentsInChildren<TextMesh>()
            .Where(t => t.gameObject != Find(members, "List/" + template) && t.name.StartsWith(template)).Select(t => t.text).ToList();
    }

    // ---- the server's other players ----

    static Dictionary<string, string> Form(params string[] namesAndValues)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            form[namesAndValues[i]] = namesAndValues[i + 1];
        }
        return form;
    }

    // An account made by another game, with its player name.
    Api.Account Account(string mail, string name)
    {
        string sid;
        CloudSave_Utils.GetValueOfTag(Api.Dispatch(Form("Action", "OpenSSLSession")), "<SID=", out sid);
        Api.Dispatch(Form("Action", "Register", "SID", sid, "Mail", mail, "Password", CloudSave_Utils.AES_encrypt("secret", true)));
        sids[mail] = sid;
        lock (Api.Sync)
        {
            Api.Account account = Api.FindAccount(mail);
            account.PlayerName = name;
            return account;
        }
    }

    // A web call of another game signed in with that account.
    string Call(string mail, params string[] namesAndValues)
    {
        Dictionary<string, string> form = Form(namesAndValues);
        form["SID"] = sids[mail];
        form["Mail"] = mail;
        form["Password"] = CloudSave_Utils.AES_encrypt("secret", true);
        return Api.Dispatch(form);
    }

    // ---- this game ----

    // Signs this game in with the cloud account (the log-in screen's request and what it keeps).
    Api.Account SignIn(string mail, string name)
    {
        Api.Account account = Account(mail, name);
        var login = (CloudSave_ServerCoroutine_Login)CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.Login, null);
        login.InitParams(false, mail, "secret", string.Empty);
        login.StartCoroutine(login.Run());
        Until(() => !login.IsRunning());
        Assert.True(login.GetResult());
        login.Destroy();
        CloudSave_UserSession.logged_email = mail;
        CloudSave_UserSession.logged_password = "secret";
        return account;
    }

    static MultiplayerSession OpenMenu()
    {
        SceneManager.LoadScene(Scenes.MultiplayerMenuScene);
        Engine.Run(2);
        return UnityEngine.Object.FindObjectsOfType<MultiplayerSession>().Single();
    }

    // ---- 1. entry ----

    [Fact]
    public void Without_a_cloud_account_the_description_window_says_so_and_offers_only_close()
    {
        SceneManager.LoadScene(LoadingLevel.levelMainMenu);
        Engine.Frame();
        GameObject.Find("Multiplayer").SendMessage("Click");
        Engine.Run(2);

        var window = UnityEngine.Object.FindObjectsOfType<MultiplayerDescriptionWindow>().Single();
        Assert.Equal(Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer"), window.description.text.Replace("\n", " "));
        Assert.False(window.buttonEnter.activeSelf);
        Assert.False(window.buttonClose.activeSelf);
        Assert.True(window.buttonCloseNotAvailable.activeSelf);

        window.buttonCloseNotAvailable.SendMessage("Click");
        Engine.Run(2);
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Empty(errors);
    }

    // ---- 2. player name and settings ----

    [Fact]
    public void A_valid_name_is_stored_on_the_server_and_the_settings_are_saved()
    {
        Api.Account account = SignIn("ann@sea.com", string.Empty);
        Player.Init();
        Player.netBannedPlayersIDs = new uint[] { 1234 };
        MultiplayerSession session = OpenMenu();
        MultiplayerSettingsScreen settings = session.settingsScreen;
        Assert.True(settings.gameObject.activeSelf);
        Assert.True(settings.resetBannedPlayersButton.activeSelf);

        settings.playerNameInput.text = " Anne Bonny ";
        Click(settings, "Change");
        Until(() => session.startScreen.activeSelf);
        Assert.Equal("Anne Bonny", account.PlayerName);
        Assert.Equal("Anne Bonny", CloudSave_UserSession.logged_player_name);

        session.OnShowSettingsScreen();
        Assert.Equal("Anne Bonny", settings.playerNameInput.text);
        Click(settings, "ResetBannedPlayers");
        Click(settings, "UseSelectedShips");
        Restart();
        Program.Start();
        Player.Init();
        Assert.Empty(Player.netBannedPlayersIDs);
        Assert.True(MUI_data.Get(eCheck.USE_SELECTED_SHIPS));
        Assert.Empty(errors);
    }

    // ---- 3. clans ----

    [Fact]
    public void A_clan_is_founded_edited_viewed_listed_invited_to_and_left()
    {
        Api.Account ann = SignIn("ann@sea.com", "Anne Bonny");
        Api.Account mary = Account("mary@sea.com", "Mary Read");
        Player.Init();
        Player.special.SetPremiumClanLeader();
        MultiplayerSession session = OpenMenu();

        Click(session.startScreen.transform, "Clan");
        MultiplayerClanSetupScreen setup = session.clanSetupScreen;
        setup.tagInput.text = "SEA";
        setup.nameInput.text = "Sea Wolves";
        Click(setup, "Setup");
        Assert.Equal(Trl.Get("tNetClanCreatedInfo"), Message(session));
        Api.Clan clan = Api.Clans.Values.Single();
        Assert.Equal(new[] { "SEA", "Sea Wolves" }, new[] { clan.Tag, clan.Name });
        Assert.Equal(clan.Id, CloudSave_UserSession.logged_clan_id);

        Answer(session, "Close");
        MultiplayerClanMainScreen main = session.clanMainScreen;
        Until(() => main.nameValue.text.Length > 0);
        Assert.Equal("[SEA]", main.tagValue.text);
        Click(main, "Manage");
        Until(() => setup.nameInput.text == "Sea Wolves");
        setup.nameInput.text = "Sea Wolves of Nassau";
        Click(setup, "Setup");
        Assert.Equal(Trl.Get("tNetWWWRequestResultGenericOK"), Message(session));
        Assert.Equal("Sea Wolves of Nassau", clan.Name);
        Answer(session, "Close");

        Click(setup, "Back");
        Until(() => main.nameValue.text == "Sea Wolves of Nassau");
        Click(main, "Members");
        MultiplayerClanMembersScreen members = session.clanMembersScreen;
        Until(() => Rows(members, "Name").Count == 1);
        Assert.Equal("Anne Bonny", Rows(members, "Name")[0]);
        Click(members, "Invite");
        session.clanInviteScreen.emailInput.text = "mary@sea.com";
        Click(session.clanInviteScreen, "Send");
        Assert.Equal(Trl.Get("tNetWWWRequestResultGenericOK"), Message(session));
        Assert.Equal(new[] { mary.Id }, clan.Invited);
        Answer(session, "Close");

        Click(session.clanInviteScreen, "Back");
        Click(members, "Back");
        Click(main, "Leave");
        Answer(session, "Yes");
        Assert.Equal(Trl.Get("tNetWWWRequestResultGenericOK"), Message(session));
        Assert.True(session.startScreen.activeSelf);
        Assert.Equal(0u, CloudSave_UserSession.logged_clan_id);
        Assert.Equal(0u, ann.ClanId);
        Assert.Empty(Api.Clans);
        Assert.Empty(errors);
    }

    // ---- 4. global chat ----

    [Fact]
    public void The_global_chat_carries_lines_between_players_and_counts_them()
    {
        SignIn("ann@sea.com", "Anne Bonny");
        Api.Account mary = Account("mary@sea.com", "Mary Read");
        MultiplayerSession session = OpenMenu();
        NetConfig.chatRoomPorts = new[] { chatPort };

        Click(session.startScreen.transform, "GlobalChat");
        MultiplayerGlobalChatScreenKeyboard keyboard = session.globalChat.chatKeyboard;
        Until(() => keyboard.playersCount.text == Trl.GetFormat("tNetPlayersOnChatCountFormat", "1"));

        var heard = new List<string>();
        ZENMERONet other = new GameObject("OtherGame").AddComponent<ZENMERONet>();
        other.ConnectToChatRoom(chatPort, mary.Id, mary.PlayerName, null, (port, id, name, text) => heard.Add(name + ": " + text));
        Until(() => keyboard.playersCount.text == Trl.GetFormat("tNetPlayersOnChatCountFormat", "2"));

        Input.Type("Fair winds\n");
        Until(() => heard.Contains("Anne Bonny: Fair winds"));
        other.SendTextToChatRoom(chatPort, "Ahoy");
        Until(() => keyboard.chatLines.Any(l => l.text.Contains("Ahoy")));
        Assert.Equal(new[] { "Anne Bonny: Fair winds", "Mary Read: Ahoy" }, session.globalChat.GetChatLines());
        Assert.Empty(errors);
    }
}
