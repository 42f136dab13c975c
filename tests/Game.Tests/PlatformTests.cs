// Platform services and the testing helper: the testing helper driven by the messages its buttons
// send and by keys, the Game Center manager fed the results its native side would send (that side
// is absent: the test plays it), the analytics opt-out at start.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlatformTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for every test, so these plugin settings are set again before
    /// each one. The two registered ids are why every progress string below starts as "first_ship=0
    /// rich=0".
    /// </summary>
    public PlatformTests()
    {
        // The plugin's settings live in the plugin, outside what a restart resets.
        OSXNativeSettings.Instance.RegistredAchievementsIds = new List<string> { "first_ship", "rich" };
        // One test turns this off to read native progress. Setting it back here keeps the later
        // tests on stored progress, where a lower report never lowers the value.
        OSXNativeSettings.Instance.UsePPForAchievements = true;
    }

    // The build lists a second language (the tests ship Polish texts).
    static void ListLanguage(string code)
    {
        // Called before the private field is read, so the list is loaded when the extra entry is
        // appended to it.
        GameConfig.GetConfigValues("Localization");
        // The config holds its pairs in a private static list, read here by reflection. It is a
        // list of pairs, not a dictionary, so "Localization" can occur once per listed language,
        // and LoadNextLanguage cycles through those entries.
        var values = (List<KeyValuePair<string, string>>)typeof(GameConfig).GetField("values", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        values.Add(new KeyValuePair<string, string>("Localization", code));
    }

    /// <summary>
    /// Adds a UILabel holding the key to a text made by Scenes.Text. When the language changes, the
    /// label's text is rewritten from that key. A null parent leaves the text at the scene root.
    /// </summary>
    static TextMesh Label(GameObject parent, string name, string key)
    {
        TextMesh text = Scenes.Text(parent, name);
        text.gameObject.AddComponent<UILabel>().key = key;
        return text;
    }

    /// <summary>
    /// One frame runs after the component is added, so its start-up is done before any message is
    /// sent to it.
    /// </summary>
    static TestingHelper Helper()
    {
        TestingHelper helper = new GameObject("TestingHelper").AddComponent<TestingHelper>();
        Engine.Run(1);
        return helper;
    }

    // The game as the start runs it, in the game scene, once ShipControl commands the fleet.
    static Ship AtSea()
    {
        // The start runs first, the scenes are registered, and then the game scene is loaded, in
        // the order the game itself starts.
        Program.Start();
        Scenes.Register();
        SceneManager.LoadScene(LoadingLevel.levelGame);
        // Waits at most 200 frames for a ship in command and at least 21 frames. If neither
        // happens, the loop still ends and the ship returned is null.
        for (int i = 0; i < 200 && !(ShipControl.GetShip() && Time.frameCount > 20); i++)
            Engine.Frame();
        return ShipControl.GetShip();
    }

    /// <summary>
    /// Ctrl and Alt stay held after the first call, so a second call only presses F10 again.
    /// </summary>
    static void CtrlAltF10()
    {
        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.LeftAlt, true);
        // F10 is held for two frames, yet the window flips only once, which shows the flip happens
        // on the press and not on every held frame.
        Input.SetKey(KeyCode.F10, true);
        Engine.Run(2);
        Input.SetKey(KeyCode.F10, false);
        Engine.Run(1);
    }

    [Fact]
    public void Testing_helper_translates_again_steps_resolutions_flips_the_window_and_paints_sails()
    {
        // Listed before the start, so the language cycle is EN, then PL, then back to EN.
        ListLanguage("PL");
        Ship ship = AtSea();
        TestingHelper helper = Helper();
        TextMesh shown = Label(IngameUI.GetWindow(), "Crew", "tCrew");
        // A label under an inactive object shows that hidden labels are translated too, not only
        // shown ones.
        GameObject closed = new GameObject("ClosedWindow");
        closed.SetActive(false);
        TextMesh hidden = Label(closed, "Crew", "tCrew");

        helper.SendMessage("LoadNextLanguage");
        Assert.Equal("PL", Trl.GetLanguage());
        Assert.Equal(new[] { "Załoga", "Załoga" }, new[] { shown.text, hidden.text });
        helper.SendMessage("LoadNextLanguage");
        Assert.Equal(new[] { "EN", "Crew", "Crew" }, new[] { Trl.GetLanguage(), shown.text, hidden.text });

        var sizes = new List<string>();
        // From any size not in the list, the first step goes to 1024x768. After 2048x1536, the
        // cycle wraps back to the start.
        for (int i = 0; i < 5; i++)
        {
            helper.SendMessage("NextResolution");
            sizes.Add(Screen.width + "x" + Screen.height);
        }
        Assert.Equal(new[] { "1024x768", "1280x720", "1920x1080", "2048x1536", "1024x768" }, sizes);

        Transform window = IngameUI.GetWindow().transform;
        // The key combination negates only z: 5 becomes -5, and a second press gives 5 again.
        window.position = new Vector3(1, 2, 5);
        CtrlAltF10();
        Assert.Equal(new Vector3(1, 2, -5), window.position);
        CtrlAltF10();
        Assert.Equal(new Vector3(1, 2, 5), window.position);

        // With false only some sails are painted, so every painted sail is checked against its
        // saved symbol. The next test passes true and expects every sail to be painted.
        helper.SendMessage("TestRandomSymbols", false);
        SaveSailSymbol[] painted = ship.manifest.sailSymbols;
        Assert.NotEmpty(painted);
        foreach (SaveSailSymbol save in painted)
        {
            // Single requires the sail uid to match exactly one sail element. The symbol's texture
            // and first colour must already be on that sail's material, under the shader's
            // "_SymbolTex" and "_SymbolColor1" properties.
            Renderer sail = ship.GetAllPaintSailElements().Single(s => s.uid == save.sailUID).rig.GetComponent<Renderer>();
            Assert.Same(SailSymbolsData.FindSymbol(save.symbolUID).texture, sail.material.GetTexture("_SymbolTex"));
            Assert.Equal(save.color1, sail.material.GetColor("_SymbolColor1"));
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void Random_symbols_on_all_sails_colour_only_the_channels_their_symbol_uses()
    {
        Ship ship = AtSea();
        // Seeding Unity's random makes the draw repeatable. The final check, that at least one
        // painted symbol has no second colour, relies on this seed.
        Random.InitState(5);
        Helper().SendMessage("TestRandomSymbols", true);
        SaveSailSymbol[] painted = ship.manifest.sailSymbols;
        // Comparing the sorted uids shows every paint element got exactly one saved symbol, with
        // none missing and none doubled.
        Assert.Equal(ship.GetAllPaintSailElements().Select(s => s.uid).OrderBy(u => u), painted.Select(s => s.sailUID).OrderBy(u => u));
        foreach (SaveSailSymbol save in painted)
        {
            SailSymbol symbol = SailSymbolsData.FindSymbol(save.symbolUID);
            Assert.Equal(1f, save.color1.a);
            Assert.Equal(1f, save.color2.a);
            // The second colour stays white exactly when the symbol has no second colour channel,
            // and both colours are always opaque.
            Assert.Equal(symbol.haveColor2, save.color2 != Color.white);
        }
        Assert.Contains(painted, s => !SailSymbolsData.FindSymbol(s.symbolUID).haveColor2);
    }

    [Fact]
    public void An_unlisted_language_stays_and_its_labels_keep_their_text()
    {
        // PL is saved as the player's language but is not listed in the config. Stepping to the
        // next language then keeps PL, and no label is retranslated, so "old" stays.
        PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, "PL");
        TextMesh crew = Label(null, "Crew", "tCrew");
        crew.text = "old";
        Helper().SendMessage("LoadNextLanguage");
        Assert.Equal("PL", Trl.GetLanguage());
        Assert.Equal("old", crew.text);
    }

    [Fact]
    public void Screenshots_are_named_by_number_and_resolution_and_all_resolutions_are_taken_in_turn()
    {
        TestingHelper helper = Helper();
        // 800x600 is not in the resolution list, but the name still uses the current size. The
        // first number is 0000.
        Screen.SetResolution(800, 600, false);
        Assert.Equal(new[] { "Application.CaptureScreenshot Screenshot_0000_800x600.png (nothing is rendered here)" }, Logged(() => helper.SendMessage("TakeScreenshot")));
        // After this the number is 0001. The two steps then go from 800x600 to 1024x768 and on to
        // 1280x720.
        helper.SendMessage("PrepareScreenShotNum", false);
        helper.SendMessage("NextResolution");
        helper.SendMessage("NextResolution");
        Assert.Equal(new[] { "Application.CaptureScreenshot Screenshot_0001_1280x720.png (nothing is rendered here)" }, Logged(() => helper.SendMessage("TakeScreenshot")));

        Time.timeScale = 0.5f;
        var sizes = new List<string>();
        // The second word of a log line like "Application.CaptureScreenshot
        // Screenshot_0001_1024x768.png (…)" is the file name. Each capture is recorded together
        // with the screen size in force when it was logged.
        Application.LogCallback add = (text, stack, type) => sizes.Add(Screen.width + "x" + Screen.height + " " + text.Split(' ')[1]);
        Application.logMessageReceived += add;
        helper.StartCoroutine(helper.TakeScreenshotAllRes());
        // Thirty frames are enough for the coroutine to visit all four sizes. The number stays at
        // 0001 for the whole run, and the time scale set before it is restored afterwards.
        Engine.Run(30);
        Application.logMessageReceived -= add;
        Assert.Equal(new[]
        {
            "1024x768 Screenshot_0001_1024x768.png", "1280x720 Screenshot_0001_1280x720.png",
            "1920x1080 Screenshot_0001_1920x1080.png", "2048x1536 Screenshot_0001_2048x1536.png"
        }, sizes);
        Assert.Equal(0.5f, Time.timeScale);
        // The run leaves the screen at the last size, 2048x1536.
        Assert.Equal(new[] { "Application.CaptureScreenshot Screenshot_0001_2048x1536.png (nothing is rendered here)" }, Logged(() => helper.SendMessage("TakeScreenshot")));
    }

    [Fact]
    public void The_window_flips_only_with_Ctrl_Alt_F10_and_without_a_window_nothing_happens()
    {
        Helper();
        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.LeftAlt, true);
        Input.SetKey(KeyCode.F10, true);
        // The combination is pressed while no IngameUI exists. This must pass without an error, as
        // the final check on errors shows.
        Engine.Run(1);
        Input.SetKey(KeyCode.F10, false);
        GameObject window = new GameObject("IngameUI");
        window.AddComponent<IngameUI>();
        window.transform.position = new Vector3(1, 2, 3);
        // F10 is released first, so each later press counts as a new one. The next two presses
        // come with Ctrl alone and then with Alt alone, and neither moves the window.
        Engine.Run(1);
        Input.SetKey(KeyCode.F10, true);
        Input.SetKey(KeyCode.LeftAlt, false);
        Engine.Run(1);
        Input.SetKey(KeyCode.F10, false);
        Input.SetKey(KeyCode.LeftControl, false);
        Input.SetKey(KeyCode.LeftAlt, true);
        Engine.Run(1);
        Input.SetKey(KeyCode.F10, true);
        Engine.Run(3);
        Assert.Equal(new Vector3(1, 2, 3), window.transform.position);
        Assert.Empty(errors);
    }

    // A result of the native side, delivered to the callback it was registered with.
    static void Native(string callback, bool result, string message)
    {
        // The callback is found by name, whether static or instance and non-public. It must carry
        // the attribute that marks it as callable from native code. It is invoked on no object if
        // static, or else on the manager's instance, with the result flag and the message string.
        MethodInfo m = typeof(OSXGameCenterManager).GetMethod(callback, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.NotNull(m.GetCustomAttribute<AOT.MonoPInvokeCallbackAttribute>());
        m.Invoke(m.IsStatic ? null : OSXGameCenterManager.Instance, new object[] { result, message });
    }

    // What the game logs while the action runs.
    static List<string> Logged(System.Action action)
    {
        // Only messages logged while the action runs synchronously are collected, because the
        // handler is removed straight after it.
        var log = new List<string>();
        Application.LogCallback add = (text, stack, type) => log.Add(text);
        Application.logMessageReceived += add;
        action();
        Application.logMessageReceived -= add;
        return log;
    }

    static string Progress()
    {
        // Lists each achievement as id=progress in the manager's own order, for example
        // "first_ship=0 rich=30".
        return string.Join(" ", OSXGameCenterManager.achievements.Select(a => a.id + "=" + a.progress));
    }

    [Fact]
    public void Game_Center_manager_is_made_once_and_takes_the_native_results()
    {
        var events = new List<string>();
        OSXGameCenterManager.OnAuthFinished += r => events.Add("auth " + r.IsSucceeded);
        OSXGameCenterManager.OnUserInfoLoaded += r => events.Add("info " + r.message);
        OSXGameCenterManager.OnAchievementsProgress += r => events.Add("progress " + r.info.id + " " + r.info.progress);
        OSXGameCenterManager.OnPlayerScoreLoaded += r => events.Add("score " + r.loadedScore.score);

        // A second init must not make a second manager. After 200 frames exactly one object
        // exists, progress is seeded at zero for the registered ids, and no event has fired yet.
        OSXGameCenterManager.init();
        OSXGameCenterManager.init();
        Engine.Run(200);
        Assert.Single(Object.FindObjectsOfType<OSXGameCenterManager>());
        Assert.Equal("first_ship=0 rich=0", Progress());
        Assert.False(OSXGameCenterManager.IsPlayerAuthed);
        Assert.Null(OSXGameCenterManager.player);
        Assert.Empty(events);

        // Fields are comma separated, and the first field is the player id. The user info that
        // follows gives the alias as its third field, which is the alias read back below.
        Native("onAuthenticateLocalPlayer", true, "G:7,Anne,anne");
        Native("onUserInfoLoaded", true, "G:7,http://127.0.0.1/anne.png,Red Anne,Anne Bonny");
        Native("onAchievementProgressChanged", true, "rich,80");
        // The reports 80 and then 30 both raise events, and the list keeps the latest, 30. With
        // the stored progress on, getAchievementProgress still answers 80, because the stored
        // value only rises.
        Native("onAchievementProgressChanged", true, "rich,30");
        // The score, 1500, is filed under the board "gold" for the signed-in player id, as
        // all-time.
        Native("onLeaderBoardScore", true, "gold,gold_all,1500,2,0");

        Assert.True(OSXGameCenterManager.IsPlayerAuthed);
        Assert.Equal("Red Anne", OSXGameCenterManager.player.alias);
        Assert.Same(OSXGameCenterManager.player, OSXGameCenterManager.GetPlayerById("G:7"));
        Assert.Equal("first_ship=0 rich=30", Progress());
        Assert.Equal(80f, OSXGameCenterManager.getAchievementProgress("rich"));
        GCScore score = OSXGameCenterManager.GetLeaderBoard("gold").scores.Single();
        Assert.Equal(("G:7", 1500, GCBoardTimeSpan.ALL_TIME), (score.playerId, score.score, score.timeSpan));
        // Events arrive in the order the native results were delivered.
        Assert.Equal(new[] { "auth True", "info G:7,http://127.0.0.1/anne.png,Red Anne,Anne Bonny", "progress rich 80", "progress rich 30", "score 1500" }, events);
        Assert.Empty(errors);
    }

    [Fact]
    public void Game_Center_failures_raise_their_events_and_sign_nobody_in()
    {
        var events = new List<string>();
        OSXGameCenterManager.OnAuthFinished += r => events.Add("auth " + r.IsSucceeded);
        OSXGameCenterManager.OnUserInfoLoaded += r => events.Add("info " + r.message);
        OSXGameCenterManager.OnPlayerScoreLoaded += r => events.Add("score " + r.IsSucceeded + " " + (r.loadedScore == null));
        OSXGameCenterManager.init();

        // A failed sign-in logs its message exactly once and raises the event with a failure.
        Assert.Equal(new[] { "The player cancelled" }, Logged(() => Native("onAuthenticateLocalPlayer", false, "The player cancelled")));
        Native("onUserInfoLoaded", false, "No such player");
        Native("onLeaderBoardScore", false, "No board");
        // A failed progress report leaves the stored progress at zero.
        Native("onAchievementProgressChanged", false, "rich,90");
        Assert.False(OSXGameCenterManager.IsPlayerAuthed);
        Assert.Null(OSXGameCenterManager.player);
        Assert.Empty(OSXGameCenterManager.players);
        // A failed score result makes no board, and its event carries no loaded score.
        Assert.Null(OSXGameCenterManager.GetLeaderBoard("No board"));
        Assert.Equal("first_ship=0 rich=0", Progress());
        Assert.Equal(new[] { "auth False", "info No such player", "score False True" }, events);
    }

    [Fact]
    public void A_score_list_ranks_only_the_signed_in_player_and_may_come_before_sign_in()
    {
        OSXGameCenterManager.init();
        // After the board id and two further fields come triples of player id, board id and score.
        // Two triples give two scores, and nobody is signed in yet, so no rank is filed.
        Native("onLeaderBoardScoreListLoaded", true, "gold,2,0,G:1,gold_all,900,G:7,gold_all,400");
        GCLeaderBoard board = OSXGameCenterManager.GetLeaderBoard("gold");
        Assert.Equal(new[] { "G:1 900", "G:7 400" }, board.scores.Select(s => s.playerId + " " + s.score));
        Assert.Empty(board.currentPlayerRanks);

        Native("onAuthenticateLocalPlayer", true, "G:7,Anne,anne");
        // A second list replaces the scores instead of adding to them, so the board still has two
        // entries, with 900 now 950. Because G:7 is now signed in, its score, 400, is filed under
        // "ALL_TIME/GLOBAL".
        Native("onLeaderBoardScoreListLoaded", true, "gold,2,0,G:1,gold_all,950,G:7,gold_all,400");
        Assert.Equal(new[] { "G:1 950", "G:7 400" }, board.scores.Select(s => s.playerId + " " + s.score));
        Assert.Equal(400, board.currentPlayerRanks["ALL_TIME/GLOBAL"]);
        Assert.Same(board, OSXGameCenterManager.GetLeaderBoard("gold"));
    }

    [Fact]
    public void Stored_achievement_progress_only_rises_until_it_is_reset()
    {
        OSXGameCenterManager.init();
        // 50 and then 20 leaves 50, and only 100 raises it. An id that was never submitted reads
        // as 0.
        OSXGameCenterManager.submitAchievement(50, "rich");
        OSXGameCenterManager.submitAchievement(20, "rich");
        Assert.Equal(50f, OSXGameCenterManager.getAchievementProgress("rich"));
        OSXGameCenterManager.submitAchievement(100, "rich");
        Assert.Equal(100f, OSXGameCenterManager.getAchievementProgress("rich"));
        Assert.Equal(0f, OSXGameCenterManager.getAchievementProgress("unknown"));

        OSXGameCenterManager.resetAchievements();
        Assert.Equal(0f, OSXGameCenterManager.getAchievementProgress("rich"));

        // Without the local store the progress the native side reported is read.
        OSXNativeSettings.Instance.UsePPForAchievements = false;
        // With the local store off, an id that was never registered is taken as reported: it reads
        // 40 and is appended to the achievements list.
        Native("onAchievementProgressChanged", true, "secret_cove,40");
        Assert.Equal(40f, OSXGameCenterManager.getAchievementProgress("secret_cove"));
        Assert.Equal("first_ship=0 rich=0 secret_cove=40", Progress());
        Assert.Equal(0f, OSXGameCenterManager.getAchievementProgress("unknown"));
    }

    [Fact]
    public void Analytics_switched_off_removes_its_object_at_start_and_switched_on_keeps_it()
    {
        // Any non-zero value counts as switched off. At start the analytics object is removed
        // within two frames, and its log calls then log nothing.
        PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 1);
        Program.Start();
        Engine.Run(2);
        Assert.Null(GameObject.Find("GameAnalytics"));
        Assert.Null(GameAnalytics.instance);
        Assert.Empty(Logged(() =>
        {
            GameAnalytics.LogMissionStarted("Convoy");
            GameAnalytics.LogApplicationExit();
        }));
        // The run is quit before the restart, so the second start begins from a fresh state with
        // the setting now 0.
        Engine.Quit();

        Restart();
        PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 0);
        Program.Start();
        Engine.Run(2);
        Assert.NotNull(GameObject.Find("GameAnalytics"));
        Assert.Same(GameObject.Find("GameAnalytics").GetComponent<GameAnalytics>(), GameAnalytics.instance);
        Assert.Empty(errors);
    }

    [Fact]
    public void Analytics_are_on_unless_switched_off_and_only_one_object_stays()
    {
        // With no saved setting, analytics count as enabled.
        Assert.True(GameAnalytics.AreEnabledAnalytics());
        PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 2);
        Assert.False(GameAnalytics.AreEnabledAnalytics());
        GameAnalytics.EnableAnalytics(true);
        Assert.True(GameAnalytics.AreEnabledAnalytics());

        GameAnalytics first = new GameObject("GameAnalytics").AddComponent<GameAnalytics>();
        GameObject second = new GameObject("GameAnalytics2");
        second.AddComponent<GameAnalytics>();
        // After one frame only the first component survives, and the second object is destroyed,
        // so Unity's bool test on it is false.
        Engine.Run(1);
        Assert.False(second);
        Assert.Same(first, GameAnalytics.instance);

        // Switched off while running, it stays until the next start, which removes it.
        GameAnalytics.EnableAnalytics(false);
        Assert.Equal(1, PlayerPrefs.GetInt("GoogleAnalyticsDisabled"));
        Assert.Same(first, GameAnalytics.instance);
        Engine.Quit();
        Restart();
        // After the restart, the saved 1 makes a new component remove itself within a frame.
        // Switching on again does not bring an instance back.
        new GameObject("GameAnalytics").AddComponent<GameAnalytics>();
        Engine.Run(1);
        Assert.Null(GameAnalytics.instance);
        GameAnalytics.EnableAnalytics(true);
        Assert.Null(GameAnalytics.instance);
    }
}
