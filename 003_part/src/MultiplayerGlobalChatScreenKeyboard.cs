using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MultiplayerGlobalChatScreenKeyboard : ChatScreenKeyboard {

	// How to use 
	// 1. attach this script to chat sprite right ground that must be expanded to the screen (probably sprite "chat_screen_input_on")
	// 2. set up references - to chat and 
	// 3. looks for the below functions, and create them for specific chat if newscreen is created
	// 4. optionally add screen dependencies - like DisplayWhenMissing etc.
	// 5. create a new screen from your chat_screen_input_on and add screen button from your chat icon
	
	// define references
	public MultiplayerGlobalChat globalChat;
	public TextMesh playersCount;
	
	/// <summary>
	/// Refreshes the count on every enable, so a reopened keyboard does not show a stale number.
	/// </summary>
	public override void OnEnable () {
		base.OnEnable();
		UpdatePlayersCount();
	}
	
	/// <summary>
	/// Sending and the shared line lists go through the global chat, so both keyboards show the
	/// same history.
	/// </summary>
	public override void SendChat (string chatText) { globalChat.SendChat(chatText); }
	public override List<string> GetChatLines() { return globalChat.GetChatLines(); }
	public override List<bool> GetChatLinesForTeamOnly() { return globalChat.GetChatLinesForTeamOnly(); }
	public override void UpdatePlayersCount () { playersCount.text = Trl.GetFormat("tNetPlayersOnChatCountFormat", globalChat.GetPlayersOnChatCount().ToString() ); }
}
