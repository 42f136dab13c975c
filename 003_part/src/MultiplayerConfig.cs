/*
 * Holds the multiplayer tuning values as static fields and copies server, chat and protocol
 * settings from GameConfig into NetConfig. StartupIninitialize sets up NetConfig and its logging.
 * SetupEvvoVoConfig sets the game ID and protocol versions, then reads one randomly chosen server
 * entry and a few optional overrides. MultiplayerGameConfig holds one match's settings and can
 * copy them from another instance. MultiplayerPlayer holds each participant's session, team,
 * result and racing progress state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvvoVo;


[Serializable]
public class MultiplayerConfig : MonoBehaviour
{
	public static bool addDebugAmmo;
	public static bool testStrongAIHit;

	public static float positionPacketSendFrequency = 0.3f;
	public static int positionPacketDelayedJumpTime = 1300;
	public static float sendGamePacketsRatio = 0.1f;
	public static float sendReceivedDamageRatio = 1.0f;

	public static int hitCannonsChance = 5; // <= int

	// Other
	public static int getMaxSessionsFromMaster = 3;

	// Maps and players count.
	public static int[] racingMaps = new int[] {10, 10, 10, 11, 11, 11, 12}; // 1 lap, 3 lap, 5 lap for island 1, 2 lap and 3 lap for islands 2,3, 1 lap for lagoon
	/// <summary>
	/// Parallel to racingMaps: the same index gives a race's map and its lap count, so both arrays
	/// must keep the same length.
	/// </summary>
	public static int[] racingLaps = new int[] {1, 3, 5, 1, 2, 3, 1};
	public static int[] playersCountPvP = new int[] {2, 4, 6, 8, 10};
	public static int[] playersCountPvE = new int[] {2, 3, 4, 5, 6};
	public static int[] playersCountRacing = new int[] {2, 3, 4, 5, 6};
	public static int[] aiEnemiesPvECount = new int[] {4, 5, 6, 8, 10};
	
	public static int defaultPlayersCount = 2;
	public static int defaultMap = 0; // For tests.
	
	public static int minMap = 0;
	/// <summary>
	/// Equals the last index of the seven-entry racingMaps and racingLaps arrays.
	/// </summary>
	public static int maxMap = 6;

	public static eMultiGameType[] gameTypes = new eMultiGameType[] {eMultiGameType.eMultiGameTypePvP,
		eMultiGameType.eMultiGameTypePvE, eMultiGameType.eMultiGameTypeRacing, eMultiGameType.eMultiGameTypeBattleships};
	public static eMultiGameType defaultGameType = eMultiGameType.eMultiGameTypePvP;

	public static int defaultTimeLimit = 0; // For tests.
	/// <summary>
	/// Contains 0 alongside the positive limits, and defaultTimeLimit is also 0.
	/// </summary>
	public static int[] timeLimits = new int[] {0, 5, 10, 20, 30};
	public static int[] timeLimitsBattleships = new int[] {0, 5, 10, 15};

	public static int defaultTimeLimitBattleships = 10; // For tests.
	public static int timeStartGameBattleships = 60;

	public static int shipsTierAllowedDifference = 0;

	public static int maxBannedPlayersSendToMaster = 20;
	public static int maxUsedRepairKits = 0;
	public static int maxUsedRepairWoodCraft = 10;
	public static int maxUsedRepairSailCraft = 10;
	public static int maxUsedCannonRepair = 10;
	
	public static float delayedVictoryTime = 3f;

	public static float outsideAllowedAreaMaxTimeSec = 60f;
	public static float outsideAllowedAreaRacingMaxTimeSec = 15f;

	public static string allowedCharactersInNames = " !@#$%^&*|_-=<>,.\"\'?`~/\\";

	public static int minNameLength = 4;
	public static int maxNameLength = 15;

	// Clans.
	public static int freeCreateClanExpLevel = 25;
	public static int clanTagLengthMin = 2;
	public static int clanTagLengthMax = 8;
	public static int clanNameLengthMin = 5;
	public static int clanNameLengthMax = 25;
	public static string clanTagMarkBeg = "[";
	public static string clanTagMarkEnd = "]";
	/// <summary>
	/// Always adds the brackets, so an empty tag gives just the two markers.
	/// </summary>
	public static string ClanTag(string tag) { return MultiplayerConfig.clanTagMarkBeg + tag + MultiplayerConfig.clanTagMarkEnd; }
	/// <summary>
	/// Appends the bracketed tag straight after the name with no separator, and returns the name
	/// unchanged when the tag is empty.
	/// </summary>
	public static string AddClanToName(string name, string tag) { return tag.Length > 0 ? (name + clanTagMarkBeg + tag + clanTagMarkEnd) : name; }
	public static int clanWWWLengthMax = 100;
	public static string allowedClanTagCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
	/// <summary>
	/// Reads the configured value on every call instead of caching it.
	/// </summary>
	public static int GetMaxClanMembersCount() { return GameConfig.GetConfigValueAsInt("MultiplayerMaxClanMembersCount"); }

	public static int useTestMap = -1; // index frm 0, for game, 'isTestGameSession' is true to send packets;

	/// <summary>
	/// PvP is the only listed game type that gives false.
	/// </summary>
	public static bool IsPlayersInOneTeamGameType(eMultiGameType gameType)
	{
		return gameType == eMultiGameType.eMultiGameTypePvE || gameType == eMultiGameType.eMultiGameTypeRacing || 
				gameType == eMultiGameType.eMultiGameTypeBattleships;
	}

	/// <summary>
	/// When testStrongAIHit is set, the PvE enemy counts are replaced with smaller ones before the
	/// NetConfig setup runs.
	/// </summary>
	public static void StartupIninitialize(){
		if (testStrongAIHit) aiEnemiesPvECount = new int[] {1, 2, 2, 2, 2};
		NetConfig.Initialize();
		NetConfig.debugLevel = DebugLevel.DebugLevel_None;
		NetConfig.debugInternalLog = true;
		NetConfig.outputToDefaultLog = true;
	}

	/// <summary>
	/// Takes the application version, converts it to a short number and casts it to short, so
	/// values above 32767 wrap around.
	/// </summary>
	public static void SetupEvvoVoProtocolVersion(){
		var version = (short)GameConfig.GetVersionNumberShort(GameConfig.GetApplicationVersion());
		if (version == 8700) version = 8600; // Fix old version value.
		// If bit 0x4000 is clear it is set, so 8600 becomes 24984. If the bit is already set, the
		// version is increased by one instead, for example 24984 becomes 24985.
		if (Player.IsLowLevelMultiplayerFairnessRating()) {
			if ((version & 0x4000) != 0) NetConfig.gameProtocolVersion = (short)(version + 1); else NetConfig.gameProtocolVersion = (short)(version | 0x4000);
			
		} else {
			NetConfig.gameProtocolVersion = version;
		}
		// The LAN version always gets the unmodified value, whatever the fairness check decided.
		NetConfig.gameProtocolVersionOnLAN = version;
	}

	/// <summary>
	/// Sets the protocol version first, then the server endpoints, chat rooms and optional
	/// overrides.
	/// </summary>
	public static void SetupEvvoVoConfig(){
		NetConfig.gameID = "Pirates";

		SetupEvvoVoProtocolVersion();
		string[] serversConfigs = GameConfig.GetConfigValues("MultiplayerServer");
		if (serversConfigs.Length > 0){
			// One entry is picked at random from all "MultiplayerServer" values. Its four
			// ';'-separated parts are the reply host, the second reply host, the sessions host and
			// the chat setup.
			string[] serverConfig = serversConfigs[UnityEngine.Random.Range(0, serversConfigs.Length)].Split(';');
			// An entry without exactly four parts is skipped, and the NetConfig endpoints keep
			// their earlier values.
			if (serverConfig.Length == 4){
				NetAddress.GetIPPortFromString(serverConfig[0], ref NetConfig.masterIPReplyHost, ref NetConfig.masterIPReplyPort);
				NetAddress.GetIPPortFromString(serverConfig[1], ref NetConfig.masterIPReplySecondHost, ref NetConfig.masterIPReplySecondPort);
				NetAddress.GetIPPortFromString(serverConfig[2], ref NetConfig.masterSessionsHost, ref NetConfig.masterSessionsPort);
				// The chat part is "host:port,name,port,name...". For example
				// "chat:5000,General,5001,Trade" gives chatHost "chat", ports {5000, 5001} and
				// names {"General", "Trade"}.
				string[] chatPortsAndNames = serverConfig[3].Split(':');
				if (chatPortsAndNames.Length == 2){
					NetConfig.chatHost = chatPortsAndNames[0];
					string[] chatRoomsPortsAndNames = chatPortsAndNames[1].Split(',');
					// Integer division sizes the arrays by pairs, so an odd trailing element is
					// dropped.
					NetConfig.chatRoomPorts = new int[chatRoomsPortsAndNames.Length / 2];
					NetConfig.chatRoomNames = new string[chatRoomsPortsAndNames.Length / 2];
					// The i + 1 bound makes sure every iteration has both a port and a name.
					for (var i = 0; i + 1 < chatRoomsPortsAndNames.Length; i += 2){
						// If a port fails to parse, TryParse stores 0 in its slot.
						int.TryParse(chatRoomsPortsAndNames[i], out NetConfig.chatRoomPorts[i / 2]);
						NetConfig.chatRoomNames[i / 2] = chatRoomsPortsAndNames[i + 1];
					}
				}
			}
		}

		NetConfig.defaultLanDiscoveryTimeoutMs = 5000;

		// The overrides apply only when the key exists, so the static defaults stay otherwise.
		if (GameConfig.HaveConfigValue("MultiplayerPsitionPacketDelayedJumpTime"))
			MultiplayerConfig.positionPacketDelayedJumpTime = GameConfig.GetConfigValueAsInt("MultiplayerPsitionPacketDelayedJumpTime");

		if (GameConfig.HaveConfigValue("MultiplayerHitCannonsChance"))
			MultiplayerConfig.hitCannonsChance = GameConfig.GetConfigValueAsInt("MultiplayerHitCannonsChance");
	}

	public static int[] GetPlayersCount(eMultiGameType gameType)
	{
		switch (gameType)
		{
		case eMultiGameType.eMultiGameTypePvP:
			return playersCountPvP;

		case eMultiGameType.eMultiGameTypePvE:
			return playersCountPvE;

		// Racing, Battleships and any other type share the racing counts.
		default:
			return playersCountRacing;
		}
	}

	/// <summary>
	/// Racing and Battleships allow a difference of 30. Every other type uses
	/// shipsTierAllowedDifference, which defaults to 0.
	/// </summary>
	public static int GetAllowedTiersDifference(eMultiGameType gameType)
	{
		switch (gameType) {
		case eMultiGameType.eMultiGameTypeRacing:
		case eMultiGameType.eMultiGameTypeBattleships:
			return 30;
		default:
			return shipsTierAllowedDifference;
		}
	}
}

[Serializable]
public class MultiplayerGameConfig
{
	public MultiplayerShipInfo localPlayerShip;
	public String localPlayerName;
	public uint localPlayerClanId;
	public String localPlayerClanTag;
	public int map;
	public int hour;
	public bool allowStorm;
	public int playersCount;
	public eMultiGameType gameType;
	public bool onlyLANSession;
	public bool reservedGame;
	public int timeLimit;
	public bool clansOnlyGame;
	public bool useMortars;
	public bool speed2x;
	public int racingLaps;
	public bool racingAmmoDrops;

	public MultiplayerGameConfig()
	{
		this.localPlayerName = string.Empty;
		this.localPlayerClanTag = string.Empty;
		this.hour = 12;
	}

	public virtual void Copy(MultiplayerGameConfig config)
	{
		if (config.localPlayerShip != null) {
			// A new MultiplayerShipInfo is created with only id, localIndex, uid and save copied,
			// so the two configs do not share the ship object.
			this.localPlayerShip = new MultiplayerShipInfo();
			this.localPlayerShip.id = config.localPlayerShip.id;
			this.localPlayerShip.localIndex = config.localPlayerShip.localIndex;
			this.localPlayerShip.uid = config.localPlayerShip.uid;
			this.localPlayerShip.save = config.localPlayerShip.save;
		} else {
			this.localPlayerShip = null;
		}
		// The remaining fields are assigned directly.
		this.localPlayerName = config.localPlayerName;
		this.localPlayerClanId = config.localPlayerClanId;
		this.localPlayerClanTag = config.localPlayerClanTag;
		this.map = config.map;
		this.hour = config.hour;
		this.allowStorm = config.allowStorm;
		this.playersCount = config.playersCount;
		this.gameType = config.gameType;
		this.onlyLANSession = config.onlyLANSession;
		this.reservedGame = config.reservedGame;
		this.timeLimit = config.timeLimit;
		this.clansOnlyGame = config.clansOnlyGame;
		this.useMortars = config.useMortars;
		this.speed2x = config.speed2x;
		this.racingLaps = config.racingLaps;
		this.racingAmmoDrops = config.racingAmmoDrops;
	}
}

[Serializable]
public class MultiplayerPlayer
{
	public int networkNum;

	public string name;
	public uint clanId;
	public string clanTag;
	public uint accountUID;
	public string publicIP;
	public MultiplayerTeam team;
	public int requestChangeTeam;
	public eParty party;
	public List<MultiplayerShipInfo> selectedShips;
	public bool isReady;

	public uint initHoldRand;
	public uint holdRand;
	public int startingLevel;
	public bool isPaused;
	public float setPausedTimeUnscaled;

	public int lastPlayerPositionPacketNum;
	public int lastAIPositionPacketNum;
	public bool lostShips;
	public bool defeat;
	public bool victory;
	public bool draw;

	public int controlledShipMultiplayerID;

	public bool isDetectedCheating;

	public bool requestingRevenge;
	public bool readyStartRevenge;
	
	public DateTime startTimeOutsideAllowedArea;
	public float lastSendOutsideAllowedAreaTime;

	public int racingCheckpointIndex;
	public int racingCheckpointLaps;
	public int racingCheckpointPlace;
	public int racingFinishPlaceLocal;
	public int racingFinishPlace;

	/// <summary>
	/// requestChangeTeam, controlledShipMultiplayerID and racingCheckpointIndex start at -1 instead
	/// of 0, and the outside-area start time starts at DateTime.MinValue.
	/// </summary>
	public MultiplayerPlayer()
	{
		name = string.Empty;
		clanTag = string.Empty;
		publicIP = string.Empty;
		requestChangeTeam = -1;
		party = eParty.netPlayer1;
		selectedShips = new List<MultiplayerShipInfo>();
		controlledShipMultiplayerID = -1;
		startTimeOutsideAllowedArea = DateTime.MinValue;
		racingCheckpointIndex = -1;

	}
	
}
