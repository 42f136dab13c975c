/*
 * Runs a global multiplayer chat room. Opening the chat clears the stored history, shows one of
 * two keyboard screens, asks the session to create networking and joins the chat room on the
 * current port with this object's two callbacks registered. Messages and player counts that arrive
 * for that port are stored here and passed to whichever keyboard is active, and the keyboards read
 * them back through the getters. Closing cancels any active keyboard, leaves the room and hands
 * control back to the session.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MultiplayerGlobalChat : MonoBehaviour {

	// How to use:
	// This script allows a screen to accept a basic multiplayer mode game chat functionality
	// It contains just the screens related functions
	public MultiplayerSession session;
	public MultiplayerGlobalChatScreenKeyboard chatKeyboard;
	public MultiplayerGlobalChatScreenKeyboard chatInputKeyboard;
	protected int currentRoomPort = 0;
	protected List<string> chatLines = new List<string>();
	/// <summary>
	/// Runs parallel to chatLines, so entry i flags line i. This class only ever adds false.
	/// </summary>
	protected List<bool> chatLinesForTeamOnly = new List<bool>();
	protected int playersOnChatCount = 0;
	
	// Use this for initialization
	public virtual void Start () {
		// The room is always the first configured chat port. Callbacks that report any other port
		// are ignored.
		currentRoomPort = EvvoVo.NetConfig.chatRoomPorts[0];
	}
	
	public virtual void OpenChat () {
		// History and count are reset on every open, so each chat session starts empty.
		chatLines.Clear();
		chatLinesForTeamOnly.Clear();
		playersOnChatCount = 0;
		
		// The shared ChatScreenKeyboard flag decides whether the input-only keyboard is shown
		// instead of the full one.
		MultiplayerGlobalChatScreenKeyboard currentKeyboard = ChatScreenKeyboard.showInputOnlyKeyboard ? chatInputKeyboard : chatKeyboard;
		
		// display the keyboard
		currentKeyboard.gameObject.SetActive(true);
		// also connect here to the chat room
		if (session) session.CreateNetworking();
		if (EvvoVo.ZENMERONet.Instance) EvvoVo.ZENMERONet.Instance.ConnectToChatRoom(currentRoomPort,
			CloudSave_UserSession.logged_account_id, MultiplayerConfig.AddClanToName(CloudSave_UserSession.logged_player_name, CloudSave_UserSession.logged_clan_tag), ChangedPlayersCallback, ChatCallback);
	}
	
	public virtual void CloseChat () {
		if (chatKeyboard && chatKeyboard.gameObject.activeInHierarchy) chatKeyboard.CancelKeyboard();
		if (chatInputKeyboard && chatInputKeyboard.gameObject.activeInHierarchy) chatInputKeyboard.CancelKeyboard();
		if (EvvoVo.ZENMERONet.Instance!=null) EvvoVo.ZENMERONet.Instance.DisconnectFromChat(currentRoomPort);
		if (session) session.OnBackFromGlobalChat();
	}
	
	public virtual void SendChat (string chatText ) {
		if (EvvoVo.ZENMERONet.Instance!=null) EvvoVo.ZENMERONet.Instance.SendTextToChatRoom(currentRoomPort, chatText);
	}

	public virtual List<string> GetChatLines() { return chatLines; }
	
	public virtual List<bool> GetChatLinesForTeamOnly() { return chatLinesForTeamOnly; }
	
	public virtual int GetPlayersOnChatCount () {	return playersOnChatCount; }
	
	public virtual void ChangedPlayersCallback (int port, int playersCnt) {
		if (port == currentRoomPort) {
			playersOnChatCount = playersCnt;
			// Only an active keyboard is refreshed here. An inactive one reads the count when it
			// is next enabled.
			if (chatKeyboard.gameObject.activeInHierarchy) chatKeyboard.UpdatePlayersCount();
			if (chatInputKeyboard.gameObject.activeInHierarchy) chatInputKeyboard.UpdatePlayersCount();
			}
	}
	
	public virtual void ChatCallback (int port, uint playerId, string playerName, string chatText) {
		if (port == currentRoomPort) {
			// Sender and text are stored as one line, so P1 sending "hi" becomes "P1: hi".
			chatLines.Add(playerName + ": " + chatText);
			chatLinesForTeamOnly.Add(false);
			if (chatKeyboard.gameObject.activeInHierarchy) chatKeyboard.OnReceivedMultiplayerChat();
			if (chatInputKeyboard.gameObject.activeInHierarchy) chatInputKeyboard.OnReceivedMultiplayerChat();
		}
	}
}
