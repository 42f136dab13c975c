using UnityEngine;
using System;

/// <summary>
/// Serializable so Unity and the binary formatter can persist or copy these public fields.
/// </summary>
[System.Serializable]
public class LeaderboardScore
{
	public uint account_id;
	public string playerName = string.Empty;
	public int position;
	public int gamesCnt;
	public int points;
}

[System.Serializable]
public class TournamentInfo
{
	public int type;  		// [RO]
	public int tournament_id; 	// [RO]
	public string official_name = string.Empty; 	// [RO]
	/// <summary>
	/// DateTime.Now is taken when each instance is constructed, so an unset date holds local
	/// creation time, not a value from the service.
	/// </summary>
	public DateTime start_date = DateTime.Now;  		// [RO]
	public DateTime end_date = DateTime.Now;	 		// [RO]
	public int min_type; 		// [RO]
	public int max_type; 		// [RO]
	public string prize_1 = string.Empty;			// [RO]
	public string prize_2 = string.Empty;			// [RO]
	public string prize_3 = string.Empty;			// [RO]
	
	public bool isactive;
	public bool isfinished;
	
	// Array of score entries (the leaderboard)
	public LeaderboardScore[] leaderboard;
};
[System.Serializable]
public class ClanInfo
{
	public uint clan_id;
	public string tag = string.Empty;  		// Clan tag
	public string name = string.Empty;			// Clan name
	public string public_www = string.Empty;		// [Optional, if clan is public] Clan web site
	public string private_www = string.Empty;	// [Optional, if clan is restricted/private] Clan join link for other players (sent only to members)
	public uint owner_id; // Account ID of the player that created this clan
};
[System.Serializable]
public class PlayerMessage
{
	public int id;			// [RO]
	public int type;			// [RO]
	public uint sender_id;//[RO]
	public string sender_name = string.Empty;	// [RO] // ie. "Moderator"
	/// <summary>
	/// Starts as an empty array rather than null, so code reading message parameters can iterate
	/// without a null check.
	/// </summary>
	public string[] @params = new string[0];
	public string message = string.Empty;		// [RO] // ie. "Maintenance will be restarted in 25 hours"
	public DateTime add_date = DateTime.Now;		// [RO]
}
