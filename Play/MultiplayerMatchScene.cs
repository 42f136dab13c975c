// The multiplayer match's parts of two scenes (online.md §7). In the multiplayer menu: the lobby
// (MultiplayerManualLaunchSessionScreen) with its cargo shop, the quick start's waiting screen and
// the session's chat over them, children of the MultiplayerSession object that point back to it. In
// the game scene: the mission's markers (the fleets' Start_<party>, the computer ships'
// Start_Enemy, the reef places ColReef, the racing pickup places Racing_pickup), the racing track
// (the MultiplayerRacingData object, each gate from its object to its first child), the mission
// interface's multiplayer lines, the session's chat and the Battleships window with its two boards.
// The screens, the chat and the window are built inactive, as the game shows them.
using UnityEngine;

public static partial class Scenes
{
    const int lobbyLines = 5;

    public static void MultiplayerLobbyScreens(GameObject sessionObject)
    {
        MultiplayerSession session = sessionObject.GetComponent<MultiplayerSession>();
        session.manualLaunchSessionScreen = MatchLobby(sessionObject, session);
        session.waitForQuickStartScreen = MatchWaitScreen(sessionObject, session);
        session.sessionChatScreen = SessionChat(sessionObject).gameObject;
        // The cargo shop takes the lobby's place; its Back returns to the lobby.
        Ship_UI_Shop shop = CargoShop(sessionObject);
        Button(shop.gameObject, "Back", sessionObject, "OnBackFromCargoShopScreen");
        session.cargoShopScreen = shop.gameObject;
    }

    // The session's chat: its input line and the last lines said (team lines in the team colour);
    // OK sends the line, to the own team only while TeamOnly is checked; Close closes it.
    static MultiplayerSessionChatScreenKeyboard SessionChat(GameObject parent)
    {
        // Over the lobby, the waiting screen, the HUD and Battleships, above their buttons.
        GameObject go = Child(parent, "SessionChat");
        go.transform.localPosition = new Vector3(0, 3.6f, -2);
        MUI_InputText input = Field(go, "Input");
        var chatLines = new TextMesh[8];
        for (int i = 0; i < chatLines.Length; i++)
        {
            chatLines[i] = MatchText(go, "Line" + i);
            chatLines[i].transform.localPosition = new Vector3(0, 4 - i * 0.5f, 0);
        }
        CloudSave_Checkbox teamOnly = MatchCheckbox(go, "TeamOnly", null, null);
        GameObject ok = Button(go, "OK", go, "CloseKeyboard");
        GameObject close = Button(go, "Close", go, "CancelKeyboard");
        var keyboard = HiddenScreen<MultiplayerSessionChatScreenKeyboard>(go);
        keyboard.inputText = input;
        keyboard.okButton = ok;
        keyboard.cancelButton = close;
        keyboard.chatLines = chatLines;
        keyboard.textColorTeam = Color.green;
        keyboard.teamOnly = teamOnly;
        return keyboard;
    }

    static MultiplayerManualLaunchSessionScreen MatchLobby(GameObject parent, MultiplayerSession session)
    {
        GameObject go = Child(parent, "ManualLaunchSessionScreen");
        go.SetActive(false);
        var lobby = go.AddComponent<MultiplayerManualLaunchSessionScreen>();
        lobby.session = session;
        lobby.playersTexts = new TextMesh[lobbyLines];
        lobby.playersShipsTexts = new TextMesh[lobbyLines];
        lobby.playersPingTexts = new TextMesh[lobbyLines];
        lobby.playersTeamAButtons = new GameObject[lobbyLines];
        lobby.playersTeamBButtons = new GameObject[lobbyLines];
        lobby.playersKillButtons = new GameObject[lobbyLines];
        for (int i = 0; i < lobbyLines; i++)
        {
            GameObject line = Child(go, "Line" + i);
            line.transform.localPosition = new Vector3(0, 2 - i, 0);
            lobby.playersTexts[i] = Text(line, "Name");
            MatchBlink(lobby.playersTexts[i].gameObject);
            lobby.playersShipsTexts[i] = Text(line, "Ships");
            lobby.playersPingTexts[i] = Text(line, "Ping");
            lobby.playersTeamAButtons[i] = MatchTeamButton(line, "TeamA", go, "OnClickTeamA", i);
            lobby.playersTeamBButtons[i] = MatchTeamButton(line, "TeamB", go, "OnClickTeamB", i);
            lobby.playersKillButtons[i] = Button(line, "Kill", go, "OnClickKill", i);
        }
        lobby.startButton = Button(go, "Start", go, "OnStart");
        lobby.startButton.transform.localPosition = new Vector3(-7.8f, -3.6f, 0);
        lobby.readyCheckbox = MatchCheckbox(go, "Ready", go, "OnReady");
        MatchBlink(lobby.readyCheckbox.gameObject);
        lobby.buttonScrollPrev = Button(go, "ScrollPrev", go, "OnScrollPrev");
        lobby.buttonScrollNext = Button(go, "ScrollNext", go, "OnScrollNext");
        lobby.gameInfoText = MatchText(go, "GameInfo");
        lobby.gameInfo2Text = MatchText(go, "GameInfo2");
        lobby.showChatButtonItems = new[] { Quad(Button(go, "Chat", go, "OnShowSessionChat"), "Icon").gameObject };
        Button(go, "Back", go, "OnBack");
        lobby.shopButton = Button(go, "CargoShop", go, "OnSelectCargoShop");

        lobby.killPlayerConfirmWindow = Child(go, "RemovePlayer");
        lobby.killPlayerConfirmWindow.transform.localPosition = new Vector3(4.8f, 0, -1);
        lobby.killPlayerConfirmText = MatchText(lobby.killPlayerConfirmWindow, "Text");
        lobby.killPlayerBanCheckBox = MatchCheckbox(lobby.killPlayerConfirmWindow, "Ban", null, null);
        Button(lobby.killPlayerConfirmWindow, "Yes", go, "OnConfirmKillPlayer");
        lobby.killPlayerConfirmWindow.SetActive(false);
        return lobby;
    }

    static MultiplayerWaitForQuickStartScreen MatchWaitScreen(GameObject parent, MultiplayerSession session)
    {
        GameObject go = Child(parent, "WaitForQuickStartScreen");
        go.SetActive(false);
        var wait = go.AddComponent<MultiplayerWaitForQuickStartScreen>();
        wait.session = session;
        wait.textSession = Text(go, "Session");
        wait.textTips = Text(go, "Tips");
        wait.gameInfoText = MatchText(go, "GameInfo");
        // One button per session the master lists (MultiplayerConfig.getMaxSessionsFromMaster); the
        // screen gives each its session id (MUI_SetParam).
        wait.sessionsButtonsTexts = new TextMesh[3];
        for (int i = 0; i < wait.sessionsButtonsTexts.Length; i++)
        {
            GameObject button = Button(go, "OtherSession" + i, go, "OnJoinOtherSession", 0);
            button.transform.localPosition = new Vector3(0, -1 - i, 0);
            wait.sessionsButtonsTexts[i] = Text(button, "Label");
        }
        wait.showChatButtonItems = new[] { Quad(Button(go, "Chat", go, "OnShowSessionChat"), "Icon").gameObject };
        Button(go, "Back", go, "OnBack");
        return wait;
    }

    // A team button: it shows the player's team, greys out where it may not be used (SetEnabled)
    // and blinks when the teams do not allow the start.
    static GameObject MatchTeamButton(GameObject parent, string name, GameObject target, string function, int line)
    {
        GameObject go = Button(parent, name, target, function, line);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<MUI_click_Effect>();
        MatchBlink(go);
        return go;
    }

    // The kit's blink (StartBlinkTime), without the pulse.
    static void MatchBlink(GameObject go)
    {
        go.AddComponent<MUI_effect_Pulse>().startPulsing = false;
    }

    // A checkbox of the cloud screens' kind: its click flips it and calls the function with its state.
    static CloudSave_Checkbox MatchCheckbox(GameObject parent, string name, GameObject target, string function)
    {
        GameObject go = Box(Quad(parent, name).gameObject);
        var box = go.AddComponent<CloudSave_Checkbox>();
        box.objectToCall = target;
        box.functionToCall = function;
        box.materialOff = new Material(Shader.Find("Unlit/Transparent"));
        return box;
    }

    // A text that lays itself out when told (TextChanged).
    static TextMesh MatchText(GameObject parent, string name)
    {
        TextMesh text = Text(parent, name);
        text.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 20f;
        return text;
    }

    // ---- the game scene ----

    /// <summary>
    /// The multiplayer parts of the game scene: the mission interface's time limit, racing lines,
    /// session chat and Battleships window (beside the interface), and the map's markers and racing
    /// track.
    /// </summary>
    public static void MultiplayerMatch(Mission_UI ui, ShipControl sc)
    {
        ui.timeLimitText = Text(ui.gameObject, "TimeLimit");
        ui.racingInfoText = Text(ui.gameObject, "RacingInfo");
        ui.racingScore = Child(ui.gameObject, "RacingScore");
        ui.racingScoreTitle = Text(ui.racingScore, "Title");
        ui.racingScoreText = MatchText(ui.racingScore, "Text");
        // The chat opens from its button (ShipControl's chat key clicks it) and from Battleships'
        // chat button (MUI_DialogWindow.ShowButton); it holds the game's keys while open.
        GameObject chat = Child(ui.gameObject, "Chat");
        MultiplayerSessionChatScreenKeyboard keyboard = SessionChat(chat);
        keyboard.gameObject.AddComponent<LockGameInput>();
        chat.AddComponent<MUI_DialogWindow>().button = new[] { keyboard.gameObject };
        sc.showKeyboardInputButton = Button(chat, "Open", chat, "ShowButton", 0);
        sc.showKeyboardInputButton.transform.localPosition = new Vector3(8.3f, -4.5f, 0);
        ui.windowMultiBattleships = MatchBattleshipsWindow(ui.transform.parent ? ui.transform.parent.gameObject : ui.gameObject, chat);
        MatchMap();
    }

    // The markers of the multiplayer sea. Fleets start on two sides facing each other, the
    // computer ships to the north; reefs and pickups lie between them. The track is a loop of four
    // gates around the middle, passed anticlockwise (seen from above): going east at z -500, north
    // at x 500, west at z 500, south at x -500.
    static GameObject MatchMap()
    {
        var map = new GameObject("MultiplayerMap");
        GameObject starts = Child(map, "Starts");
        for (int i = 0; i < Party.netPlayers.Length; i++)
        {
            MatchMarker(starts, "Start_" + Party.netPlayers[i], "Start_netPlayer", new Vector3(i % 2 == 0 ? -600 : 600, 0, -400 + (i / 2) * 200));
        }
        for (int i = 0; i < 5; i++)
        {
            MatchMarker(map, "Start_Enemy" + i, "Start_Enemy", new Vector3(-400 + i * 200, 0, 900));
        }
        for (int i = 0; i < 8; i++)
        {
            MatchMarker(map, "ColReef" + i, "ColReef", new Vector3(-300 + (i % 4) * 200, 0, i < 4 ? -150 : 150));
        }
        for (int i = 0; i < 20; i++)
        {
            MatchMarker(map, "Racing_pickup" + i, "Racing_pickup", new Vector3(-450 + (i % 10) * 100, 0, i < 10 ? -250 : 250));
        }

        GameObject track = Child(map, "MultiplayerRacingData");
        var data = track.AddComponent<MultiplayerRacingData>();
        // Gate from A (the object) to B (its child); it counts crossed the way of Cross(up, B - A).
        Vector3[,] gates = {
            { new Vector3(0, 0, -700), new Vector3(0, 0, -300) },
            { new Vector3(700, 0, 0), new Vector3(300, 0, 0) },
            { new Vector3(0, 0, 700), new Vector3(0, 0, 300) },
            { new Vector3(-700, 0, 0), new Vector3(-300, 0, 0) },
        };
        data.checkpoints = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            data.checkpoints[i] = Child(track, "Checkpoint" + i);
            data.checkpoints[i].transform.position = gates[i, 0];
            Child(data.checkpoints[i], "B").transform.position = gates[i, 1];
        }
        return map;
    }

    static GameObject MatchMarker(GameObject parent, string name, string tag, Vector3 position)
    {
        GameObject go = Child(parent, name);
        go.tag = tag;
        go.transform.position = position;
        return go;
    }

    // The Battleships window: two boards side by side (or one at a time, the one-board mode), each
    // a 10x10 unit quad on the kit's layer that takes the pointer (DownExt, DragExt, UpExt); the
    // board's grid lines, ship, hit and miss templates; the sunk enemy ships' places; status lines,
    // timers and buttons. It lies left of the HUD's wheel and sails, its buttons in a row below.
    static GameObject MatchBattleshipsWindow(GameObject parent, GameObject chat)
    {
        GameObject go = Child(parent, "BattleshipsWindow");
        go.transform.localPosition = new Vector3(0, 0, -1);
        go.SetActive(false);
        var w = go.AddComponent<BattleshipsWindow>();
        w.mode2Boards = Child(go, "Mode2Boards");
        w.mode1Board = Child(go, "Mode1Board");
        w.pos1BoardMode = Child(w.mode1Board, "BoardPos");
        w.pos1BoardMode.transform.localPosition = new Vector3(-2, 0.6f, 0);
        w.pos1BoardMode.transform.localScale = new Vector3(4.5f, 4.5f, 1);
        w.posBoardEnemy = Quad(w.mode2Boards, "BoardEnemyPos").gameObject;
        w.posBoardEnemy.transform.localPosition = new Vector3(0.3f, 0.5f, 0);
        w.boardPlayer = MatchBoard(w.mode2Boards);

        w.buttonRandom2 = Button(w.mode2Boards, "Random", go, "OnClickRandom");
        w.buttonRandom2.transform.localPosition = new Vector3(-7.8f, -2.2f, 0);
        w.buttonReady2 = Button(w.mode2Boards, "Ready", go, "OnClickReady");
        w.buttonRandom1 = Button(w.mode1Board, "Random", go, "OnClickRandom");
        w.buttonRandom1.transform.localPosition = new Vector3(-7.8f, -2.2f, 0);
        w.buttonReady1 = Button(w.mode1Board, "Ready", go, "OnClickReady");
        Button(w.mode2Boards, "OneBoard", go, "OnSwitchTo1BoardMode");
        Button(w.mode1Board, "TwoBoards", go, "OnSwitchTo2BoardsMode");

        w.enemyLabel = MatchText(go, "EnemyName");
        w.statusPlayer = MatchText(go, "PlayerStatus");
        w.statusEnemy = MatchText(go, "EnemyStatus");
        w.statusText = MatchText(go, "Status");
        w.statusColorError = Color.red;
        w.timerText2 = Text(w.mode2Boards, "Timer");
        w.timerText1 = Text(w.mode1Board, "Timer");
        // The chat button (ShipControl clicks it on its shortcut).
        w.chatButton = Button(go, "Chat", chat, "ShowButton", 0);
        w.chatButton.transform.localPosition = new Vector3(-4.2f, -2.2f, 0);
        w.chatButton.AddComponent<MUI_click_Effect>();

        w.sunkEnemyShipsInfo2 = Child(w.mode2Boards, "SunkEnemyShips");
        w.sunkEnemyShipsInfo1 = Child(w.mode1Board, "SunkEnemyShips");
        w.sunkEnemyShips2 = new GameObject[10];
        w.sunkEnemyShips1 = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            w.sunkEnemyShips2[i] = Child(w.sunkEnemyShipsInfo2, "Place" + i);
            w.sunkEnemyShips1[i] = Child(w.sunkEnemyShipsInfo1, "Place" + i);
        }
        w.audioShoot = Child(go, "Shoot").AddComponent<AudioSource>();
        w.audioMiss = Child(go, "Miss").AddComponent<AudioSource>();
        w.audioHit = Child(go, "Hit").AddComponent<AudioSource>();
        w.audioHitSunk = Child(go, "HitSunk").AddComponent<AudioSource>();
        return go;
    }

    static BattleshipsBoard MatchBoard(GameObject parent)
    {
        Renderer quad = Quad(parent, "BoardPlayer");
        GameObject go = quad.gameObject;
        go.layer = 5;
        go.transform.localPosition = new Vector3(-4.2f, 0.5f, 0);
        go.transform.localScale = new Vector3(4, 4, 1);
        go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.01f);
        var b = go.AddComponent<BattleshipsBoard>();
        b.linePrefab = MatchBoardLine(go, "Line");
        b.linePrefabPC = MatchBoardLine(go, "LinePC");
        b.linePrefabEnemy = MatchBoardLine(go, "LineEnemy");
        b.linePrefabEnemyPC = MatchBoardLine(go, "LineEnemyPC");
        b.mast4Prefab = MatchBoardMast(go, "Mast4");
        b.mast4SunkPrefab = MatchBoardMast(go, "Mast4Sunk");
        b.mast3Prefab = MatchBoardMast(go, "Mast3");
        b.mast3SunkPrefab = MatchBoardMast(go, "Mast3Sunk");
        b.mast2Prefab = MatchBoardMast(go, "Mast2");
        b.mast2SunkPrefab = MatchBoardMast(go, "Mast2Sunk");
        b.mast1Prefab = MatchBoardMast(go, "Mast1");
        b.mast1SunkPrefab = MatchBoardMast(go, "Mast1Sunk");
        b.mastBadPosColor = Color.red;
        b.hitPrefab = MatchBoardMast(go, "Hit");
        b.missPrefab = MatchBoardMast(go, "Miss");
        b.letters = new TextMesh[10];
        b.digits = new TextMesh[10];
        for (int i = 0; i < 10; i++)
        {
            b.letters[i] = Text(go, "Letter" + i);
            b.letters[i].text = ((char)('A' + i)).ToString();
            b.digits[i] = Text(go, "Digit" + i);
            b.digits[i].text = (i + 1).ToString();
        }
        return b;
    }

    static GameObject MatchBoardLine(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<LineRenderer>();
        return go;
    }

    // A marker template of the board, a quad that scales in when it appears.
    static GameObject MatchBoardMast(GameObject parent, string name)
    {
        GameObject go = Quad(parent, name).gameObject;
        go.transform.localPosition = new Vector3(0, 0, -0.01f);
        go.transform.localScale = new Vector3(0.1f, 0.1f, 1);
        go.AddComponent<BattleshipsScaleAnim>();
        return go;
    }
}
