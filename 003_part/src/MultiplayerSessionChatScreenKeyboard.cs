using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The chat of the game's session, over the lobby or the waiting screen and in the match. Its lines
/// are the multiplayer game's, which sends them to the other players; with teamOnly checked a line
/// goes to the own team only, and team lines show in textColorTeam.
/// </summary>
[System.Serializable]
public class MultiplayerSessionChatScreenKeyboard : ChatScreenKeyboard
{
	public CloudSave_Checkbox teamOnly;

	public override void SendChat(string chatText)
	{
		if (MultiplayerGame.instance) MultiplayerGame.instance.SendChat(chatText, teamOnly && teamOnly.isChecked);
	}

	public override List<string> GetChatLines() { return MultiplayerGame.instance ? MultiplayerGame.instance.GetChatLines() : null; }

	public override List<bool> GetChatLinesForTeamOnly() { return MultiplayerGame.instance ? MultiplayerGame.instance.GetChatLinesForTeamOnly() : null; }
}
