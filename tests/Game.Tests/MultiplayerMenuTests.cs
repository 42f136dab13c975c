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

    // ---- rules ----

    [Fact]
    public void Names_that_are_too_short_hold_other_characters_or_bad_words_or_are_taken_are_refused()
    {
        Api.Account ann = SignIn("ann@sea.com", string.Empty);
        Account("mary@sea.com", "Mary Read");
        MultiplayerSession session = OpenMenu();
        MultiplayerSettingsScreen settings = session.settingsScreen;
        var refused = new Dictionary<string, string>
        {
            { "Ab", Trl.GetFormat("tNetTooShortPlayerNameMessageFormat", "4") },
            { "Anne Bonny of Nassau", Trl.GetFormat("tNetTooLongPlayerNameMessageFormat", "15") },
            { "Bob{}", Trl.Get("tNetInvalidCharacterInPlayerNameMessage") + " {}" },
            { "Shitbeard", Trl.Get("tNetInaapropriatePlayerNameMessage") },
            { "MARY READ", Trl.Get("tNetPlayerNameAlreadyUsed") },
        };
        foreach (var name in refused)
        {
            settings.playerNameInput.text = name.Key;
            Click(settings, "Change");
            Until(() => session.infoScreen.gameObject.activeSelf);
            Assert.Equal(name.Value, session.infoScreen.infoText.text.Replace("\n", " "));
            Click(session.infoScreen, "Back");
            Assert.True(settings.gameObject.activeSelf);
            Assert.Equal(name.Key, settings.playerNameInput.text);
        }
        Assert.Equal(string.Empty, ann.PlayerName);
        Assert.Equal(string.Empty, CloudSave_UserSession.logged_player_name);

        // Leaving without a name leaves multiplayer.
        Click(settings, "Back");
        Until(() => GameObject.Find("MultiplayerSession") == null);
        Assert.Empty(errors);
    }

    [Fact]
    public void Clan_tags_and_names_out_of_the_rules_and_a_taken_tag_are_refused_and_founding_needs_the_item_or_level()
    {
        SignIn("ann@sea.com", "Anne Bonny");
        Account("mary@sea.com", "Mary Read");
        Call("mary@sea.com", "Action", "CreateClan", "ClanTag", "SEA", "ClanName", "Sea Wolves");
        MultiplayerSession session = OpenMenu();

        Click(session.startScreen.transform, "Clan");
        Assert.Equal(Trl.GetFormat("tNetClanCreateNeedsClanLeaderFormat", "25"), Message(session));
        Assert.False(session.clanSetupScreen.gameObject.activeSelf);
        Answer(session, "Close");

        Player.special.SetPremiumClanLeader();
        Click(session.startScreen.transform, "Clan");
        MultiplayerClanSetupScreen setup = session.clanSetupScreen;
        var refused = new[]
        {
            new[] { "A", "Black Flags", "tNetWrongClanTag" },
            new[] { "TOOLONGTAG", "Black Flags", "tNetWrongClanTag" },
            new[] { "B-F", "Black Flags", "tNetWrongClanTag" },
            new[] { "SHIT", "Black Flags", "tNetInapropriateClanTag" },
            new[] { "BF", "Flag", "tNetWrongClanName" },
            new[] { "sea", "Black Flags", "tNetClanTagAlreadyExist" },
        };
        foreach (string[] clan in refused)
        {
            setup.tagInput.text = clan[0];
            setup.nameInput.text = clan[1];
            Click(setup, "Setup");
            Assert.Equal(Trl.Get(clan[2]), Message(session));
            Answer(session, "Close");
        }
        Assert.Single(Api.Clans);
        Assert.Equal(0u, CloudSave_UserSession.logged_clan_id);
        Assert.Empty(errors);
    }

    // The owner of a clan of 30: no more invitations; a remove button on every row but the owner's.
    [Fact]
    public void The_owner_removes_members_but_never_himself_and_invites_no_more_than_the_limit()
    {
        Api.Account ann = SignIn("ann@sea.com", "Anne Bonny");
        Call("ann@sea.com", "Action", "CreateClan", "ClanTag", "SEA", "ClanName", "Sea Wolves");
        Api.Clan clan = Api.Clans.Values.Single();
        CloudSave_UserSession.logged_clan_id = clan.Id;
        CloudSave_UserSession.logged_clan_tag = clan.Tag;
        for (int i = 1; i < 30; i++)
        {
            Account("crew" + i + "@sea.com", "Crew " + i);
            Call("ann@sea.com", "Action", "SendInviteToClan", "Player", "crew" + i + "@sea.com");
            Call("crew" + i + "@sea.com", "Action", "InviteToClanReply", "ClanId", clan.Id.ToString(), "Accept", "1");
        }
        MultiplayerSession session = OpenMenu();
        Click(session.startScreen.transform, "Clan");
        Until(() => session.clanMainScreen.nameValue.text.Length > 0);
        Click(session.clanMainScreen, "Members");
        MultiplayerClanMembersScreen members = session.clanMembersScreen;
        Until(() => Rows(members, "Name").Count == 30);
        Assert.Equal("Anne Bonny", Rows(members, "Name")[0]);
        Assert.Equal(29, members.transform.Find("List").GetComponentsInChildren<MUI_click_CallFunction_Int>().Count(b => b.name != "Remove"));

        Click(members, "Invite");
        Assert.Equal(Trl.GetFormat("tNetMessageCantInviteMaxPlayersReached", "30"), Message(session));
        Answer(session, "Close");
        Assert.False(session.clanInviteScreen.gameObject.activeSelf);

        members.OnRemovePlayer(0);
        Assert.False(session.messageBox.activeSelf);
        members.OnRemovePlayer(1);
        Assert.Equal(Trl.GetFormat("tNetRemovePlayerFromClanQuestion", "Crew 1"), Message(session));
        Answer(session, "Yes");
        Assert.Equal(Trl.Get("tNetWWWRequestResultGenericOK"), Message(session));
        Answer(session, "Close");
        Until(() => Rows(members, "Name").Count == 29);
        Assert.DoesNotContain("Crew 1", Rows(members, "Name"));
        Assert.Equal(29, clan.Members.Count);
        Assert.Equal(ann.Id, clan.OwnerId);
        Assert.Empty(errors);
    }

    [Fact]
    public void An_empty_chat_line_is_not_sent_and_bad_words_are_covered()
    {
        SignIn("ann@sea.com", "Anne Bonny");
        MultiplayerSession session = OpenMenu();
        NetConfig.chatRoomPorts = new[] { chatPort };
        Click(session.startScreen.transform, "GlobalChat");
        Until(() => session.globalChat.GetPlayersOnChatCount() == 1);

        Input.Type("\n");
        Engine.Run(2);
        Input.Type("Shit, a storm\n");
        Until(() => session.globalChat.GetChatLines().Count == 1);
        Assert.Equal("Anne Bonny: ****, a storm", session.globalChat.GetChatLines()[0]);
        Assert.Equal(new[] { "Anne Bonny: ****, a storm" }, Api.ChatRooms[chatPort].Lines);
        Assert.Equal(string.Empty, session.globalChat.chatKeyboard.inputText.text);
        Assert.Empty(errors);
    }
}
