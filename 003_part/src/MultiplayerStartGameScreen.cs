using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The multiplayer menu's start-game screen (UIState.startGameScreen): the player picks the game
/// type, the options MultiplayerConfig lists (players, the racing map with its laps, the time
/// limit) with the game's switches, and the ship to sail; quick start or an own session then starts
/// the game (MultiplayerSession.StartGame). With the selected-ships setting the other ships marked
/// for multiplayer come along (MultiplayerGame.GetLocalSelectedShips). After the quick start's
/// "join and select ship" the session joins its chosen game with the ship picked here.
/// </summary>
[System.Serializable]
public class MultiplayerStartGameScreen : MonoBehaviour
{
	public MultiplayerSession session;
	public TextMesh gameText;
	public TextMesh shipText;
	public CloudSave_Checkbox reservedGame;
	public CloudSave_Checkbox clansOnlyGame;
	public CloudSave_Checkbox useMortars;
	public CloudSave_Checkbox speed2x;
	public CloudSave_Checkbox racingAmmoDrops;

	protected MultiplayerGameConfig config;
	protected int playersIndex;
	protected int timeLimitIndex;
	/// <summary>
	/// The player's ships (indexes of Player.manifest) and the one chosen.
	/// </summary>
	protected List<int> ships = new List<int>();
	protected int shipIndex;
	protected int shipUid = -1;

	public virtual void Awake()
	{
		config = new MultiplayerGameConfig();
		config.map = MultiplayerConfig.defaultMap;
		OnSelectGameType(Array.IndexOf(MultiplayerConfig.gameTypes, MultiplayerConfig.defaultGameType));
	}

	/// <summary>
	/// The player's ships are listed again each time; the ship chosen before stays chosen.
	/// </summary>
	public virtual void OnEnable()
	{
		ships.Clear();
		shipIndex = 0;
		for (int i = 0; i < Player.manifest.Length; i++)
			if (Player.manifest[i].IsShip())
			{
				if (Player.manifest[i].uid == shipUid) shipIndex = ships.Count;
				ships.Add(i);
			}
		UpdateInfo();
	}

	/// <summary>
	/// i: the index in MultiplayerConfig.gameTypes; players and time limit go back to their defaults.
	/// </summary>
	public virtual void OnSelectGameType(int i)
	{
		config.gameType = MultiplayerConfig.gameTypes[i];
		playersIndex = Mathf.Max(0, Array.IndexOf(MultiplayerConfig.GetPlayersCount(config.gameType), MultiplayerConfig.defaultPlayersCount));
		timeLimitIndex = Mathf.Max(0, Array.IndexOf(GetTimeLimits(), config.gameType == eMultiGameType.eMultiGameTypeBattleships ? MultiplayerConfig.defaultTimeLimitBattleships : MultiplayerConfig.defaultTimeLimit));
		UpdateInfo();
	}

	public virtual void OnNextPlayersCount()
	{
		playersIndex = (playersIndex + 1) % MultiplayerConfig.GetPlayersCount(config.gameType).Length;
		UpdateInfo();
	}

	/// <summary>
	/// The racing maps in turn, each with its laps (MultiplayerConfig.racingLaps).
	/// </summary>
	public virtual void OnNextMap()
	{
		config.map = config.map >= MultiplayerConfig.maxMap ? MultiplayerConfig.minMap : config.map + 1;
		UpdateInfo();
	}

	public virtual void OnNextTimeLimit()
	{
		timeLimitIndex = (timeLimitIndex + 1) % GetTimeLimits().Length;
		UpdateInfo();
	}

	public virtual void OnNextShip()
	{
		if (ships.Count == 0) return;
		shipIndex = (shipIndex + 1) % ships.Count;
		UpdateInfo();
	}

	/// <summary>
	/// quick 1: quick start; 0: an own session with its lobby.
	/// </summary>
	public virtual void OnStartGame(int quick)
	{
		config.reservedGame = reservedGame.isChecked;
		config.clansOnlyGame = clansOnlyGame.isChecked;
		config.useMortars = useMortars.isChecked;
		config.speed2x = speed2x.isChecked;
		config.racingAmmoDrops = racingAmmoDrops.isChecked;
		session.StartGame(config, quick != 0);
	}

	protected virtual int[] GetTimeLimits()
	{
		return config.gameType == eMultiGameType.eMultiGameTypeBattleships ? MultiplayerConfig.timeLimitsBattleships : MultiplayerConfig.timeLimits;
	}

	/// <summary>
	/// Takes the choices into the config and shows them: the game, and the ship with its tier.
	/// </summary>
	protected virtual void UpdateInfo()
	{
		config.playersCount = MultiplayerConfig.GetPlayersCount(config.gameType)[playersIndex];
		config.timeLimit = GetTimeLimits()[timeLimitIndex];
		config.racingLaps = MultiplayerConfig.racingLaps[config.map];
		string text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), config.gameType)) + " - " + Trl.Get("tNetPlayersCountLabel") + " " + config.playersCount;
		if (config.gameType == eMultiGameType.eMultiGameTypeRacing)
			text += " - " + Trl.GetFormat("tNetMapNameRacing_" + config.map, config.racingLaps.ToString());
		text += " - " + Trl.Get("tNetTimeLimitShortLabel") + " " + (config.timeLimit <= 0 ? Trl.Get("tNetTimeLimitNone")
			: Trl.GetFormat(config.gameType == eMultiGameType.eMultiGameTypeBattleships ? "tNetTimeLimitBattleshipsFormat" : "tNetTimeLimitFormat", config.timeLimit.ToString()));
		gameText.text = text;
		gameText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

		config.localPlayerShip = new MultiplayerShipInfo();
		shipText.text = string.Empty;
		if (ships.Count == 0) return;
		Manifest m = Player.manifest[ships[shipIndex]];
		config.localPlayerShip.id = m.typeID;
		config.localPlayerShip.uid = m.uid;
		config.localPlayerShip.localIndex = ships[shipIndex];
		shipUid = m.uid;
		shipText.text = m.myName + " - " + Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), ShipData.Get(m.typeID).type))
			+ " - " + Trl.GetFormat("tNetTierInfoFormat", ShipData.GetTierName(ShipData.GetTierFromTypeID(m.typeID)));
		shipText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}
}
