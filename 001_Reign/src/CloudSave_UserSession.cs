using UnityEngine;

/// <summary>
/// The signed-in cloud account of this run: what the log-in stored (mail, password, the server's
/// account data), the session opened with the server and the last known cloud save.
/// </summary>
public static class CloudSave_UserSession
{
	public static string logged_email = string.Empty;
	public static string logged_password = string.Empty;
	public static uint logged_account_id = 0;
	public static string logged_player_name = string.Empty;
	public static uint logged_clan_id = 0;
	public static string logged_clan_tag = string.Empty;

	/// <summary>
	/// Given by the server when the session is opened; empty while none is open.
	/// </summary>
	public static string session_id = string.Empty;

	/// <summary>
	/// The cloud save as last received from or sent to the server; valid when cloudSaveReceived.
	/// </summary>
	public static string cloudSave = string.Empty;
	public static bool cloudSaveReceived = false;

	// Sent by the server with the log-in: gifts of other players, items granted by the game's
	// team, the running tournament.
	public static string add_player_gifts = string.Empty;
	public static string add_sku_items = string.Empty;
	public static string active_tournament_info = string.Empty;

	/// <summary>
	/// When set, entering the cloud screens always signs in with the server again.
	/// </summary>
	public static bool everyCloudEnterLoginsToServer = false;

	/// <summary>
	/// The least time between two background stores of the local save; the server sends it
	/// with the log-in.
	/// </summary>
	public static int minimumDelayBetweenSavesInMinutes = 5;

	const string uidDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	const int uidMinLength = 6;


	public static bool IsLoggedIn ()
	{
		return logged_email.Length > 0;
	}

	/// <summary>
	/// The session with the server is open (the key exchange is a no-op: requests go plain).
	/// </summary>
	public static bool IsEncryptionEstablished ()
	{
		return session_id.Length > 0;
	}

	public static void clearUserAndSession ()
	{
		logged_email = string.Empty;
		logged_password = string.Empty;
		logged_account_id = 0;
		logged_player_name = string.Empty;
		logged_clan_id = 0;
		logged_clan_tag = string.Empty;
		session_id = string.Empty;
		cloudSave = string.Empty;
		cloudSaveReceived = false;
		add_player_gifts = string.Empty;
		add_sku_items = string.Empty;
		active_tournament_info = string.Empty;
	}

	/// <summary>
	/// The account ID as players see and type it: base 36 (0-9, A-Z), at least 6 characters,
	/// e.g. 1000 is "0000RS".
	/// </summary>
	public static string GetStringUIDFromAccountID (uint accountID)
	{
		string uid = string.Empty;
		do {
			uid = uidDigits [(int)(accountID % 36)] + uid;
			accountID /= 36;
		} while (accountID > 0);

		return uid.PadLeft (uidMinLength, '0');
	}

	/// <summary>
	/// Reads a string made by GetStringUIDFromAccountID (any letter case); false, and accountID
	/// unchanged, when it is not one (too short, another character, or too big).
	/// </summary>
	public static bool GetAccountIDFromStringUID (string uid, ref uint accountID)
	{
		if (uid == null || uid.Length < uidMinLength) {
			return false;
		}

		ulong value = 0;
		string upper = uid.ToUpperInvariant ();
		for (int i = 0; i < upper.Length; i++) {
			int digit = uidDigits.IndexOf (upper [i]);
			if (digit < 0) {
				return false;
			}
			value = value * 36 + (ulong)digit;
			if (value > uint.MaxValue) {
				return false;
			}
		}

		accountID = (uint)value;
		return true;
	}
}
