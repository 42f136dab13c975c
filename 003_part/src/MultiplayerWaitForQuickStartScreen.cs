/*
 * Drives the waiting screen shown while a quick-start multiplayer match fills up. Every 0.7
 * seconds Update advances an animated dot suffix and rebuilds two texts: the game summary line
 * from MultiplayerGame.instance, and the status text from the session and the player list. While
 * the local player is alone, UpdateInfo can also fill a fixed set of buttons with other sessions
 * from the master list, but only for a limited time. The tier comparison made during that pass
 * decides what OnJoinOtherSession does when one is picked. A separate counter, armed by
 * BlinkChatButton and stepped every frame, blinks the chat button renderers.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MultiplayerWaitForQuickStartScreen : MonoBehaviour
{
	public MultiplayerSession session;
	public TextMesh textSession;
	public TextMesh textTips;
	public TextMesh[] sessionsButtonsTexts;
	/// <summary>
	/// Seconds the other-session buttons keep being offered, counted from the first UpdateInfo pass
	/// that offers them.
	/// </summary>
	public int showOtherSessionsMaxTimeSec = 30;
	public TextMesh gameInfoText;
	public GameObject[] showChatButtonItems;

	/// <summary>
	/// Appended to the waiting messages and cycled by Update through " .", " ..", " ...".
	/// </summary>
	protected string dotsSuffix = " .";
	/// <summary>
	/// Time of the last dot step; text is rebuilt only after more than 0.7 seconds have passed
	/// since it.
	/// </summary>
	protected float nextDotTime;

	/// <summary>
	/// Once true, UpdateInfo stops offering other sessions until OnEnable clears it. It is set when
	/// the time window runs out, when no listed host qualifies, or when the offer conditions fail.
	/// </summary>
	protected bool otherSessionsWereNotDisplayed;
	/// <summary>
	/// Zero means the offer window has not started yet.
	/// </summary>
	protected float showOtherSessionsStartTime;
	/// <summary>
	/// Set by UpdateInfo from the first listed host and later read by OnJoinOtherSession.
	/// </summary>
	protected bool otherSessionsMatchingTier;

	/// <summary>
	/// Time after which the next blink toggle may happen; zero when no blink is running.
	/// </summary>
	protected float blinkChatButtonTime;
	/// <summary>
	/// Visible phases still to show before blinking stops.
	/// </summary>
	protected float blinkChatButtonCount;

	public virtual void Start()
	{
		// Tips and all session buttons start hidden; UpdateInfo shows buttons again only when it
		// fills them.
		textTips.gameObject.SetActive(false);
		for(int i = 0; i < sessionsButtonsTexts.Length; i++)
			sessionsButtonsTexts[i].gameObject.transform.parent.gameObject.SetActive(false);

		// Fills both texts at once instead of waiting for the first 0.7 second tick.
		UpdateGameInfo();
		UpdateInfo();
	}

	public virtual void OnEnable()
	{
		// Cancels any pending blink and turns every chat renderer back on, since a blink may have
		// stopped while they were hidden.
		blinkChatButtonCount = 0;
		blinkChatButtonTime = 0;
		for(int i = 0; i < showChatButtonItems.Length; i++)
			showChatButtonItems[i].GetComponent<Renderer>().enabled = true;

		dotsSuffix = " .";
		// Restarting the dot timer makes the first rebuild in Update come about 0.7 seconds after
		// enabling.
		nextDotTime = Time.time;

		// Each enable gives the other-session offer a fresh time window.
		otherSessionsWereNotDisplayed = false;
		showOtherSessionsStartTime = 0;
	}

	public virtual void Update()
	{
		// Blinking runs every frame; the text rebuild below is throttled.
		StepBlinkChatButton();

		if (Time.time - nextDotTime <= 0.7f)
			return;

		nextDotTime = Time.time;

		// Trace: " ." becomes " ..", then " ...", then " ...." which has length 5 and resets to "
		// .".
		dotsSuffix += ".";
		if (dotsSuffix.Length > 4)
			dotsSuffix = " .";

		UpdateGameInfo();
		UpdateInfo();
	}

	public virtual void UpdateGameInfo()
	{
		// With no game instance the summary line is cleared.
		if (MultiplayerGame.instance)
		{
			// Battleships has no ship/map part and uses its own time-limit format.
			if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
				gameInfoText.text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), MultiplayerGame.instance.GetGameConfig().gameType)) + " - "
					+ Trl.Get("tNetPlayersCountLabel") + " " + MultiplayerGame.instance.GetPlayers().Count + "/"
					+ MultiplayerGame.instance.GetGameConfig().playersCount + " - "
					+ Trl.Get("tNetTimeLimitShortLabel") + " "
					+ ((MultiplayerGame.instance.GetGameConfig().timeLimit <= 0) ? Trl.Get("tNetTimeLimitNone") : Trl.GetFormat("tNetTimeLimitBattleshipsFormat", MultiplayerGame.instance.GetGameConfig().timeLimit.ToString()));
			else
			{
				string mapName = null;
				// The middle part depends on the mode: PvE shows the player count and the AI ship
				// count for it, and Racing uses a per-map key with the lap count. Other modes
				// split the players into two halves, so playersCount 6 gives 3 and 3.
				if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE)
					mapName = Trl.GetFormat("tNetPlayerCountFormat", MultiplayerGame.instance.GetGameConfig().playersCount.ToString(),
					PlayerMulti.GetAIShipsCountForPlayersCount(MultiplayerGame.instance.GetGameConfig().gameType, MultiplayerGame.instance.GetGameConfig().playersCount).ToString());
				else if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing)
					mapName = Trl.GetFormat("tNetMapNameRacing_" + MultiplayerGame.instance.GetGameConfig().map, MultiplayerGame.instance.GetGameConfig().racingLaps.ToString());
				else
					mapName = Trl.GetFormat("tNetPlayerCountFormat", (MultiplayerGame.instance.GetGameConfig().playersCount / 2).ToString(),
					(MultiplayerGame.instance.GetGameConfig().playersCount / 2).ToString());

				gameInfoText.text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), MultiplayerGame.instance.GetGameConfig().gameType)) + " - "
					+ mapName + " - "
					+ Trl.Get("tNetPlayersCountLabel") + " " + MultiplayerGame.instance.GetPlayers().Count + "/"
					+ MultiplayerGame.instance.GetGameConfig().playersCount + " - "
					+ Trl.Get("tNetTimeLimitShortLabel") + " "
					+ ((MultiplayerGame.instance.GetGameConfig().timeLimit <= 0) ? Trl.Get("tNetTimeLimitNone") : Trl.GetFormat("tNetTimeLimitFormat", MultiplayerGame.instance.GetGameConfig().timeLimit.ToString()));
			}

			// Lets components on the text object react to the new text.
			gameInfoText.gameObject.SendMessage("TextChanged");
		}
		else
			gameInfoText.text = String.Empty;
	}

	/// <summary>
	/// Builds the status text in order: the local ship line, then either a searching message or the
	/// joined players plus a waiting/starting message, then possibly the offer of other sessions.
	/// </summary>
	public virtual void UpdateInfo()
	{
		int i;

		string text = null;
		string otherPlayersText = String.Empty;
		// Counts the local player; each other player listed below adds one.
		int playerCount = 1;

		string shipTypeName = null;
		string shipTierName = null;
		string sessionGameModeName = null;
		string joinStringFormat = null;

		text = String.Empty;
		string joinedPlayerText;

		if (session.GetGameConfig() != null)
		{
			if (session.GetGameConfig() != null && session.GetGameConfig().gameType != eMultiGameType.eMultiGameTypeBattleships)
			{
				// A negative uid means no ship is chosen yet, so placeholders are shown instead.
				if (session.GetGameConfig().localPlayerShip.uid >= 0)
				{
					shipTypeName = Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), ShipData.Get(session.GetGameConfig().localPlayerShip.id).type));
					shipTierName = ShipData.GetTierName(ShipData.GetTierFromTypeID(session.GetGameConfig().localPlayerShip.id));
					if (MultiplayerSession.IsCivilTier(session.GetGameConfig().localPlayerShip.id))
						shipTierName = shipTierName + " " + Trl.Get("tNetCivilShipLabel");
				}
				else
				{
					shipTypeName = Trl.Get("tNetShipsSelectingInfo");
					shipTierName = "-";
				}

				joinedPlayerText = Trl.GetFormat("tNetOtherSessionFormat2", shipTypeName, shipTierName);
				text += joinedPlayerText;
			}

			text += "\n";
		}

		// In these states the session is still searching for or entering a session, so every
		// session button is hidden.
		if (session.GetGameConfig() != null
			&& (session.GetCurrentSessionState() == MultiSessionState.searchingLanSession
			|| session.GetCurrentSessionState() == MultiSessionState.waitingForSessionsListFromMaster
			|| session.GetCurrentSessionState() == MultiSessionState.joiningToSession
			|| session.GetCurrentSessionState() == MultiSessionState.restarting))
		{
			text += Trl.Get("tNetSearchingForSessions") + dotsSuffix;

			for (i = 0; i < sessionsButtonsTexts.Length; i++)
				sessionsButtonsTexts[i].gameObject.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if (MultiplayerGame.instance)
			{
				for (i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
				{
					// The local player is skipped. Outside Battleships, only players who have
					// selected a ship are listed and counted.
					if (MultiplayerGame.instance.GetPlayers()[i] == MultiplayerGame.instance.GetLocalPlayer())
						continue;

					if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships
						|| MultiplayerGame.instance.GetPlayers()[i].selectedShips.Count > 0)
					{
						if (otherPlayersText.Length > 0)
							otherPlayersText += "\n";

						otherPlayersText += MultiplayerGame.GetNameWithClan(MultiplayerGame.instance.GetPlayers()[i]);
						if (MultiplayerGame.instance.GetGameConfig().gameType != eMultiGameType.eMultiGameTypeBattleships)
							otherPlayersText += " - " + Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), ShipData.Get(MultiplayerGame.instance.GetPlayers()[i].selectedShips[0].id).type));
						// A ping is appended only when it is positive.
						int ping = MultiplayerGame.instance.GetPlayerRTT(MultiplayerGame.instance.GetPlayers()[i].networkNum);
						if (ping > 0)
							otherPlayersText += "     " + Trl.GetFormat("tNetPingInfo", ping.ToString());

						playerCount++;
					}
				}
			}

			if (otherPlayersText.Length > 0)
			{
				text += Trl.Get("tNetJoinedPlayersLabel");
				text += "\n";
				text += otherPlayersText;
				text += "\n";
			}

			// Example: with playersCount 4, a playerCount of 2 gives the plural message with 2,
			// and 3 gives the single-player message. At 4 or more, or with no config, the
			// starting-game message is shown.
			if (session.GetGameConfig() != null && session.GetGameConfig().playersCount > playerCount)
				if (session.GetGameConfig().playersCount - playerCount > 1)
					text += Trl.GetFormat("tNetWaitingForRemainingPlayerMulti", (session.GetGameConfig().playersCount - playerCount).ToString()) + dotsSuffix;
				else
					text += Trl.Get("tNetWaitingForRemainingPlayerOne") + dotsSuffix;
			else
				text += Trl.Get("tNetStartingGame") + dotsSuffix;


			// An offer needs all of these: it has not already ended, the local player is alone,
			// the master list is non-empty with its first host carrying at least two custom
			// params, and a local config exists.
			if (otherSessionsWereNotDisplayed == false && playerCount <= 1
				&& session.GetListHostsFromMaster() != null && session.GetListHostsFromMaster().Count > 0
				&& session.GetListHostsFromMaster()[0].customParams.Length >= 2 && session.GetGameConfig() != null)
			{
				// The first qualifying pass stamps the start time. Later passes end the offer once
				// showOtherSessionsMaxTimeSec is exceeded, though buttons are still filled on that
				// last pass.
				if (showOtherSessionsStartTime == 0)
					showOtherSessionsStartTime = Time.time;
				else if (Time.time - showOtherSessionsStartTime > showOtherSessionsMaxTimeSec)
					otherSessionsWereNotDisplayed = true;

				// Only the first listed host decides the tier match. For example, tiers 3 and 5
				// match with an allowed difference of 2, but not with 1.
				MultiplayerGameConfig config = MultiplayerSession.GetSessionConfigFromCustomParams(session.GetListHostsFromMaster()[0].customParams[1]);
				int currentSessionTier = MultiplayerSession.GetSessionTier(config.localPlayerShip.id);
				int availableSessionTier = MultiplayerSession.GetSessionTier(session.GetGameConfig().localPlayerShip.id);

				otherSessionsMatchingTier = (Mathf.Abs(currentSessionTier - availableSessionTier) <= MultiplayerConfig.GetAllowedTiersDifference(config.gameType));

				var cnt = 0;
				for (i = 0; i < session.GetListHostsFromMaster().Count; i++)
				{
					// Stops once every button is filled; hosts lacking the config param are
					// skipped.
					if (cnt >= sessionsButtonsTexts.Length)
						break;

					if (session.GetListHostsFromMaster()[i].customParams.Length < 2)
						continue;

					config = MultiplayerSession.GetSessionConfigFromCustomParams(session.GetListHostsFromMaster()[i].customParams[1]);
					// Without a tier match, a host is listed only if the player has ships within
					// that host's tier plus or minus the allowed difference.
					if (!otherSessionsMatchingTier && !Player.HaveShipsManifestsAvailableForMultiplayerMatchingTier(MultiplayerSession.GetSessionTier(config.localPlayerShip.id) - MultiplayerConfig.GetAllowedTiersDifference(config.gameType), MultiplayerSession.GetSessionTier(config.localPlayerShip.id) + MultiplayerConfig.GetAllowedTiersDifference(config.gameType)))
						continue;

					sessionsButtonsTexts[cnt].gameObject.transform.parent.gameObject.SetActive(true);

					shipTypeName = Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), ShipData.Get(config.localPlayerShip.id).type));
					shipTierName = ShipData.GetTierName(ShipData.GetTierFromTypeID(config.localPlayerShip.id));
					if (MultiplayerSession.IsCivilTier(config.localPlayerShip.id))
						shipTierName = shipTierName + " " + Trl.Get("tNetCivilShipLabel");
					sessionGameModeName = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), config.gameType));

					string mapName = null;
					if (config.gameType == eMultiGameType.eMultiGameTypePvE)
						mapName = Trl.GetFormat("tNetPlayerCountFormat", config.playersCount.ToString(), PlayerMulti.GetAIShipsCountForPlayersCount(config.gameType, config.playersCount).ToString());
					else if (config.gameType == eMultiGameType.eMultiGameTypeRacing)
						mapName = Trl.GetFormat("tNetMapNameRacing_" + config.map, config.racingLaps.ToString());
					else
						mapName = Trl.GetFormat("tNetPlayerCountFormat", (config.playersCount / 2).ToString(), (config.playersCount / 2).ToString());

					if (config.gameType == eMultiGameType.eMultiGameTypeBattleships)
					{
						joinStringFormat = sessionGameModeName;

						if (config.timeLimit > 0)
							joinStringFormat += " - " + Trl.GetFormat("tNetTimeLimitBattleshipsFormat", config.timeLimit.ToString());
					}
					else
					{
						joinStringFormat = Trl.GetFormat("tNetOtherSessionFormat", shipTypeName,
						shipTierName, sessionGameModeName, mapName);

						if (config.timeLimit > 0)
							joinStringFormat += " - " + Trl.GetFormat("tNetTimeLimitFormat", config.timeLimit.ToString());
					}

					sessionsButtonsTexts[cnt].text = joinStringFormat;
					// Hands the host's localUID to the button's MUI_SetParam handler.
					sessionsButtonsTexts[cnt].gameObject.transform.parent.gameObject.SendMessage("MUI_SetParam", session.GetListHostsFromMaster()[i].localUID);

					cnt++;
				}

				// No host qualified, so the offer ends until the next enable.
				if (cnt == 0)
					otherSessionsWereNotDisplayed = true;
				else if (otherSessionsMatchingTier)
				{
					text += "\n\n";
					text += Trl.Get("tNetInfoOtherSessionOnMasterMatchingShip");
				}
				else
				{
					text += "\n\n";
					text += Trl.Get("tNetInfoOtherSessionOnMasterNotMatchingShip");
				}

				// Hides the buttons left unused after the filled ones.
				for (; cnt < sessionsButtonsTexts.Length; cnt++)
					sessionsButtonsTexts[cnt].gameObject.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				// After the conditions fail once, the offer stays off until OnEnable, even if the
				// player becomes alone again.
				otherSessionsWereNotDisplayed = true;
				for (i = 0; i < sessionsButtonsTexts.Length; i++)
					sessionsButtonsTexts[i].gameObject.transform.parent.gameObject.SetActive(false);
			}
		}

		textSession.text = text;
	}

	public virtual void OnJoinOtherSession(int uid)
	{
		// Depends on the tier match from the most recent offer pass, which is the pass that filled
		// the clicked button.
		if (otherSessionsMatchingTier)
			session.OnRestartAndJoinOtherSession(uid, false);
		else
			session.JoinSessionAndSelectShip(uid);
	}

	public virtual void OnBack() { session.OnBackFromWaitForQuickStartScreen(); }
	public virtual void OnShowSessionChat() { session.OnOpenSessionChat(); }

	public virtual void BlinkChatButton()
	{
		// Re-arming resets the count to five visible phases. A blink already in progress keeps its
		// schedule; otherwise the first toggle comes 0.8 seconds later.
		blinkChatButtonCount = 5;
		if (blinkChatButtonTime == 0)
			blinkChatButtonTime = Time.time + 0.8f;
	}

	public virtual void StepBlinkChatButton()
	{
		if ((blinkChatButtonCount <= 0) || Time.time <= blinkChatButtonTime)
			return;

		// showed ends as the last renderer's new state, so the renderers are expected to toggle in
		// step.
		bool showed = false;
		for (int i = 0; i < showChatButtonItems.Length; i++)
		{
			Renderer rend = showChatButtonItems[i].GetComponent<Renderer>();
			rend.enabled = !rend.enabled;
			showed = rend.enabled;
		}

		// Hidden phases last 0.5 seconds and visible ones 0.8. The count drops on each return to
		// visible, so after the fifth the button stays shown and the timer goes back to zero.
		blinkChatButtonTime = Time.time + (showed ? 0.8f : 0.5f);
		if (showed)
		{
			blinkChatButtonCount--;
			if(blinkChatButtonCount == 0)
				blinkChatButtonTime = 0;
		}
	}
}
