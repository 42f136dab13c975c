using UnityEngine;

/// <summary>
/// Settings of the cloud save. The server's address is read from Resources/GameConfig.txt
/// (key CloudSaveServerURL; it points at this machine).
/// </summary>
public static class CloudSave_Config
{
	/// <summary>
	/// Sent with every request so the server knows the game.
	/// </summary>
	public static string gameHashCode = "Pirates_CloudSave_1";

	public static string URLtoServer = GameConfig.GetConfigValue("CloudSaveServerURL");

	/// <summary>
	/// Appended to a save before its MD5 is taken; the server hands the MD5 back with the save.
	/// </summary>
	public static string md5salt = "Pirates_Save_Salt";

	/// <summary>
	/// AES/RSA are not in use: requests go plain.
	/// </summary>
	public static bool useEncryption = false;

	/// <summary>
	/// Seconds (game time) the controller waits for a background log-in or store.
	/// </summary>
	public static float backgroundLoginTimeout = 30f;
	public static float backgroundStoreTimeout = 30f;
}
