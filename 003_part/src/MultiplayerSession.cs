using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using EvvoVo;

/// <summary>
/// The multiplayer menu's scene object. Its screens are children that point back to it (their
/// `session`); it shows one screen at a time (UIState), the menu's message boxes (in turn, each
/// answered by its buttons) and its info box (a waiting notice). It keeps the game config of the
/// game being started or played, finds or offers the network session for it (quick start: join a
/// fitting session of the master list, else offer one; manual: offer a session with a lobby) and
/// makes the MultiplayerGame once the session is formed. It also holds the checks of names, clan
/// tags, links and chat lines (the bad words of GameConfig MultiplayerBadWord) and the session
/// tiers of ships.
/// </summary>
[System.Serializable]
public class MultiplayerSession : MonoBehaviour
{
	// ---- screens (children) ----
	public GameObject startScreen;
	/// <summary>
	/// Where the player chooses the game and the ship; it starts it with StartGame.
	/// </summary>
	public GameObject startGameScreen;
	public MultiplayerSettingsScreen settingsScreen;
	public MultiplayerGameRulesScreen gameRulesScreen;
	public MultiplayerGlobalChat globalChat;
	public MultiplayerInfoScreen infoScreen;
	public MultiplayerWaitForQuickStartScreen waitForQuickStartScreen;
	public MultiplayerManualLaunchSessionScreen manualLaunchSessionScreen;
	public MultiplayerClanSetupScreen clanSetupScreen;
	public MultiplayerClanMainScreen clanMainScreen;
	public MultiplayerClanMembersScreen clanMembersScreen;
	public MultiplayerClanRulesScreen clanRulesScreen;
	public MultiplayerClanInviteScreen clanInviteScreen;
	/// <summary>
	/// Opened over the lobby or the waiting screen; it closes itself.
	/// </summary>
	public GameObject sessionChatScreen;
	/// <summary>
	/// The lobby's shop for the ships' cargo; shown in place of the lobby.
	/// </summary>
	public GameObject cargoShopScreen;

	// ---- message box: its buttons send OnMessageBoxAnswer with 1 (OK, Yes, Close) or 0 (Cancel, No) ----
	public GameObject messageBox;
	public TextMesh messageText;
	public GameObject buttonOK;
	public GameObject buttonCancel;
	public GameObject buttonYes;
	public GameObject buttonNo;
	public GameObject buttonClose;

	// ---- info box ----
	public GameObject infoBox;
	public TextMesh infoBoxText;

	protected class Box
	{
		public string text;
		public MultiMessageBoxButtons buttons;
		public Action<bool> callback;
	}

	protected UIState uiState = UIState.startScreen;
	protected MultiSessionState sessionState = MultiSessionState.nothing;
	protected MultiplayerGameConfig gameConfig;
	protected bool quickStart;
	protected NetSession netSession;
	protected List<NetHostInfo> listHostsFromMaster;
	/// <summary>
	/// A session of the master list to join once the player has chosen a ship for it, or -1.
	/// </summary>
	protected int joinHostUID = -1;
	protected List<Box> boxes = new List<Box>();
	protected int lastInfoBoxId = -1;
	protected int shownInfoBoxId = -1;

	protected static string[] badWords;

	// ---- start ----

	public virtual void Awake()
	{
		// The player's game (ships, gold, items, ban list) is loaded as in every game scene.
		Player.Init();
		if (!ZENMERONet.Instance)
		{
			MultiplayerConfig.StartupIninitialize();
			MultiplayerConfig.SetupEvvoVoConfig();
		}
		if (messageBox) messageBox.SetActive(false);
		if (infoBox) infoBox.SetActive(false);
	}

	/// <summary>
	/// Multiplayer needs the cloud account; a player without a name chooses one first.
	/// </summary>
	public virtual void Start()
	{
		if (!CloudSave_UserSession.IsLoggedIn())
			ShowInfo(UIState.failedInfo, Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer"));
		else if (!HasValidPlayerName())
			ShowScreen(UIState.settingsScreen);
		else
			ShowScreen(UIState.startScreen);
	}

	protected virtual bool HasValidPlayerName()
	{
		string name = CloudSave_UserSession.logged_player_name;
		return name.Length > 0 && name.IndexOf(MultiplayerConfig.clanTagMarkBeg) < 0 && name.IndexOf(MultiplayerConfig.clanTagMarkEnd) < 0;
	}

	// ---- screens ----

	protected virtual GameObject GetScreen(UIState state)
	{
		Component c = null;
		switch (state)
		{
		case UIState.startScreen: return startScreen;
		case UIState.startGameScreen: return startGameScreen;
		case UIState.settingsScreen: c = settingsScreen; break;
		case UIState.gameRulesScreen: c = gameRulesScreen; break;
		case UIState.globalChat: c = globalChat; break;
		case UIState.waitForQuickStartScreen: c = waitForQuickStartScreen; break;
		case UIState.manualLaunchSessionScreen: c = manualLaunchSessionScreen; break;
		case UIState.clanSetupScreen: c = clanSetupScreen; break;
		case UIState.clanMainScreen: c = clanMainScreen; break;
		case UIState.clanMembersScreen: c = clanMembersScreen; break;
		case UIState.clanRulesScreen: c = clanRulesScreen; break;
		case UIState.clanInviteScreen: c = clanInviteScreen; break;
		}
		return c ? c.gameObject : null;
	}

	protected virtual void HideScreens()
	{
		foreach (UIState state in Enum.GetValues(typeof(UIState)))
		{
			GameObject screen = GetScreen(state);
			if (screen) screen.SetActive(false);
		}
		if (infoScreen) infoScreen.gameObject.SetActive(false);
		if (sessionChatScreen) sessionChatScreen.SetActive(false);
		if (cargoShopScreen) cargoShopScreen.SetActive(false);
	}

	/// <summary>
	/// Shows only that screen; a screen shown again starts anew (OnDisable, OnEnable).
	/// </summary>
	public virtual void ShowScreen(UIState state)
	{
		HideScreens();
		uiState = state;
		GameObject screen = GetScreen(state);
		if (screen) screen.SetActive(true);
	}

	/// <summary>
	/// The info screen with a text, in one of the info states (failedInfo, infoChangePlayerName, ...).
	/// </summary>
	public virtual void ShowInfo(UIState state, string text)
	{
		HideScreens();
		uiState = state;
		if (infoScreen) infoScreen.Show(text);
	}

	public virtual void OnBackToStartScreen()
	{
		joinHostUID = -1;
		ShowScreen(UIState.startScreen);
	}

	public virtual void OnShowSettingsScreen() { ShowScreen(UIState.settingsScreen); }

	public virtual void OnShowGameRulesScreen() { ShowScreen(UIState.gameRulesScreen); }

	public virtual void OnShowStartGameScreen() { ShowScreen(UIState.startGameScreen); }

	public virtual void OnShowGlobalChat()
	{
		ShowScreen(UIState.globalChat);
		StartCoroutine(OpenGlobalChat());
	}

	/// <summary>
	/// One frame later, so the chat screen has run its Start (it takes its room there).
	/// </summary>
	protected virtual IEnumerator OpenGlobalChat()
	{
		yield return null;
		if (globalChat && uiState == UIState.globalChat) globalChat.OpenChat();
	}

	public virtual void OnBackFromGlobalChat() { ShowScreen(UIState.startScreen); }

	/// <summary>
	/// Back from an info: a rejected name goes back to the settings; without the cloud account
	/// the menu is left.
	/// </summary>
	public virtual void OnBackFromInfoScreen()
	{
		if (!CloudSave_UserSession.IsLoggedIn())
			OnExitMultiplayer();
		else if (uiState == UIState.infoChangePlayerName || !HasValidPlayerName())
			ShowScreen(UIState.settingsScreen);
		else
			ShowScreen(UIState.startScreen);
	}

	public virtual void ShowInfoPlayerNameMessage(string msg)
	{
		ShowInfo(UIState.infoChangePlayerName, msg);
	}

	/// <summary>
	/// Without a valid name there is no multiplayer: the menu is left.
	/// </summary>
	public virtual void OnBackFromSettingsNoPlayerName()
	{
		OnExitMultiplayer();
	}

	/// <summary>
	/// Leaves the multiplayer menu (and any session) for the player's game.
	/// </summary>
	public virtual void OnExitMultiplayer()
	{
		LeaveSession();
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, true);
	}

	// ---- clans ----

	/// <summary>
	/// The player's clan; without one, founding a clan, which needs the clan leader item below
	/// the free level.
	/// </summary>
	public virtual void OnShowClanScreen()
	{
		if (CloudSave_UserSession.logged_clan_id != 0)
			ShowClanMainScreen(CloudSave_UserSession.logged_clan_id, null, UIState.startScreen);
		else if (!Player.special.HasPremiumClanLeader() && Player.GetLevel() < MultiplayerConfig.freeCreateClanExpLevel)
			ShowMessageBox(Trl.GetFormat("tNetClanCreateNeedsClanLeaderFormat", MultiplayerConfig.freeCreateClanExpLevel.ToString()), MultiMessageBoxButtons.Close, null);
		else
			OnShowSetupClanScreen();
	}

	public virtual void OnShowSetupClanScreen() { ShowScreen(UIState.clanSetupScreen); }

	public virtual void OnShowClanRulesScreen() { ShowScreen(UIState.clanRulesScreen); }

	/// <summary>
	/// The clan of clanId (clanInfo null: fetched by the screen); back goes to backToScreen.
	/// </summary>
	public virtual void ShowClanMainScreen(uint clanId, ClanInfo clanInfo, UIState backToScreen)
	{
		clanMainScreen.Init(clanId, clanInfo, backToScreen);
		ShowScreen(UIState.clanMainScreen);
	}

	public virtual void OnBackFromClanMainScreen(UIState backToScreen) { ShowScreen(backToScreen); }

	public virtual void ShowClanMembersListScreen(ClanInfo clanInfo, UIState backToScreen)
	{
		clanMembersScreen.Init(clanInfo, backToScreen);
		ShowScreen(UIState.clanMembersScreen);
	}

	public virtual void ShowInviteToClanScreen(UIState backToScreen)
	{
		clanInviteScreen.Init(backToScreen);
		ShowScreen(UIState.clanInviteScreen);
	}

	/// <summary>
	/// The members screen keeps its clan from before, so it is simply shown again.
	/// </summary>
	public virtual void OnBackFromClanInviteScreen(UIState backToScreen) { ShowScreen(backToScreen); }

	// ---- message and info boxes ----

	/// <summary>
	/// Shows a message with its buttons; boxes wait in turn. callback (may be null) gets true for
	/// OK, Yes and Close, false for Cancel and No.
	/// </summary>
	public virtual void ShowMessageBox(string text, MultiMessageBoxButtons buttons, Action<bool> callback)
	{
		Box box = new Box();
		box.text = text;
		box.buttons = buttons;
		box.callback = callback;
		boxes.Add(box);
		if (boxes.Count == 1) ShowBox();
	}

	protected virtual void ShowBox()
	{
		Box box = boxes[0];
		messageText.text = box.text;
		messageText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		if (buttonOK) buttonOK.SetActive(box.buttons == MultiMessageBoxButtons.OK || box.buttons == MultiMessageBoxButtons.OK_Cancel);
		if (buttonCancel) buttonCancel.SetActive(box.buttons == MultiMessageBoxButtons.OK_Cancel);
		if (buttonYes) buttonYes.SetActive(box.buttons == MultiMessageBoxButtons.Yes_No);
		if (buttonNo) buttonNo.SetActive(box.buttons == MultiMessageBoxButtons.Yes_No);
		if (buttonClose) buttonClose.SetActive(box.buttons == MultiMessageBoxButtons.Close);
		messageBox.SetActive(true);
	}

	public virtual void OnMessageBoxAnswer(int yes)
	{
		if (boxes.Count == 0) return;
		Box box = boxes[0];
		boxes.RemoveAt(0);
		if (boxes.Count > 0) ShowBox();
		else messageBox.SetActive(false);
		if (box.callback != null) box.callback(yes != 0);
	}

	/// <summary>
	/// Shows the waiting notice; the id it gives hides it (HideInfoBox), unless a later notice
	/// took its place.
	/// </summary>
	public virtual int ShowInfoBox(string text)
	{
		lastInfoBoxId++;
		shownInfoBoxId = lastInfoBoxId;
		infoBoxText.text = text;
		infoBoxText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		infoBox.SetActive(true);
		return shownInfoBoxId;
	}

	public virtual void HideInfoBox(int id)
	{
		if (id < 0 || id != shownInfoBoxId) return;
		shownInfoBoxId = -1;
		if (infoBox) infoBox.SetActive(false);
	}

	// ---- checks ----

	protected static string[] GetBadWords()
	{
		if (badWords == null)
		{
			List<string> words = new List<string>();
			foreach (string w in GameConfig.GetConfigValues("MultiplayerBadWord"))
				if (w.Trim().Length > 0) words.Add(w.Trim().ToLowerInvariant());
			badWords = words.ToArray();
		}
		return badWords;
	}

	protected static bool HasBadWord(string text)
	{
		string lower = text.ToLowerInvariant();
		foreach (string w in GetBadWords())
			if (lower.IndexOf(w, StringComparison.Ordinal) >= 0) return true;
		return false;
	}

	/// <summary>
	/// The chat line with every bad word covered by '*'s.
	/// </summary>
	public static string FilterBadWordChat(string text)
	{
		StringBuilder sb = new StringBuilder(text);
		string lower = text.ToLowerInvariant();
		foreach (string w in GetBadWords())
			for (int i = lower.IndexOf(w, StringComparison.Ordinal); i >= 0; i = lower.IndexOf(w, i + w.Length, StringComparison.Ordinal))
				for (int j = 0; j < w.Length; j++) sb[i + j] = '*';
		return sb.ToString();
	}

	/// <summary>
	/// False when the name holds a bad word.
	/// </summary>
	public static bool FilterBadWordPlayerName(string name) { return !HasBadWord(name); }

	public static bool FilterBadWordClanTag(string tag) { return !HasBadWord(tag); }

	public static bool FilterBadWordClanWWW(string link) { return !HasBadWord(link); }

	// ---- tiers ----

	/// <summary>
	/// Civil and merchant ships are shown with their own label.
	/// </summary>
	public static bool IsCivilTier(int typeId)
	{
		eShipPurpose purpose = ShipData.Get(typeId).purpose;
		return purpose == eShipPurpose.civil || purpose == eShipPurpose.cargo;
	}

	/// <summary>
	/// The tier by which sessions are matched: the ship type's tier.
	/// </summary>
	public static int GetSessionTier(int typeId)
	{
		return ShipData.GetTierFromTypeID(typeId);
	}

	// ---- game config and session params ----

	public virtual MultiplayerGameConfig GetGameConfig() { return gameConfig; }

	public virtual MultiSessionState GetCurrentSessionState() { return sessionState; }

	/// <summary>
	/// The sessions the master listed for the last search (null before one, or when it failed).
	/// </summary>
	public virtual List<NetHostInfo> GetListHostsFromMaster() { return listHostsFromMaster; }

	public virtual NetSession GetNetSession() { return netSession; }

	/// <summary>
	/// The config as a session publishes it (custom param 1): "k=v,k=v" with the host's ship type.
	/// </summary>
	public static string GetSessionConfigCustomParam(MultiplayerGameConfig config)
	{
		return "ship=" + (config.localPlayerShip != null ? config.localPlayerShip.id : 0)
			+ ",map=" + config.map + ",hour=" + config.hour + ",storm=" + (config.allowStorm ? 1 : 0)
			+ ",players=" + config.playersCount + ",type=" + (int)config.gameType + ",lan=" + (config.onlyLANSession ? 1 : 0)
			+ ",reserved=" + (config.reservedGame ? 1 : 0) + ",time=" + config.timeLimit + ",clans=" + (config.clansOnlyGame ? 1 : 0)
			+ ",mortars=" + (config.useMortars ? 1 : 0) + ",speed2x=" + (config.speed2x ? 1 : 0)
			+ ",laps=" + config.racingLaps + ",drops=" + (config.racingAmmoDrops ? 1 : 0);
	}

	/// <summary>
	/// The config of a published session; its ship is the host's ship type (no uid).
	/// </summary>
	public static MultiplayerGameConfig GetSessionConfigFromCustomParams(string param)
	{
		Dictionary<string, string> v = CloudSave_Utils.ParseKeysAssignedValues(param ?? string.Empty, ',');
		MultiplayerGameConfig config = new MultiplayerGameConfig();
		config.localPlayerShip = new MultiplayerShipInfo();
		config.localPlayerShip.id = ParamInt(v, "ship", 0);
		config.map = ParamInt(v, "map", 0);
		config.hour = ParamInt(v, "hour", 12);
		config.allowStorm = ParamInt(v, "storm", 0) != 0;
		config.playersCount = ParamInt(v, "players", MultiplayerConfig.defaultPlayersCount);
		config.gameType = (eMultiGameType)ParamInt(v, "type", (int)MultiplayerConfig.defaultGameType);
		config.onlyLANSession = ParamInt(v, "lan", 0) != 0;
		config.reservedGame = ParamInt(v, "reserved", 0) != 0;
		config.timeLimit = ParamInt(v, "time", 0);
		config.clansOnlyGame = ParamInt(v, "clans", 0) != 0;
		config.useMortars = ParamInt(v, "mortars", 0) != 0;
		config.speed2x = ParamInt(v, "speed2x", 0) != 0;
		config.racingLaps = ParamInt(v, "laps", 0);
		config.racingAmmoDrops = ParamInt(v, "drops", 0) != 0;
		return config;
	}

	protected static int ParamInt(Dictionary<string, string> v, string key, int defaultValue)
	{
		string s;
		int i;
		return v.TryGetValue(key, out s) && int.TryParse(s, out i) ? i : defaultValue;
	}

	/// <summary>
	/// The player's banned account ids as a session publishes them (custom param 3): "id;id",
	/// the newest MultiplayerConfig.maxBannedPlayersSendToMaster of them.
	/// </summary>
	public static string GetBannedPlayersCustomParamsList()
	{
		uint[] ids = Player.netBannedPlayersIDs;
		StringBuilder sb = new StringBuilder();
		for (int i = Mathf.Max(0, ids.Length - MultiplayerConfig.maxBannedPlayersSendToMaster); i < ids.Length; i++)
		{
			if (sb.Length > 0) sb.Append(';');
			sb.Append(ids[i]);
		}
		return sb.ToString();
	}

	// ---- network and sessions ----

	/// <summary>
	/// The network object of the game (ZENMERONet), made once and kept.
	/// </summary>
	public virtual void CreateNetworking()
	{
		if (ZENMERONet.Instance) return;
		EvvoVoInitialize.Initialize();
		new GameObject("ZENMERONet").AddComponent<ZENMERONet>();
	}

	/// <summary>
	/// Starts the game the player chose (the start-game screen): quick start joins a fitting
	/// session of the master list or offers one and waits for players; otherwise a session is
	/// offered with a lobby. After JoinSessionAndSelectShip, the chosen session is joined.
	/// </summary>
	public virtual void StartGame(MultiplayerGameConfig config, bool quick)
	{
		LeaveSession();
		gameConfig = new MultiplayerGameConfig();
		gameConfig.Copy(config);
		if (gameConfig.localPlayerShip == null) gameConfig.localPlayerShip = new MultiplayerShipInfo();
		gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
		gameConfig.localPlayerClanId = CloudSave_UserSession.logged_clan_id;
		gameConfig.localPlayerClanTag = CloudSave_UserSession.logged_clan_tag;
		quickStart = quick;
		CreateNetworking();

		NetHostInfo host = FindHost(joinHostUID);
		joinHostUID = -1;
		if (host != null)
		{
			JoinHost(host);
			return;
		}
		if (!quickStart)
		{
			CreateOwnSession();
			return;
		}
		sessionState = MultiSessionState.waitingForSessionsListFromMaster;
		ShowScreen(UIState.waitForQuickStartScreen);
		ZENMERONet.Instance.RequestHostsFromMaster(MultiplayerConfig.getMaxSessionsFromMaster, OnHostsFromMaster);
	}

	protected virtual NetHostInfo FindHost(int uid)
	{
		if (listHostsFromMaster == null || uid < 0) return null;
		foreach (NetHostInfo host in listHostsFromMaster)
			if (host.localUID == uid) return host;
		return null;
	}

	/// <summary>
	/// Quick start: the first listed session of the same game type, open to all, that has not
	/// banned the player and whose ships' tier fits is joined; with none, the player offers one.
	/// </summary>
	public virtual void OnHostsFromMaster(List<NetHostInfo> hosts)
	{
		if (sessionState != MultiSessionState.waitingForSessionsListFromMaster) return;
		listHostsFromMaster = hosts;
		if (hosts == null)
		{
			sessionState = MultiSessionState.nothing;
			ShowInfo(UIState.failedInfo, Trl.Get("tNetMasterServerNotAvailable"));
			return;
		}
		foreach (NetHostInfo host in hosts)
		{
			if (host.customParams.Length < 2) continue;
			MultiplayerGameConfig config = GetSessionConfigFromCustomParams(host.customParams[1]);
			if (config.gameType != gameConfig.gameType || config.reservedGame) continue;
			if (host.customParams.Length > 3 && Array.IndexOf(host.customParams[3].Split(';'), CloudSave_UserSession.logged_account_id.ToString()) >= 0) continue;
			if (Mathf.Abs(GetSessionTier(config.localPlayerShip.id) - GetSessionTier(gameConfig.localPlayerShip.id)) > MultiplayerConfig.GetAllowedTiersDifference(config.gameType)) continue;
			JoinHost(host);
			return;
		}
		CreateOwnSession();
	}

	protected virtual void CreateOwnSession()
	{
		string[] customParams = new string[4];
		customParams[0] = MultiplayerConfig.AddClanToName(gameConfig.localPlayerName, gameConfig.localPlayerClanTag);
		customParams[1] = GetSessionConfigCustomParam(gameConfig);
		customParams[2] = string.Empty;
		customParams[3] = GetBannedPlayersCustomParamsList();
		sessionState = MultiSessionState.creatingSession;
		if (!quickStart) ShowInfoBox(Trl.Get("tNetCreatingSessionInfo"));
		netSession = ZENMERONet.Instance.CreateSession(gameConfig.playersCount, customParams);
		netSession.onConnected = OnNetConnected;
		netSession.onFailed = OnNetFailed;
	}

	protected virtual void JoinHost(NetHostInfo host)
	{
		MultiplayerGameConfig config = GetSessionConfigFromCustomParams(host.customParams.Length > 1 ? host.customParams[1] : string.Empty);
		config.localPlayerShip = gameConfig.localPlayerShip;
		config.localPlayerName = gameConfig.localPlayerName;
		config.localPlayerClanId = gameConfig.localPlayerClanId;
		config.localPlayerClanTag = gameConfig.localPlayerClanTag;
		gameConfig.Copy(config);
		sessionState = MultiSessionState.joiningToSession;
		if (quickStart) ShowScreen(UIState.waitForQuickStartScreen);
		else ShowInfoBox(Trl.Get("tNetJoiningSessionInfo"));
		netSession = ZENMERONet.Instance.JoinSession(host);
		netSession.onConnected = OnNetConnected;
		netSession.onFailed = OnNetFailed;
	}

	/// <summary>
	/// The session formed: the game is made and its screen shown (waiting for players, or the lobby).
	/// </summary>
	public virtual void OnNetConnected()
	{
		sessionState = netSession.IsHost() ? MultiSessionState.createdSession : MultiSessionState.joinedSession;
		HideInfoBox(shownInfoBoxId);
		MultiplayerGame.Create(this, netSession, gameConfig, quickStart);
		ShowScreen(quickStart ? UIState.waitForQuickStartScreen : UIState.manualLaunchSessionScreen);
	}

	/// <summary>
	/// Joining or offering failed. A quick start that could not join offers its own session.
	/// </summary>
	public virtual void OnNetFailed(int reason)
	{
		HideInfoBox(shownInfoBoxId);
		bool joining = sessionState == MultiSessionState.joiningToSession;
		netSession = null;
		if (ZENMERONet.Instance) ZENMERONet.Instance.LeaveSession();
		if (joining && quickStart && reason != NetSession.RefuseWrongGameVersion)
		{
			CreateOwnSession();
			return;
		}
		sessionState = MultiSessionState.nothing;
		if (reason == NetSession.RefuseWrongGameVersion)
			ShowInfo(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetInvalidGameVersionInfo"));
		else if (joining)
			ShowInfo(UIState.failedInfo, Trl.Get("tNetJoinSessionFailedInfo"));
		else
			ShowInfo(UIState.failedInfoRegisterServer, Trl.Get("tNetRegisterSessionFailedInfo"));
	}

	/// <summary>
	/// Ends the game and leaves the network session.
	/// </summary>
	protected virtual void LeaveSession()
	{
		if (MultiplayerGame.instance) MultiplayerGame.instance.EndGame();
		if (ZENMERONet.Instance) ZENMERONet.Instance.LeaveSession();
		netSession = null;
		sessionState = MultiSessionState.nothing;
	}

	/// <summary>
	/// From the waiting screen: leaves the own session for another one of the master list, with
	/// the same ship, or (selectShip) after choosing a ship for it on the start-game screen.
	/// </summary>
	public virtual void OnRestartAndJoinOtherSession(int uid, bool selectShip)
	{
		NetHostInfo host = FindHost(uid);
		if (host == null) return;
		LeaveSession();
		if (selectShip)
		{
			joinHostUID = uid;
			ShowScreen(UIState.startGameScreen);
			return;
		}
		JoinHost(host);
	}

	public virtual void JoinSessionAndSelectShip(int uid)
	{
		OnRestartAndJoinOtherSession(uid, true);
	}

	public virtual void OnBackFromWaitForQuickStartScreen()
	{
		LeaveSession();
		ShowScreen(UIState.startScreen);
	}

	public virtual void OnBackFromManualLaunchSessionScreen()
	{
		LeaveSession();
		ShowScreen(UIState.startScreen);
	}

	public virtual void OnOpenSessionChat()
	{
		if (sessionChatScreen) sessionChatScreen.SetActive(true);
	}

	/// <summary>
	/// show: the cargo shop takes the lobby's place; back in the lobby, the ships go out again
	/// with their cargo.
	/// </summary>
	public virtual void OnSelectCargoShop(bool show)
	{
		if (cargoShopScreen) cargoShopScreen.SetActive(show);
		manualLaunchSessionScreen.gameObject.SetActive(!show);
		if (!show) manualLaunchSessionScreen.OnBackFromCargoShop();
	}

	/// <summary>
	/// The cargo shop's back button: to the lobby.
	/// </summary>
	public virtual void OnBackFromCargoShopScreen() { OnSelectCargoShop(false); }

	/// <summary>
	/// The game's players changed (joined, left, ready, team).
	/// </summary>
	public virtual void OnGameChangedPlayers()
	{
		if (manualLaunchSessionScreen) manualLaunchSessionScreen.OnGameChangedPlayers();
	}

	/// <summary>
	/// The game ended in the menu (removed by the host, or the session lost; the game has left the
	/// session already): back at the start screen, with the reason.
	/// </summary>
	public virtual void OnMultiplayerGameClosed(string messageKey)
	{
		netSession = null;
		sessionState = MultiSessionState.nothing;
		ShowScreen(UIState.startScreen);
		ShowMessageBox(Trl.Get(messageKey), MultiMessageBoxButtons.Close, null);
	}
}
