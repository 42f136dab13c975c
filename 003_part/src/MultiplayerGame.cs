using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvoVo;

/// <summary>
/// One multiplayer game: made by MultiplayerSession when its network session forms, kept through
/// the mission scene (DontDestroyOnLoad) and destroyed when the mission scene is left or the
/// session ends, so `instance` is null in single player. It keeps the players (their info, teams,
/// ready marks, parties, outcomes), starts the mission with a seed every player shares, carries the
/// ships' packets and the game events between the players and calls back the lobby, the mission
/// and the battleships window.
/// </summary>
[System.Serializable]
public class MultiplayerGame : MonoBehaviour
{
	[System.NonSerialized] public static MultiplayerGame instance;

	/// <summary>The allowed area is the box around the mission's start markers grown by this much on every side.</summary>
	public float allowedAreaMargin = 1500f;
	/// <summary>Seconds the host waits before starting a full quick-start session.</summary>
	public float quickStartDelay = 2f;

	protected MultiplayerSession session;
	protected NetSession net;
	protected MultiplayerGameConfig gameConfig;
	protected bool quickStart;
	protected List<MultiplayerPlayer> players = new List<MultiplayerPlayer>();
	protected MultiplayerPlayer[] allPlayersOnStart;
	protected bool levelLoading;
	protected bool inMission;
	protected bool racingStarted;
	protected bool ending;
	protected uint randHold;
	protected uint reefRandHold;
	protected float lastPositionsSendTime;
	protected float lastEventsSendTime;
	protected float quickStartFullTime = -1f;
	protected bool areaKnown;
	protected Vector3 areaMin;
	protected Vector3 areaMax;
	protected string removedMessageKey;
	protected List<string> chatLines = new List<string>();
	protected List<bool> chatLinesForTeamOnly = new List<bool>();

	/// <summary>
	/// Makes the game of a formed session: the lobby's session object, the network session and the
	/// game config (copied). quickStart: the host starts by itself once the session is full.
	/// </summary>
	public static MultiplayerGame Create(MultiplayerSession session, NetSession net, MultiplayerGameConfig config, bool quickStart)
	{
		if (instance) instance.EndGame();
		GameObject go = new GameObject("MultiplayerGame");
		DontDestroyOnLoad(go);
		MultiplayerGame game = go.AddComponent<MultiplayerGame>();
		game.Init(session, net, config, quickStart);
		return game;
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public virtual void Init(MultiplayerSession _session, NetSession _net, MultiplayerGameConfig config, bool _quickStart)
	{
		session = _session;
		net = _net;
		quickStart = _quickStart;
		gameConfig = new MultiplayerGameConfig();
		gameConfig.Copy(config);
		net.onPlayerJoined = OnNetPlayerJoined;
		net.onPlayerLeft = OnNetPlayerLeft;
		net.onHostChanged = OnNetHostChanged;
		net.onMessage = OnNetMessage;
		net.onClosed = OnNetClosed;

		MultiplayerPlayer local = new MultiplayerPlayer();
		local.networkNum = net.localPlayerNum;
		local.name = CloudSave_UserSession.logged_player_name;
		local.clanId = CloudSave_UserSession.logged_clan_id;
		local.clanTag = CloudSave_UserSession.logged_clan_tag;
		local.accountUID = CloudSave_UserSession.logged_account_id;
		if (ZENMERONet.Instance) local.publicIP = ZENMERONet.Instance.publicAddress;
		local.selectedShips = GetLocalSelectedShips();
		if (net.IsHost())
		{
			local.party = Party.netPlayers[0];
			local.team = MultiplayerTeam.TeamA;
		}
		players.Add(local);
		SendPlayerInfo(local, -1);
		ChangedPlayers();
	}

	// ---- players ----

	public virtual MultiplayerGameConfig GetGameConfig() { return gameConfig; }

	public virtual List<MultiplayerPlayer> GetPlayers() { return players; }

	/// <summary>The players as they were when the mission was started, or null before.</summary>
	public virtual MultiplayerPlayer[] GetAllPlayersOnStart() { return allPlayersOnStart; }

	public virtual int LocalPlayerNum() { return net.localPlayerNum; }

	public virtual bool IsServer() { return net.IsHost(); }

	public virtual MultiplayerPlayer GetLocalPlayer() { return FindPlayer(net.localPlayerNum); }

	public virtual MultiplayerPlayer GetServerPlayer() { return FindPlayer(net.hostPlayerNum); }

	public virtual MultiplayerPlayer FindPlayer(int networkNum)
	{
		for (int i = 0; i < players.Count; i++) if (players[i].networkNum == networkNum) return players[i];
		return null;
	}

	public virtual MultiplayerPlayer FindPlayerByParty(eParty party)
	{
		for (int i = 0; i < players.Count; i++) if (players[i].party == party) return players[i];
		return null;
	}

	/// <summary>Round-trip time to that player in ms; 0 for the local player or while not measured.</summary>
	public virtual int GetPlayerRTT(int networkNum) { return net.GetPlayerRTT(networkNum); }

	public static string GetNameWithClan(MultiplayerPlayer player)
	{
		return MultiplayerConfig.AddClanToName(player.name, player.clanTag);
	}

	public static bool IsPlayerVictoryDefeatOrDraw(MultiplayerPlayer player)
	{
		return player.victory || player.defeat || player.draw;
	}

	public static bool IsPlayerLostShipsVictoryDefeatOrDraw(MultiplayerPlayer player)
	{
		return player.lostShips || IsPlayerVictoryDefeatOrDraw(player);
	}

	public virtual bool IsLocalPlayerVictory() { MultiplayerPlayer p = GetLocalPlayer(); return p != null && p.victory; }

	public virtual bool IsLocalPlayerVictoryDefeatOrDraw() { MultiplayerPlayer p = GetLocalPlayer(); return p != null && IsPlayerVictoryDefeatOrDraw(p); }

	public virtual bool IsLocalPlayerLostShipsVictoryDefeatOrDraw() { MultiplayerPlayer p = GetLocalPlayer(); return p != null && IsPlayerLostShipsVictoryDefeatOrDraw(p); }

	/// <summary>A player who lost all ships stays in the mission and watches.</summary>
	public virtual bool IsLocalPlayerObserver() { MultiplayerPlayer p = GetLocalPlayer(); return p != null && p.lostShips; }

	public virtual int CountPlayersInTeam(MultiplayerTeam team)
	{
		int count = 0;
		for (int i = 0; i < players.Count; i++) if (players[i].team == team) count++;
		return count;
	}

	public virtual bool IsLocalPlayerReady() { MultiplayerPlayer p = GetLocalPlayer(); return p != null && p.isReady; }

	public virtual void SetLocalPlayerReady(bool ready)
	{
		MultiplayerPlayer p = GetLocalPlayer();
		if (p == null || p.isReady == ready) return;
		p.isReady = ready;
		SendPlayerInfo(p, -1);
		ChangedPlayers();
	}

	public virtual void SetLocalPlayerTeam(MultiplayerTeam team)
	{
		SetPlayerTeam(net.localPlayerNum, team);
	}

	/// <summary>The local player may move itself; the host may move anyone. Not after the start.</summary>
	public virtual void SetPlayerTeam(int networkNum, MultiplayerTeam team)
	{
		MultiplayerPlayer p = FindPlayer(networkNum);
		if (p == null || levelLoading || (networkNum != net.localPlayerNum && !IsServer())) return;
		p.team = team;
		SendPlayerInfo(p, -1);
		ChangedPlayers();
	}

	public virtual bool AreAllPlayersReady()
	{
		for (int i = 0; i < players.Count; i++) if (!players[i].isReady) return false;
		return players.Count > 0;
	}

	/// <summary>After the cargo shop in the lobby: the local ships are sent again with their new cargo.</summary>
	public virtual void OnSetLocalPlayerShipCargo()
	{
		MultiplayerPlayer p = GetLocalPlayer();
		if (p == null) return;
		p.selectedShips = GetLocalSelectedShips();
		SendPlayerInfo(p, -1);
		ChangedPlayers();
	}

	/// <summary>
	/// The local fleet for the game: the config's ship and, with the selected-ships setting, every
	/// other ship marked for multiplayer; none in Battleships. Saves are taken from the ships now.
	/// </summary>
	public virtual List<MultiplayerShipInfo> GetLocalSelectedShips()
	{
		List<MultiplayerShipInfo> list = new List<MultiplayerShipInfo>();
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeBattleships) return list;
		if (gameConfig.localPlayerShip != null && gameConfig.localPlayerShip.uid >= 0)
		{
			MultiplayerShipInfo info = new MultiplayerShipInfo();
			info.Copy(gameConfig.localPlayerShip);
			for (int i = 0; i < Player.manifest.Length; i++)
				if (Player.manifest[i].type == eManifest.ship && Player.manifest[i].uid == info.uid)
				{
					info.localIndex = i;
					info.id = Player.manifest[i].typeID;
					info.save = Player.manifest[i].GetSaveString();
				}
			list.Add(info);
		}
		if (MUI_data.Get(eCheck.USE_SELECTED_SHIPS))
			for (int i = 0; i < Player.manifest.Length; i++)
			{
				Manifest m = Player.manifest[i];
				if (m.type != eManifest.ship || !m.useInMultiplayer) continue;
				bool listed = false;
				for (int j = 0; j < list.Count; j++) if (list[j].uid == m.uid) listed = true;
				if (listed) continue;
				MultiplayerShipInfo info = new MultiplayerShipInfo();
				info.id = m.typeID;
				info.uid = m.uid;
				info.localIndex = i;
				info.save = m.GetSaveString();
				list.Add(info);
			}
		return list;
	}

	/// <summary>Host: takes a player out of the lobby; that player is told and leaves.</summary>
	public virtual void RemovePlayerFromSessionByHost(int networkNum)
	{
		RemovePlayerFromSession(networkNum, JoinCustomRefuse.None);
	}

	protected virtual void RemovePlayerFromSession(int networkNum, JoinCustomRefuse reason)
	{
		if (!IsServer() || networkNum == net.localPlayerNum || FindPlayer(networkNum) == null) return;
		net.Send(networkNum, (int)NetMessage.eMsg_RemoveFromSessionByHost, ((int)reason).ToString());
		net.RemovePlayer(networkNum);
	}

	// ---- start ----

	/// <summary>Host: closes the session and has every player load the mission with one shared seed.</summary>
	public virtual void StartGame()
	{
		if (!IsServer() || levelLoading) return;
		net.SetOpen(false);
		SendGameConfig(-1);
		for (int i = 0; i < players.Count; i++) SendPlayerInfo(players[i], -1);
		int seed = UnityEngine.Random.Range(1, int.MaxValue);
		net.Send(-1, (int)NetMessage.eMsg_LoadLevel, seed.ToString());
	}

	protected virtual void OnLoadLevel(int seed)
	{
		if (levelLoading) return;
		levelLoading = true;
		randHold = (uint)seed;
		reefRandHold = (uint)seed ^ 0x5bd1e995u;
		for (int i = 0; i < players.Count; i++)
		{
			MultiplayerPlayer p = players[i];
			p.lostShips = p.victory = p.defeat = p.draw = false;
			p.startingLevel = 0;
			p.racingCheckpointIndex = -1;
			p.racingCheckpointLaps = 0;
			p.racingCheckpointPlace = 0;
			p.racingFinishPlace = p.racingFinishPlaceLocal = 0;
			p.startTimeOutsideAllowedArea = DateTime.MinValue;
		}
		allPlayersOnStart = players.ToArray();
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, false);
	}

	/// <summary>Every player has its mission scene up.</summary>
	public virtual bool IsGameStarted()
	{
		if (!inMission) return false;
		for (int i = 0; i < players.Count; i++) if (players[i].startingLevel < 1) return false;
		return true;
	}

	/// <summary>Ships may sail: the game started, and in racing the countdown is over.</summary>
	public virtual bool IsGameStartedCanSail()
	{
		if (!IsGameStarted()) return false;
		return gameConfig.gameType != eMultiGameType.eMultiGameTypeRacing || racingStarted;
	}

	public virtual void SetRacingStarted() { racingStarted = true; }

	/// <summary>The next number of the shared random sequence (0..32767), the same on every player.</summary>
	public virtual int Rand()
	{
		randHold = randHold * 214013u + 2531011u;
		return (int)((randHold >> 16) & 0x7fff);
	}

	/// <summary>The shared sequence for reefs and racing pickups, apart from Rand.</summary>
	public virtual int ReefRand()
	{
		reefRandHold = reefRandHold * 214013u + 2531011u;
		return (int)((reefRandHold >> 16) & 0x7fff);
	}

	// ---- outcomes ----

	/// <summary>switchedToObserver: the player gave up its ships itself (a finished racer).</summary>
	public virtual void OnPlayerLostShips(int networkNum, bool switchedToObserver)
	{
		SetOutcome(NetMessage.eMsg_SetPlayerLostShips, networkNum, switchedToObserver ? 1 : 0, 0, true);
	}

	public virtual void OnPlayerVictory(int networkNum, int winnersCount, int losersCount)
	{
		SetOutcome(NetMessage.eMsg_SetPlayerVictory, networkNum, winnersCount, losersCount, true);
	}

	public virtual void OnPlayerDefeat(int networkNum, int winnersCount, int losersCount)
	{
		SetOutcome(NetMessage.eMsg_SetPlayerDefeat, networkNum, winnersCount, losersCount, true);
	}

	public virtual void OnPlayerDraw(int networkNum)
	{
		SetOutcome(NetMessage.eMsg_SetPlayerDraw, networkNum, 0, 0, true);
	}

	/// <summary>Marks a player's outcome here and (send) tells the others; a player keeps its first outcome.</summary>
	protected virtual void SetOutcome(NetMessage msg, int networkNum, int p1, int p2, bool send)
	{
		MultiplayerPlayer p = FindPlayer(networkNum);
		if (p == null) return;
		if (msg == NetMessage.eMsg_SetPlayerLostShips)
		{
			if (IsPlayerLostShipsVictoryDefeatOrDraw(p)) return;
			p.lostShips = true;
		}
		else
		{
			if (IsPlayerVictoryDefeatOrDraw(p)) return;
			p.victory = msg == NetMessage.eMsg_SetPlayerVictory;
			p.defeat = msg == NetMessage.eMsg_SetPlayerDefeat;
			p.draw = msg == NetMessage.eMsg_SetPlayerDraw;
		}
		if (send) SendToOthers(msg, networkNum.ToString(), p1.ToString(), p2.ToString());
		if (networkNum == net.localPlayerNum && msg != NetMessage.eMsg_SetPlayerLostShips) OnLocalOutcome(p);
	}

	/// <summary>
	/// The local player's outcome: a message, then back to base with it. A racer that already gave
	/// up its ships waits for the racing mission's own end instead.
	/// </summary>
	protected virtual void OnLocalOutcome(MultiplayerPlayer p)
	{
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing && p.lostShips) return;
		string key = p.victory ? "tMultiplayerMissionFinished" : (p.defeat ? "tMultiplayerMissionFailed" : "tNetMissionDraw");
		Mission_UI.MessageBoxNoTranslate(Trl.Get(key), false, OnCloseOutcomeMessage);
	}

	public virtual void OnCloseOutcomeMessage(bool ret)
	{
		MultiplayerPlayer p = GetLocalPlayer();
		eBackFromMulti back = eBackFromMulti.Draw;
		if (p != null && p.victory) back = eBackFromMulti.Victory;
		else if (p != null && p.defeat) back = eBackFromMulti.Defeat;
		// Run by Mission_UI: it ends this game (EndGame) before it loads the base.
		if (Mission_UI.Instance()) Mission_UI.Instance().StartCoroutine(Mission_UI.Instance().BackFromMissionToBase(back));
	}

	// ---- racing ----

	public virtual void SendPlayerRacingCheckpoint(int checkpointIndex, int laps, bool recreateCargoPickups)
	{
		net.Send(-1, (int)NetMessage.eMsg_PlayerRacingCheckpoint, checkpointIndex.ToString(), laps.ToString(), recreateCargoPickups ? "1" : "0");
	}

	/// <summary>
	/// The checking player records a finished racer's place once; place 1 wins, later places lose.
	/// A local racer that finished leaves its ship and watches.
	/// </summary>
	public virtual void SetPlayerFinishedRacing(int networkNum, int place)
	{
		MultiplayerPlayer p = FindPlayer(networkNum);
		if (p == null || p.racingFinishPlaceLocal > 0) return;
		ReceivePlayerFinishedRacing(p, place);
		SendToOthers(NetMessage.eMsg_SetPlayerFinishedRacing, networkNum.ToString(), place.ToString());
		int others = Mathf.Max(players.Count - 1, 0);
		if (place == 1) OnPlayerVictory(networkNum, 1, others);
		else OnPlayerDefeat(networkNum, 1, others);
	}

	protected virtual void ReceivePlayerFinishedRacing(MultiplayerPlayer p, int place)
	{
		if (p.racingFinishPlaceLocal > 0) return;
		p.racingFinishPlaceLocal = place;
		p.racingFinishPlace = place;
		if (Mission_Multiplayer.instance)
		{
			Mission_Multiplayer.instance.OnReceivedPlayerFinishedRacing(p.networkNum, place);
			if (p.networkNum == net.localPlayerNum && !p.lostShips) Mission_Multiplayer.instance.SwitchFinishedPlayerToObserver();
		}
	}

	/// <summary>The local fleet took a racing pickup (its id): it goes in the other games too.</summary>
	public virtual void SendPickedCargoPickup(int multiplayerID)
	{
		SendToOthers(NetMessage.eMsg_PickedCargoPickup, multiplayerID.ToString());
	}

	/// <summary>A ship of the local fleet left the mission (a finished racer's): it goes in the other games too.</summary>
	public virtual void SendRemovedPlayerShip(int multiplayerID)
	{
		SendToOthers(NetMessage.eMsg_OnRemovedPlayerShip, multiplayerID.ToString());
	}

	// ---- chat ----

	/// <summary>The session's chat lines ("name: text") since the session formed, and which of them were for a team.</summary>
	public virtual List<string> GetChatLines() { return chatLines; }

	public virtual List<bool> GetChatLinesForTeamOnly() { return chatLinesForTeamOnly; }

	/// <summary>
	/// A line to the other players (teamOnly: to the own team; every player is on it where the game
	/// type has one team); it shows here too.
	/// </summary>
	public virtual void SendChat(string text, bool teamOnly)
	{
		MultiplayerPlayer local = GetLocalPlayer();
		if (local == null) return;
		bool oneTeam = MultiplayerConfig.IsPlayersInOneTeamGameType(gameConfig.gameType);
		for (int i = 0; i < players.Count; i++)
			if (players[i] != local && (!teamOnly || oneTeam || players[i].team == local.team))
				net.Send(players[i].networkNum, (int)NetMessage.eMsg_Chat, teamOnly ? "1" : "0", text);
		AddChatLine(local, text, teamOnly);
	}

	/// <summary>The open chat shows the new line; otherwise the menu's chat buttons blink.</summary>
	protected virtual void AddChatLine(MultiplayerPlayer p, string text, bool teamOnly)
	{
		chatLines.Add(GetNameWithClan(p) + ": " + text);
		chatLinesForTeamOnly.Add(teamOnly);
		if (MUI_ScreenKeyboard.shown) MUI_ScreenKeyboard.shown.OnReceivedMultiplayerChat();
		else if (session)
		{
			if (session.manualLaunchSessionScreen) session.manualLaunchSessionScreen.BlinkChatButton();
			if (session.waitForQuickStartScreen) session.waitForQuickStartScreen.BlinkChatButton();
		}
	}

	// ---- battleships ----

	/// <summary>A battleships packet to one player or (to = -1) to all, the sender included.</summary>
	public virtual void SendBattleshipsPacket(int to, int packet, int p2, int p3, int p4, string p5)
	{
		net.Send(to, (int)NetMessage.eMsg_BattleshipsPacket, packet.ToString(), p2.ToString(), p3.ToString(), p4.ToString(), p5 ?? string.Empty);
	}

	// ---- parties, area, exit ----

	/// <summary>
	/// Different parties fight unless both are players on one side: the same team in PvP, any two
	/// players in PvE. AI parties are everyone's enemies but their own.
	/// </summary>
	public virtual bool ArePartiesEnemies(eParty a, eParty b)
	{
		if (a == b) return false;
		MultiplayerPlayer pa = FindPlayerByParty(a);
		MultiplayerPlayer pb = FindPlayerByParty(b);
		if (pa == null || pb == null) return pa != null || pb != null;
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypePvP) return pa.team != pb.team;
		return gameConfig.gameType != eMultiGameType.eMultiGameTypePvE;
	}

	/// <summary>For a watching player: a ship still sailing, the other team's first, else any other player's, else an AI ship.</summary>
	public virtual Ship GetOtherTeamShipToFollow()
	{
		MultiplayerPlayer local = GetLocalPlayer();
		Ship found = null;
		for (int i = 0; i < players.Count && !found; i++)
			if (players[i] != local && (local == null || players[i].team != local.team)) found = FirstAliveShip(PlayerMulti.GetPartyShips(players[i].party));
		for (int i = 0; i < players.Count && !found; i++)
			if (players[i] != local) found = FirstAliveShip(PlayerMulti.GetPartyShips(players[i].party));
		if (!found) found = FirstAliveShip(PlayerMulti.GetAIShips());
		return found;
	}

	protected static Ship FirstAliveShip(Ship[] ships)
	{
		if (ships == null) return null;
		foreach (Ship s in ships) if (s && s.IsAlive()) return s;
		return null;
	}

	public virtual bool IsPointOutsideAllowedArea(Vector3 point)
	{
		return IsPointOutsideAllowedArea(point, Vector3.zero);
	}

	/// <summary>
	/// Outside the box around the mission's start markers (grown by allowedAreaMargin); a margin
	/// shrinks the box, so "inside with margin" means well inside. No markers: never outside.
	/// </summary>
	public virtual bool IsPointOutsideAllowedArea(Vector3 point, Vector3 margin)
	{
		if (!areaKnown && !FindAllowedArea()) return false;
		return point.x < areaMin.x + margin.x || point.x > areaMax.x - margin.x || point.z < areaMin.z + margin.z || point.z > areaMax.z - margin.z;
	}

	protected virtual bool FindAllowedArea()
	{
		if (!inMission) return false;
		List<GameObject> markers = new List<GameObject>();
		markers.AddRange(GameObject.FindGameObjectsWithTag("Start_netPlayer"));
		markers.AddRange(GameObject.FindGameObjectsWithTag("Start_Enemy"));
		if (markers.Count == 0) return false;
		areaMin = areaMax = markers[0].transform.position;
		foreach (GameObject m in markers)
		{
			areaMin = Vector3.Min(areaMin, m.transform.position);
			areaMax = Vector3.Max(areaMax, m.transform.position);
		}
		areaMin -= new Vector3(allowedAreaMargin, 0, allowedAreaMargin);
		areaMax += new Vector3(allowedAreaMargin, 0, allowedAreaMargin);
		areaKnown = true;
		return true;
	}

	/// <summary>Leaving needs no question once the local player has its outcome.</summary>
	public virtual bool IsExitGameWithoutWarning()
	{
		return IsLocalPlayerVictoryDefeatOrDraw();
	}

	/// <summary>No penalty before the ships may sail, after the local player lost its ships, or with nobody else left.</summary>
	public virtual bool IsExitGameWithoutPenalty()
	{
		return !IsGameStartedCanSail() || IsLocalPlayerLostShipsVictoryDefeatOrDraw() || players.Count <= 1;
	}

	/// <summary>The fairness rating suffers unless the game is decided for the local player or nobody else is left.</summary>
	public virtual bool IsExitGameWithoutFairnessPenalty()
	{
		return !IsGameStarted() || IsLocalPlayerVictoryDefeatOrDraw() || players.Count <= 1;
	}

	// ---- frames ----

	public virtual void Update()
	{
		if (ending) return;
		if (levelLoading && !inMission && Mission_Multiplayer.instance)
		{
			inMission = true;
			net.Send(-1, (int)NetMessage.eMsg_SetPlayerStartingLevel, "1");
		}
		else if (inMission && !Mission_Multiplayer.instance)
		{
			// The mission scene is gone: the game is over.
			EndGame();
			return;
		}
		if (quickStart && IsServer() && !levelLoading) StepQuickStart();
		if (IsGameStarted())
		{
			StepSendPackets();
			StepAllowedArea();
		}
	}

	/// <summary>Quick start: the host starts once the session is full and every player has its ships.</summary>
	protected virtual void StepQuickStart()
	{
		bool full = players.Count >= gameConfig.playersCount;
		for (int i = 0; i < players.Count && full; i++)
			if (gameConfig.gameType != eMultiGameType.eMultiGameTypeBattleships && players[i].selectedShips.Count == 0) full = false;
		if (!full) quickStartFullTime = -1f;
		else if (quickStartFullTime < 0) quickStartFullTime = Time.unscaledTime;
		else if (Time.unscaledTime - quickStartFullTime >= quickStartDelay) StartGame();
	}

	protected virtual void StepSendPackets()
	{
		string ts = net.GetNetworkTimeMs().ToString();
		if (Time.unscaledTime - lastPositionsSendTime >= MultiplayerConfig.positionPacketSendFrequency)
		{
			lastPositionsSendTime = Time.unscaledTime;
			string mine = PlayerMulti.GetPacketPositions(false);
			if (mine.Length > 0) SendToOthers(NetMessage.eMsg_SetPlayerPositionsPacket, "0", ts, mine);
			string ai = PlayerMulti.GetPacketPositions(true);
			if (ai.Length > 0) SendToOthers(NetMessage.eMsg_SetPlayerPositionsPacket, "1", ts, ai);
		}
		if (Time.unscaledTime - lastEventsSendTime >= MultiplayerConfig.sendGamePacketsRatio)
		{
			lastEventsSendTime = Time.unscaledTime;
			string mine = PlayerMulti.GetPacketEvents(false);
			if (mine.Length > 0) SendToOthers(NetMessage.eMsg_SetPlayerEventsPacket, "0", ts, mine);
			string ai = PlayerMulti.GetPacketEvents(true);
			if (ai.Length > 0) SendToOthers(NetMessage.eMsg_SetPlayerEventsPacket, "1", ts, ai);
			string forClient = PlayerMulti.GetPacketEventsForClient();
			if (forClient.Length > 0) SendToOthers(NetMessage.eMsg_SetPlayerEventsForClientPacket, forClient);
		}
	}

	/// <summary>
	/// The local ship outside the allowed area is warned every 5 s and, after the allowed time
	/// (racing: shorter), the local player is defeated.
	/// </summary>
	protected virtual void StepAllowedArea()
	{
		MultiplayerPlayer local = GetLocalPlayer();
		Ship ship = ShipControl.GetShip();
		if (local == null || !IsGameStartedCanSail() || IsPlayerLostShipsVictoryDefeatOrDraw(local)) return;
		bool outside = ship && IsPointOutsideAllowedArea(ship.transform.position);
		if (!outside)
		{
			if (local.startTimeOutsideAllowedArea != DateTime.MinValue)
			{
				local.startTimeOutsideAllowedArea = DateTime.MinValue;
				SendToOthers(NetMessage.eMsg_SetOutsideAllowedArea, "0");
			}
			return;
		}
		if (local.startTimeOutsideAllowedArea == DateTime.MinValue)
		{
			local.startTimeOutsideAllowedArea = DateTime.Now;
			local.lastSendOutsideAllowedAreaTime = -100f;
			SendToOthers(NetMessage.eMsg_SetOutsideAllowedArea, "1");
		}
		float maxSec = gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing ? MultiplayerConfig.outsideAllowedAreaRacingMaxTimeSec : MultiplayerConfig.outsideAllowedAreaMaxTimeSec;
		int left = (int)(maxSec - (DateTime.Now - local.startTimeOutsideAllowedArea).TotalSeconds);
		if (left <= 0)
		{
			OnPlayerDefeat(local.networkNum, 0, 0);
			return;
		}
		if (Time.unscaledTime - local.lastSendOutsideAllowedAreaTime >= 5f)
		{
			local.lastSendOutsideAllowedAreaTime = Time.unscaledTime;
			Mission_UI.MessageInfo(Trl.GetFormat("tNetOutsideAllowedAreaFormat", left.ToString()), 3f, true);
		}
	}

	public virtual void OnApplicationPause(bool paused)
	{
		MultiplayerPlayer local = GetLocalPlayer();
		if (local == null) return;
		local.isPaused = paused;
		local.setPausedTimeUnscaled = Time.unscaledTime;
		SendToOthers(NetMessage.eMsg_ApplicationPause, paused ? "1" : "0");
	}

	/// <summary>Leaves the network session and removes the game; single player again.</summary>
	public virtual void EndGame()
	{
		if (ending) return;
		ending = true;
		if (ZENMERONet.Instance && ZENMERONet.Instance.GetSession() == net) ZENMERONet.Instance.LeaveSession();
		PlayerMulti.EndMultiMission();
		if (instance == this) instance = null;
		Destroy(gameObject);
	}

	// ---- network ----

	protected virtual void SendToOthers(NetMessage msg, params string[] args)
	{
		foreach (int num in net.GetPlayerNums())
			if (num != net.localPlayerNum) net.Send(num, (int)msg, args);
	}

	protected virtual void SendGameConfig(int to)
	{
		net.Send(to, (int)NetMessage.eMsg_SetGameConfig, MultiplayerSession.GetSessionConfigCustomParam(gameConfig));
	}

	/// <summary>Player info: number, name, clan, account, address, team, party, ready, then 4 texts per ship.</summary>
	protected virtual void SendPlayerInfo(MultiplayerPlayer p, int to)
	{
		List<string> a = new List<string>();
		a.Add(p.networkNum.ToString());
		a.Add(p.name);
		a.Add(p.clanId.ToString());
		a.Add(p.clanTag);
		a.Add(p.accountUID.ToString());
		a.Add(p.publicIP);
		a.Add(((int)p.team).ToString());
		a.Add(((int)p.party).ToString());
		a.Add(p.isReady ? "1" : "0");
		for (int i = 0; i < p.selectedShips.Count; i++)
		{
			a.Add(p.selectedShips[i].id.ToString());
			a.Add(p.selectedShips[i].uid.ToString());
			a.Add(p.selectedShips[i].localIndex.ToString());
			a.Add(p.selectedShips[i].save ?? string.Empty);
		}
		if (to >= 0) net.Send(to, (int)NetMessage.eMsg_SetPlayerInfo, a.ToArray());
		else SendToOthers(NetMessage.eMsg_SetPlayerInfo, a.ToArray());
	}

	protected virtual void ReceivePlayerInfo(int from, string[] a)
	{
		int num = int.Parse(a[0]);
		bool fromHost = from == net.hostPlayerNum;
		MultiplayerPlayer p = FindPlayer(num);
		bool isNew = p == null;
		if (isNew)
		{
			if (!net.GetPlayerNums().Contains(num)) return;
			p = new MultiplayerPlayer();
			p.networkNum = num;
			players.Add(p);
		}
		if (num != net.localPlayerNum)
		{
			p.name = a[1];
			p.clanId = uint.Parse(a[2]);
			p.clanTag = a[3];
			p.accountUID = uint.Parse(a[4]);
			p.publicIP = a[5];
			p.isReady = a[8] == "1";
			p.selectedShips = new List<MultiplayerShipInfo>();
			for (int i = 9; i + 3 < a.Length; i += 4)
			{
				MultiplayerShipInfo s = new MultiplayerShipInfo();
				s.id = int.Parse(a[i]);
				s.uid = int.Parse(a[i + 1]);
				s.localIndex = int.Parse(a[i + 2]);
				s.save = a[i + 3];
				p.selectedShips.Add(s);
			}
		}
		if (fromHost || from == num) p.team = (MultiplayerTeam)int.Parse(a[6]);
		if (fromHost) p.party = (eParty)int.Parse(a[7]);
		if (IsServer() && from == num)
		{
			if (isNew) AssignPartyAndTeam(p);
			JoinCustomRefuse refuse = CheckJoin(p);
			if (refuse != JoinCustomRefuse.None)
			{
				RemovePlayerFromSession(num, refuse);
				return;
			}
			SendPlayerInfo(p, -1);
		}
		ChangedPlayers();
	}

	/// <summary>Host: a new player gets the first free net party and the team with fewer players (in clan games: its clan's team).</summary>
	protected virtual void AssignPartyAndTeam(MultiplayerPlayer p)
	{
		for (int i = 0; i < Party.netPlayers.Length; i++)
			if (FindPlayerByParty(Party.netPlayers[i]) == null || FindPlayerByParty(Party.netPlayers[i]) == p)
			{
				p.party = Party.netPlayers[i];
				break;
			}
		p.team = CountPlayersInTeam(MultiplayerTeam.TeamA) - (p.team == MultiplayerTeam.TeamA ? 1 : 0) <= CountPlayersInTeam(MultiplayerTeam.TeamB) - (p.team == MultiplayerTeam.TeamB ? 1 : 0) ? MultiplayerTeam.TeamA : MultiplayerTeam.TeamB;
		if (gameConfig.clansOnlyGame)
			for (int i = 0; i < players.Count; i++)
				if (players[i] != p && players[i].clanId == p.clanId) p.team = players[i].team;
	}

	/// <summary>Host: banned players (the session's published list) and players a clans-only game has no room for are refused.</summary>
	protected virtual JoinCustomRefuse CheckJoin(MultiplayerPlayer p)
	{
		string banned = net.customParams.Length > 3 ? net.customParams[3] : string.Empty;
		if (p.accountUID != 0 && Array.IndexOf(banned.Split(';'), p.accountUID.ToString()) >= 0) return JoinCustomRefuse.PlayerBanned;
		if (gameConfig.clansOnlyGame)
		{
			List<uint> clans = new List<uint>();
			int sameClan = 0;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i] == p) continue;
				if (!clans.Contains(players[i].clanId)) clans.Add(players[i].clanId);
				if (players[i].clanId == p.clanId) sameClan++;
			}
			if (p.clanId == 0 || sameClan >= gameConfig.playersCount / 2 || (!clans.Contains(p.clanId) && clans.Count >= 2)) return JoinCustomRefuse.ClansOnlyGameFull;
		}
		return JoinCustomRefuse.None;
	}

	protected virtual void ChangedPlayers()
	{
		if (session) session.OnGameChangedPlayers();
	}

	protected virtual void OnNetPlayerJoined(int num)
	{
		if (!IsServer()) return;
		SendGameConfig(num);
		for (int i = 0; i < players.Count; i++) SendPlayerInfo(players[i], num);
	}

	protected virtual void OnNetPlayerLeft(int num)
	{
		MultiplayerPlayer p = FindPlayer(num);
		if (p == null) return;
		players.Remove(p);
		if (inMission)
		{
			ShipsManager.RemovePartyShips(p.party);
			if (Mission_Multiplayer.instance) Mission_Multiplayer.instance.OnPlayerRemoved(num);
		}
		ChangedPlayers();
	}

	protected virtual void OnNetHostChanged(int hostNum)
	{
		if (inMission) PlayerMulti.OnMultiplayerHostMigrated();
		if (IsServer()) UpdateSessionParams();
		ChangedPlayers();
	}

	/// <summary>A new host publishes its own name with the session.</summary>
	protected virtual void UpdateSessionParams()
	{
		MultiplayerPlayer local = GetLocalPlayer();
		if (local != null) net.UpdateCustomParams(0, GetNameWithClan(local));
	}

	/// <summary>Removed by the host (or the session lost): back to the menu with the reason, or out of the mission.</summary>
	protected virtual void OnNetClosed()
	{
		string key = removedMessageKey ?? "tNetDisconnectedFromSession";
		if (inMission)
		{
			if (!IsLocalPlayerVictoryDefeatOrDraw() && Mission_UI.Instance()) Mission_UI.Instance().StartCoroutine(Mission_UI.Instance().BackFromMissionToBase(eBackFromMulti.Disconnected));
			return;
		}
		MultiplayerSession s = session;
		EndGame();
		if (s) s.OnMultiplayerGameClosed(key);
	}

	protected virtual void OnNetMessage(int from, int msgId, string[] a)
	{
		MultiplayerPlayer sender = FindPlayer(from);
		switch ((NetMessage)msgId)
		{
		case NetMessage.eMsg_SetPlayerInfo:
			if (from != net.localPlayerNum) ReceivePlayerInfo(from, a);
			break;
		case NetMessage.eMsg_SetGameConfig:
			if (from == net.hostPlayerNum && from != net.localPlayerNum)
			{
				MultiplayerShipInfo ownShip = gameConfig.localPlayerShip;
				string ownName = gameConfig.localPlayerName;
				uint ownClanId = gameConfig.localPlayerClanId;
				string ownClanTag = gameConfig.localPlayerClanTag;
				gameConfig.Copy(MultiplayerSession.GetSessionConfigFromCustomParams(a[0]));
				gameConfig.localPlayerShip = ownShip;
				gameConfig.localPlayerName = ownName;
				gameConfig.localPlayerClanId = ownClanId;
				gameConfig.localPlayerClanTag = ownClanTag;
				ChangedPlayers();
			}
			break;
		case NetMessage.eMsg_LoadLevel:
			if (from == net.hostPlayerNum) OnLoadLevel(int.Parse(a[0]));
			break;
		case NetMessage.eMsg_SetPlayerStartingLevel:
			if (sender != null) sender.startingLevel = int.Parse(a[0]);
			break;
		case NetMessage.eMsg_SetPlayerPositionsPacket:
			if (sender != null && inMission) PlayerMulti.SetPacketPosition(sender.party, int.Parse(a[1]), a[0] == "1", a[2]);
			break;
		case NetMessage.eMsg_SetPlayerEventsPacket:
			if (sender != null && inMission)
			{
				// Events older than the position jump time only take the ammo, nothing is fired.
				bool late = net.GetNetworkTimeMs() - int.Parse(a[1]) > MultiplayerConfig.positionPacketDelayedJumpTime;
				PlayerMulti.SetPacketEvents(sender.party, a[0] == "1", a[2], late);
			}
			break;
		case NetMessage.eMsg_SetPlayerEventsForClientPacket:
			if (sender != null && inMission) PlayerMulti.SetPacketEventsForClient(sender.party, a[0]);
			break;
		case NetMessage.eMsg_SetPlayerLostShips:
		case NetMessage.eMsg_SetPlayerVictory:
		case NetMessage.eMsg_SetPlayerDefeat:
		case NetMessage.eMsg_SetPlayerDraw:
			SetOutcome((NetMessage)msgId, int.Parse(a[0]), int.Parse(a[1]), int.Parse(a[2]), false);
			break;
		case NetMessage.eMsg_ApplicationPause:
			if (sender != null)
			{
				sender.isPaused = a[0] == "1";
				sender.setPausedTimeUnscaled = Time.unscaledTime;
			}
			break;
		case NetMessage.eMsg_RemoveFromSessionByHost:
			if (from == net.hostPlayerNum)
			{
				JoinCustomRefuse reason = (JoinCustomRefuse)int.Parse(a[0]);
				removedMessageKey = reason == JoinCustomRefuse.PlayerBanned ? "tNetRemovedFromSessionBanned" : (reason == JoinCustomRefuse.ClansOnlyGameFull ? "tNetRemovedFromSessionClansOnlyFull" : "tNetRemovedFromSessionByHost");
			}
			break;
		case NetMessage.eMsg_SetOutsideAllowedArea:
			if (sender != null) sender.startTimeOutsideAllowedArea = a[0] == "1" ? DateTime.Now : DateTime.MinValue;
			break;
		case NetMessage.eMsg_PlayerRacingCheckpoint:
			if (Mission_Multiplayer.instance) Mission_Multiplayer.instance.ReceivePlayerRacingCheckpoint(from, int.Parse(a[0]), int.Parse(a[1]), a[2] == "1");
			break;
		case NetMessage.eMsg_SetPlayerFinishedRacing:
		{
			MultiplayerPlayer p = FindPlayer(int.Parse(a[0]));
			if (p != null) ReceivePlayerFinishedRacing(p, int.Parse(a[1]));
			break;
		}
		case NetMessage.eMsg_PickedCargoPickup:
		{
			CargoPickup pickup = inMission ? ShipsManager.FindMultiplayerCargoPickup(int.Parse(a[0])) : null;
			if (pickup) pickup.gameObject.SetActive(false);
			break;
		}
		case NetMessage.eMsg_OnRemovedPlayerShip:
		{
			Ship ship = sender != null && inMission ? ShipsManager.FindMultiplayerShip(sender.party, int.Parse(a[0])) : null;
			if (ship) ship.Remove();
			break;
		}
		case NetMessage.eMsg_Chat:
			if (sender != null) AddChatLine(sender, a[1], a[0] == "1");
			break;
		case NetMessage.eMsg_BattleshipsPacket:
		{
			BattleshipsWindow window = Mission_UI.Instance() && Mission_UI.Instance().windowMultiBattleships ? (BattleshipsWindow)Mission_UI.Instance().windowMultiBattleships.GetComponent(typeof(BattleshipsWindow)) : null;
			if (window) window.ReceiveBattleshipsPacket(from, int.Parse(a[0]), int.Parse(a[1]), int.Parse(a[2]), int.Parse(a[3]), a[4]);
			break;
		}
		}
	}
}
