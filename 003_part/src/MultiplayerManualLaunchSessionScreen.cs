/*
 * Drives the pre-game lobby screen of a manually launched multiplayer session. It reads the shared
 * MultiplayerGame.instance to fill in a game summary, a scrollable list of players with their
 * ships, pings and teams, and the host's controls for kicking players and starting the game.
 * OnEnable and OnGameChangedPlayers rebuild the view through UpdateGameInfo and UpdatePlayers.
 * UpdatePlayers also rebuilds currPlayers, which the ping refresh, scrolling, team, kick and start
 * handlers all index with firstVisibleIndex plus a line number. Update blinks the chat button and
 * refreshes pings once a second.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MultiplayerManualLaunchSessionScreen : MonoBehaviour
{
	public MultiplayerSession session;

	/// <summary>
	/// Each per-line array (texts, ship texts, pings, team and kick buttons) is indexed by the same
	/// visible line number, so all of them need at least playersTexts.Length entries.
	/// </summary>
	public TextMesh[] playersTexts;

	public TextMesh[] playersShipsTexts;

	public TextMesh[] playersPingTexts;

	public GameObject[] playersTeamAButtons;

	public GameObject[] playersTeamBButtons;

	public GameObject[] playersKillButtons;

	public GameObject startButton;

	public CloudSave_Checkbox readyCheckbox;

	public GameObject buttonScrollPrev;

	public GameObject buttonScrollNext;

	public TextMesh gameInfoText;

	public TextMesh gameInfo2Text;

	public GameObject[] showChatButtonItems;

	public GameObject killPlayerConfirmWindow;

	public TextMesh killPlayerConfirmText;

	public CloudSave_Checkbox killPlayerBanCheckBox;

	public Color pingColorLow = new Color(0f, 0.7f, 0f);

	public Color pingColorMedium = new Color(0.86f, 0.86f, 0f);

	public Color pingColorHigh = new Color(1f, 0f, 0f);

	public GameObject shopButton;

	/// <summary>
	/// Seconds that StartBlinkTime is asked to blink a control when an action is refused.
	/// </summary>
	protected float notReadyBlinkTime = 3f;

	/// <summary>
	/// True for game types where all players share one team; it hides both team buttons and skips
	/// the empty-team check in OnStart.
	/// </summary>
	protected bool noTeamsMode;

	/// <summary>
	/// Index into currPlayers of the player shown on the first visible line.
	/// </summary>
	protected int firstVisibleIndex;

	/// <summary>
	/// Local player first, then the others in MultiplayerGame order; rebuilt on every UpdatePlayers
	/// call.
	/// </summary>
	protected MultiplayerPlayer[] currPlayers;

	protected float blinkChatButtonTime;

	/// <summary>
	/// Number of times the chat items still have to reappear before blinking stops.
	/// </summary>
	protected float blinkChatButtonCount;

	/// <summary>
	/// Network number of the player awaiting kick confirmation, or 0 when none is pending.
	/// </summary>
	protected int killPlayerNetworkNum;

	protected int pingDisplayLow;

	protected int pingDisplayMedium;

	protected float lastUpdatePingTime;

	/// <summary>
	/// Kick button positions as placed in the scene, captured once so they can be restored after
	/// Battleships mode moves them.
	/// </summary>
	protected Vector3[] killButtonsPos;

	public virtual void Awake()
	{
		// Ping thresholds, used as inclusive upper bounds for the low and medium colors in
		// UpdatePlayerPing.
		pingDisplayLow = GameConfig.GetConfigValueAsInt("MultiplayerPingDisplayLow");
		pingDisplayMedium = GameConfig.GetConfigValueAsInt("MultiplayerPingDisplayMedium");
	}

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
		// A screen disabled mid-blink could leave the chat items hidden, so blinking is reset and
		// every item is made visible again.
		this.blinkChatButtonCount = 0f;
		this.blinkChatButtonTime = 0f;
		for (int i = 0; i < this.showChatButtonItems.Length; i++)
		{
			GameObject item = this.showChatButtonItems[i];
			item.GetComponent<Renderer>().enabled = true;
		}
		// Captured only on the first enable, before any Battleships repositioning, so the stored
		// positions stay the scene's originals.
		if (this.killButtonsPos == null)
		{
			this.killButtonsPos = new Vector3[this.playersKillButtons.Length];
			for (int j = 0; j < this.playersKillButtons.Length; j++)
			{
				this.killButtonsPos[j] = this.playersKillButtons[j].transform.localPosition;
			}
		}
		this.noTeamsMode = false;
		if (MultiplayerConfig.IsPlayersInOneTeamGameType(MultiplayerGame.instance.GetGameConfig().gameType))
		{
			this.noTeamsMode = true;
		}
		this.UpdateGameInfo();
		this.UpdatePlayers();
		this.lastUpdatePingTime = Time.time;
		// Battleships hides the ready checkbox and marks the local player ready automatically, and
		// each kick button takes the spot of that line's team A button.
		if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
		{
			this.readyCheckbox.gameObject.SetActive(false);
            StartCoroutine(SwitchReadyOnStart());
            for (int k = 0; k < this.playersKillButtons.Length; k++)
			{
				this.playersKillButtons[k].transform.localPosition = this.playersTeamAButtons[k].transform.localPosition;
			}
		}
		else
		{
			this.readyCheckbox.gameObject.SetActive(true);
			for (int l = 0; l < this.playersKillButtons.Length; l++)
			{
				this.playersKillButtons[l].transform.localPosition = this.killButtonsPos[l];
			}
		}
	}

	public virtual IEnumerator SwitchReadyOnStart()
	{
		// The short delay lets this enable finish before the checkbox is ticked and OnReady sends
		// the ready state.
		yield return new WaitForSeconds(0.1f);
		this.readyCheckbox.isChecked = true;

		this.OnReady();
    }

	public virtual void Update()
	{
		this.StepBlinkChatButton();
		// Pings are refreshed at most once per second, not every frame.
		if (Time.time - this.lastUpdatePingTime > 1f)
		{
			this.lastUpdatePingTime = Time.time;
			this.UpdatePlayersPing();
		}
	}

	public virtual void UpdateGameInfo()
	{
		if (MultiplayerGame.instance)
		{
			if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
			{
				this.gameInfo2Text.text = string.Empty;
				this.gameInfo2Text.gameObject.SendMessage("TextChanged");
				// Battleships puts game type and player count on the first line, then time limit
				// and the reserved flag on the second.
				this.gameInfoText.text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), MultiplayerGame.instance.GetGameConfig().gameType)) + " - " + Trl.Get("tNetPlayersCountLabel") + " " + MultiplayerGame.instance.GetPlayers().Count + "/" + MultiplayerGame.instance.GetGameConfig().playersCount;
				string timeLimitInfo = Trl.Get("tNetTimeLimitShortLabel") + " " + ((MultiplayerGame.instance.GetGameConfig().timeLimit > 0) ? Trl.GetFormat("tNetTimeLimitBattleshipsFormat", MultiplayerGame.instance.GetGameConfig().timeLimit.ToString()) : Trl.Get("tNetTimeLimitNone"));
				if (MultiplayerGame.instance.GetGameConfig().reservedGame)
				{
					timeLimitInfo = timeLimitInfo + " - " + Trl.Get("tNetHostReservedLabel");
				}
				this.gameInfo2Text.text = timeLimitInfo;
				this.gameInfo2Text.gameObject.SendMessage("TextChanged");
			}
			else
			{
				string modeInfo = null;
				// PvE shows the human player count with the matching AI ship count, and Racing
				// shows the map name with its lap count.
				if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE)
				{
					modeInfo = Trl.GetFormat("tNetPlayerCountFormat", MultiplayerGame.instance.GetGameConfig().playersCount.ToString(), PlayerMulti.GetAIShipsCountForPlayersCount(MultiplayerGame.instance.GetGameConfig().gameType, MultiplayerGame.instance.GetGameConfig().playersCount).ToString());
				}
				else if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing)
				{
					modeInfo = Trl.GetFormat("tNetMapNameRacing_" + MultiplayerGame.instance.GetGameConfig().map, MultiplayerGame.instance.GetGameConfig().racingLaps.ToString());
				}
				else
				{
					// Other types show two even team sizes, e.g. playersCount 8 gives "4" and "4".
					modeInfo = Trl.GetFormat("tNetPlayerCountFormat", (MultiplayerGame.instance.GetGameConfig().playersCount / 2).ToString(), (MultiplayerGame.instance.GetGameConfig().playersCount / 2).ToString());
				}
				this.gameInfoText.text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), MultiplayerGame.instance.GetGameConfig().gameType)) + " - " + modeInfo + " - " + Trl.Get("tNetPlayersCountLabel") + " " + MultiplayerGame.instance.GetPlayers().Count + "/" + MultiplayerGame.instance.GetGameConfig().playersCount + " - " + Trl.Get("tNetTimeLimitShortLabel") + " " + ((MultiplayerGame.instance.GetGameConfig().timeLimit > 0) ? Trl.GetFormat("tNetTimeLimitFormat", MultiplayerGame.instance.GetGameConfig().timeLimit.ToString()) : Trl.Get("tNetTimeLimitNone"));
				this.gameInfoText.gameObject.SendMessage("TextChanged");
				string options = string.Empty;
				if (MultiplayerGame.instance.GetGameConfig().reservedGame || MultiplayerGame.instance.GetGameConfig().clansOnlyGame)
				{
					if (MultiplayerGame.instance.GetGameConfig().reservedGame)
					{
						options += Trl.Get("tNetHostReservedLabel");
					}
					if (MultiplayerGame.instance.GetGameConfig().clansOnlyGame)
					{
						if (options.Length > 0)
						{
							options += ", ";
						}
						options += Trl.Get("tNetHostClansOnlyLabel");
					}
				}
				// Options so far are joined with ", " and a separator is added before the mortars
				// label, which is always present.
				if (options.Length > 0)
				{
					options += ", ";
				}
				if (MultiplayerGame.instance.GetGameConfig().useMortars)
				{
					options += Trl.Get("tNetMortarsOnLabel");
				}
				else
				{
					options += Trl.Get("tNetMortarsOffLabel");
				}
				if (MultiplayerGame.instance.GetGameConfig().speed2x)
				{
					if (options.Length > 0)
					{
						options += ", ";
					}
					options += Trl.Get("tNetSpeed2xOnLabel");
				}
				if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing)
				{
					if (options.Length > 0)
					{
						options += ", ";
					}
					options += ((!MultiplayerGame.instance.GetGameConfig().racingAmmoDrops) ? Trl.Get("tNetAmmoDropsOffLabel") : Trl.Get("tNetAmmoDropsOnLabel"));
				}
				this.gameInfo2Text.text = options;
				this.gameInfo2Text.gameObject.SendMessage("TextChanged");
			}
		}
		else
		{
			this.gameInfoText.text = string.Empty;
			this.gameInfo2Text.text = string.Empty;
		}
	}

	public virtual void UpdatePlayers()
	{
		int line = 0;
		int index = 0;
		MultiplayerPlayer localPlayer = null;
		if (MultiplayerGame.instance)
		{
			// Keeps the window full when players leave, e.g. 10 players with 6 lines and
			// firstVisibleIndex 7 gives 7+6>10, so it is clamped to max(10-6, 0) = 4.
			if (this.firstVisibleIndex + this.playersTexts.Length > MultiplayerGame.instance.GetPlayers().Count)
			{
				this.firstVisibleIndex = Mathf.Max(MultiplayerGame.instance.GetPlayers().Count - this.playersTexts.Length, 0);
			}
			this.currPlayers = new MultiplayerPlayer[MultiplayerGame.instance.GetPlayers().Count];
			for (int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
			{
				if (MultiplayerGame.instance.GetPlayers()[i].networkNum == MultiplayerGame.instance.LocalPlayerNum())
				{
					localPlayer = MultiplayerGame.instance.GetPlayers()[i];
					this.currPlayers[index++] = MultiplayerGame.instance.GetPlayers()[i];
					break;
				}
			}
			for (int j = 0; j < MultiplayerGame.instance.GetPlayers().Count; j++)
			{
				if (MultiplayerGame.instance.GetPlayers()[j].networkNum != MultiplayerGame.instance.LocalPlayerNum())
				{
					this.currPlayers[index++] = MultiplayerGame.instance.GetPlayers()[j];
				}
			}
			index = this.firstVisibleIndex;
			for (int k = this.firstVisibleIndex; k < this.currPlayers.Length; k++)
			{
				this.UpdatePlayer(line, this.currPlayers[k]);
				line++;
				index++;
				if (line >= this.playersTexts.Length)
				{
					break;
				}
			}
		}
		// Lines with no player are hidden.
		while (line < this.playersTexts.Length)
		{
			this.UpdatePlayer(line, null);
			line++;
		}
		if (localPlayer != null)
		{
			// Mirrors the stored ready state into the checkbox, and the shop button is only
			// offered while not ready.
			this.readyCheckbox.isChecked = localPlayer.isReady;
		}
		if (this.shopButton)
		{
			this.shopButton.SetActive(!this.readyCheckbox.isChecked);
		}
		if (MultiplayerGame.instance)
		{
			this.startButton.gameObject.SetActive(MultiplayerGame.instance.IsServer());
		}
		this.buttonScrollPrev.SetActive(this.firstVisibleIndex > 0);
		// Next is offered only while players remain below the last visible line.
		this.buttonScrollNext.SetActive(this.firstVisibleIndex + this.playersTexts.Length < this.currPlayers.Length);
	}

	public virtual void UpdatePlayersPing()
	{
		if (!MultiplayerGame.instance || this.currPlayers == null)
		{
			return;
		}
		int index = this.firstVisibleIndex;
		int line = 0;
		// Walks only the visible lines, mapping currPlayers index firstVisibleIndex+line to that
		// line.
		for (int i = index; i < this.currPlayers.Length; i++)
		{
			this.UpdatePlayerPing(this.currPlayers[i], line);
			line++;
			index++;
			if (line >= this.playersTexts.Length)
			{
				return;
			}
		}
	}

	public virtual void UpdatePlayer(int idxLine, MultiplayerPlayer player)
	{
		// A null player or no running game hides every widget on the line.
		if (!MultiplayerGame.instance || RuntimeServices.EqualityOperator(player, null))
		{
			this.playersTexts[idxLine].gameObject.SetActive(false);
			this.playersShipsTexts[idxLine].gameObject.SetActive(false);
			this.playersPingTexts[idxLine].gameObject.SetActive(false);
			this.playersTeamAButtons[idxLine].SetActive(false);
			this.playersTeamBButtons[idxLine].SetActive(false);
			this.playersKillButtons[idxLine].SetActive(false);
		}
		else
		{
			this.playersTexts[idxLine].gameObject.SetActive(true);
			this.playersTexts[idxLine].text = MultiplayerGame.GetNameWithClan(player);
			if (player.isReady)
			{
				this.playersTexts[idxLine].text += " " + Trl.Get("tNetPlayerInfoReady");
			}
			if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
			{
				this.playersShipsTexts[idxLine].gameObject.SetActive(false);
			}
			else
			{
				this.playersShipsTexts[idxLine].gameObject.SetActive(true);
				this.playersShipsTexts[idxLine].text = Trl.Get("tNetPlayerInfoShipsLabel") + " ";
				// Groups selected ships by id in first-seen order, so ids [A, B, A] show as "2x" A
				// followed by B, each with its type, tier and an optional civil label.
				List<MultiplayerShipInfo> shipTypes = new List<MultiplayerShipInfo>();
				List<int> counts = new List<int>();
                for (int i = 0; i < player.selectedShips.Count; i++)
                {
					int j;
					for (j = 0; j < shipTypes.Count; j++)
					{
						if (shipTypes[j].id == player.selectedShips[i].id)
						{
							counts[j]++;
							break;
						}
					}
					if (j >= shipTypes.Count)
					{
						shipTypes.Add(player.selectedShips[i]);
						counts.Add(1);
					}
				}
                for (int i = 0; i < shipTypes.Count; i++)
                {
                    if (i > 0)
                    {
                        this.playersShipsTexts[idxLine].text += ", ";
                    }
                    if (counts[i] > 1)
                    {
                        this.playersShipsTexts[idxLine].text += counts[i] + "x ";
                    }
                    this.playersShipsTexts[idxLine].text += Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), ShipData.Get(shipTypes[i].id).type)) + " - " + Trl.GetFormat("tNetTierInfoFormat", ShipData.GetTierName(ShipData.GetTierFromTypeID(shipTypes[i].id)));
                    if (MultiplayerSession.IsCivilTier(shipTypes[i].id))
                    {
                        this.playersShipsTexts[idxLine].text += " " + Trl.Get("tNetCivilShipLabel");
                    }
				}
				if (player.selectedShips.Count == 0)
				{
					this.playersShipsTexts[idxLine].text += Trl.Get("tNetShipsSelectingInfo");
				}
			}
			this.playersPingTexts[idxLine].gameObject.SetActive(true);
			this.UpdatePlayerPing(player, idxLine);
			// In a two-player game, or when a client looks at someone else's line, team buttons
			// are shown but disabled so only the host or the player themself can switch teams.
			if (MultiplayerGame.instance.GetGameConfig().playersCount == 2 || (!MultiplayerGame.instance.IsServer() && player.networkNum != MultiplayerGame.instance.LocalPlayerNum()))
			{
				this.playersTeamAButtons[idxLine].SetActive(true);
				this.playersTeamBButtons[idxLine].SetActive(true);
				this.playersTeamAButtons[idxLine].SendMessage("SetEnabled", false);
				this.playersTeamBButtons[idxLine].SendMessage("SetEnabled", false);
			}
			else
			{
				this.playersTeamAButtons[idxLine].SetActive(true);
				this.playersTeamBButtons[idxLine].SetActive(true);
				this.playersTeamAButtons[idxLine].SendMessage("SetEnabled", true);
				this.playersTeamBButtons[idxLine].SendMessage("SetEnabled", true);
			}
			// Only the button matching the player's current team stays active, and neither is
			// active in single-team modes.
			this.playersTeamAButtons[idxLine].SetActive(!this.noTeamsMode && player.team == MultiplayerTeam.TeamA);
			this.playersTeamBButtons[idxLine].SetActive(!this.noTeamsMode && player.team == MultiplayerTeam.TeamB);
			// Only the host of a reserved game sees kick buttons, and never on their own line.
			if (MultiplayerGame.instance.GetGameConfig().reservedGame && MultiplayerGame.instance.IsServer() && player.networkNum != MultiplayerGame.instance.LocalPlayerNum())
			{
				this.playersKillButtons[idxLine].SetActive(true);
			}
			else
			{
				this.playersKillButtons[idxLine].SetActive(false);
			}
		}
	}

	public virtual void OnGameChangedPlayers()
	{
		// Change notices that arrive while the screen is inactive are ignored; OnEnable rebuilds
		// everything anyway.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.UpdateGameInfo();
		this.UpdatePlayers();
	}

	public virtual void OnScrollPrev()
	{
		if (this.firstVisibleIndex > 0)
		{
			this.firstVisibleIndex--;
		}
		this.UpdatePlayers();
	}

	public virtual void OnScrollNext()
	{
		if (this.firstVisibleIndex + this.playersTexts.Length < this.currPlayers.Length)
		{
			this.firstVisibleIndex++;
		}
		this.UpdatePlayers();
	}

	/// <summary>
	/// Only the team A button is active for a team A player, so clicking it moves that player to
	/// team B; OnClickTeamB does the reverse.
	/// </summary>
	public virtual void OnClickTeamA(int lineIdx)
	{
		this.OnSetTeam(lineIdx, MultiplayerTeam.TeamB);
	}

	public virtual void OnClickTeamB(int lineIdx)
	{
		this.OnSetTeam(lineIdx, MultiplayerTeam.TeamA);
	}

	public virtual void OnSetTeam(int lineIdx, MultiplayerTeam team)
	{
		// Overall index 0 holds the local player, who can change their own team; the host can
		// change anyone else's team.
		if (this.firstVisibleIndex + lineIdx == 0)
		{
			// A ready player cannot change teams, and the ready checkbox blinks instead.
			if (MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerReady())
			{
				this.readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", this.notReadyBlinkTime);
			}
			else if (MultiplayerGame.instance)
			{
				MultiplayerGame.instance.SetLocalPlayerTeam(team);
			}
		}
		else if (MultiplayerGame.instance && MultiplayerGame.instance.IsServer())
		{
			if (MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerReady())
			{
				this.readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", this.notReadyBlinkTime);
			}
			else
			{
				if (this.currPlayers == null || this.firstVisibleIndex + lineIdx < 0 || this.firstVisibleIndex + lineIdx >= this.currPlayers.Length)
				{
					return;
				}
				MultiplayerGame.instance.SetPlayerTeam(this.currPlayers[this.firstVisibleIndex + lineIdx].networkNum, team);
			}
		}
	}

	public virtual void OnClickKill(int lineIdx)
	{
		// Converts the visible line to a currPlayers index; the local player cannot be kicked.
		int index = this.firstVisibleIndex + lineIdx;
		if (index < 0 || index >= this.currPlayers.Length || (MultiplayerGame.instance && this.currPlayers[index].networkNum == MultiplayerGame.instance.LocalPlayerNum()))
		{
			return;
		}
		// The network number is stored instead of the index, so confirmation still finds the right
		// player if currPlayers is rebuilt while the window is open.
		this.killPlayerNetworkNum = this.currPlayers[index].networkNum;
		this.killPlayerConfirmText.text = Trl.GetFormat("tNetConfirmRemovePlayerMessage", MultiplayerGame.GetNameWithClan(this.currPlayers[index]));
		this.killPlayerConfirmWindow.SetActive(true);
		this.killPlayerConfirmText.gameObject.SendMessage("TextChanged");
		this.killPlayerBanCheckBox.isChecked = false;
	}

	public virtual void OnConfirmKillPlayer()
	{
		for (int i = 0; i < this.currPlayers.Length; i++)
		{
			if (this.killPlayerNetworkNum == this.currPlayers[i].networkNum)
			{
				// The session ban parameter is only updated for players with a nonzero account id;
				// with the ban box ticked the id joins the stored banned list, otherwise it is
				// appended with ";" to that list only for this session parameter.
				if (currPlayers[i].accountUID != 0L)
				{
                    string bannedList = string.Empty;
					if (this.killPlayerBanCheckBox.isChecked)
					{
						Player.AddNetBannedPlayerID(this.currPlayers[i].accountUID, this.currPlayers[i].name);
						bannedList = MultiplayerSession.GetBannedPlayersCustomParamsList();
					}
					else
					{
						bannedList = MultiplayerSession.GetBannedPlayersCustomParamsList();
						if (bannedList.Length > 0)
						{
							bannedList += ";";
						}
						bannedList += this.currPlayers[i].accountUID.ToString();
					}
					if (session.GetNetSession() != null)
					{
						session.GetNetSession().UpdateCustomParams(3, bannedList);
					}
				}
				// Removal happens even when no account id exists, and if the player has already
				// left the loop finds nothing and does nothing.
				MultiplayerGame.instance.RemovePlayerFromSessionByHost(this.killPlayerNetworkNum);
				break;
			}
		}
		this.killPlayerNetworkNum = 0;
	}

	public virtual void UpdatePlayerPing(MultiplayerPlayer player, int idxLine)
	{
		int ping = 0;
		// The local player's ping stays 0, so their ping text is blank.
		if (MultiplayerGame.instance && player.networkNum != MultiplayerGame.instance.LocalPlayerNum())
		{
			ping = MultiplayerGame.instance.GetPlayerRTT(player.networkNum);
		}
		// With thresholds of 100 and 200, a ping of 150 fails the low check and passes the medium
		// one, so it gets the medium color.
		if (ping > 0)
		{
			this.playersPingTexts[idxLine].text = Trl.GetFormat("tNetPingInfo", ping.ToString());
			if (ping <= this.pingDisplayLow)
			{
				this.playersPingTexts[idxLine].color = this.pingColorLow;
			}
			else if (ping <= this.pingDisplayMedium)
			{
				this.playersPingTexts[idxLine].color = this.pingColorMedium;
			}
			else
			{
				this.playersPingTexts[idxLine].color = this.pingColorHigh;
			}
		}
		else
		{
			this.playersPingTexts[idxLine].text = string.Empty;
		}
	}

	public virtual void OnBack()
	{
		this.session.OnBackFromManualLaunchSessionScreen();
	}

	public virtual void OnShowSessionChat()
	{
		this.session.OnOpenSessionChat();
	}

	public virtual void BlinkChatButton()
	{
		// Restarts five reappearances; the first toggle comes 0.8 s later unless a blink is
		// already scheduled.
		this.blinkChatButtonCount = 5f;
		if (this.blinkChatButtonTime == 0f)
		{
			this.blinkChatButtonTime = Time.time + 0.8f;
		}
	}

	public virtual void StepBlinkChatButton()
	{
		// Each due step toggles every item's renderer; hidden phases last 0.5 s and shown phases
		// 0.8 s, and the count drops each time the items reappear, so blinking always ends with
		// them visible.
		if (this.blinkChatButtonCount > 0 && Time.time > this.blinkChatButtonTime)
		{
			bool shown = false;
			for (int i = 0; i < this.showChatButtonItems.Length; i++)
			{
				GameObject item = this.showChatButtonItems[i];
				item.GetComponent<Renderer>().enabled = !item.GetComponent<Renderer>().enabled;
				shown = item.GetComponent<Renderer>().enabled;
			}
			this.blinkChatButtonTime = Time.time + (shown ? 0.8f : 0.5f);
			if (shown)
			{
				this.blinkChatButtonCount--;
				if (this.blinkChatButtonCount == 0f)
				{
					this.blinkChatButtonCount = 0f;
				}
			}
		}
	}

	public virtual void OnReady()
	{
		if (MultiplayerGame.instance)
		{
			MultiplayerGame.instance.SetLocalPlayerReady(this.readyCheckbox.isChecked);
		}
	}

	public virtual void OnStart()
	{
		// If not everyone is ready, the visible ready checkbox blinks together with the names of
		// unready players on visible lines; the line is the player's index minus
		// firstVisibleIndex.
		if (!MultiplayerGame.instance || !MultiplayerGame.instance.AreAllPlayersReady())
		{
			if (this.readyCheckbox.gameObject.activeSelf)
			{
				this.readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", this.notReadyBlinkTime);
			}
			if (MultiplayerGame.instance && !RuntimeServices.EqualityOperator(this.currPlayers, null))
			{
				for (int i = 0; i < this.currPlayers.Length; i++)
				{
					if (!this.currPlayers[i].isReady && i >= this.firstVisibleIndex && i < this.firstVisibleIndex + this.playersTexts.Length)
					{
						this.playersTexts[i - this.firstVisibleIndex].gameObject.SendMessage("StartBlinkTime", this.notReadyBlinkTime);
					}
				}
			}
			return;
		}
		// With more than one player in a team game, both teams must be non-empty, otherwise every
		// visible player's team button blinks and the game does not start.
		if (!this.noTeamsMode && MultiplayerGame.instance.GetPlayers().Count > 1 && (MultiplayerGame.instance.CountPlayersInTeam(MultiplayerTeam.TeamA) == 0 || MultiplayerGame.instance.CountPlayersInTeam(MultiplayerTeam.TeamB) == 0))
		{
			if (MultiplayerGame.instance && !RuntimeServices.EqualityOperator(this.currPlayers, null))
			{
				for (int j = 0; j < this.currPlayers.Length; j++)
				{
					if (j >= this.firstVisibleIndex && j < this.firstVisibleIndex + this.playersTexts.Length)
					{
						if (this.currPlayers[j].team == MultiplayerTeam.TeamA)
						{
							this.playersTeamAButtons[j - this.firstVisibleIndex].gameObject.SendMessage("StartBlinkTime", this.notReadyBlinkTime);
						}
						else
						{
							this.playersTeamBButtons[j - this.firstVisibleIndex].gameObject.SendMessage("StartBlinkTime", this.notReadyBlinkTime);
						}
					}
				}
			}
			return;
		}
		MultiplayerGame.instance.StartGame();
	}

	public virtual void OnSelectCargoShop()
	{
		this.session.OnSelectCargoShop(true);
	}

	public virtual void OnBackFromCargoShop()
	{
		// Sends the local player's ship cargo once the cargo shop closes.
		if (MultiplayerGame.instance)
		{
			MultiplayerGame.instance.OnSetLocalPlayerShipCargo();
		}
	}

	public virtual void Main()
	{
	}
}
