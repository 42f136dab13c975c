using UnityEngine;

/// <summary>
/// The game's side of the cloud save: which game and save the server keeps, the save itself as
/// Player's one save string, how two saves compare and what the screens show of them, the status
/// line of the main menu, and the way back to it. A persistent singleton (its own object, made
/// before the cloud controller starts).
/// </summary>
public class CloudSave_GameInterface : MonoBehaviour
{
	/// <summary>
	/// How save a stands to save b: Better (a is further), Worse, Same, or Conflict (they
	/// belong to different cloud accounts, or differ at the same point of the game).
	/// </summary>
	public enum CompareSaveResult
	{
		Same,
		Better,
		Worse,
		Conflict
	}

	public static CloudSave_GameInterface instance;

	/// <summary>
	/// The main menu's object whose TextMesh (or UI Text) shows the cloud status line.
	/// </summary>
	const string statusLineObjectName = "CloudStatusLine";

	static readonly string[] previewKeys = { "day", "gold", "rubies", "level", "task", "ships" };

	void Awake ()
	{
		if (instance != null && instance != this) {
			Destroy (this);
			return;
		}

		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void OnDestroy ()
	{
		if (instance == this) {
			instance = null;
		}
	}


	public string GetGameID ()
	{
		return "Pirates";
	}

	public string GetGameVersion ()
	{
		return GameConfig.GetApplicationVersion ();
	}

	public string GetSaveName ()
	{
		return "Savegame";
	}


	/// <summary>
	/// The whole game as one string. A game that no account owns yet becomes the signed-in
	/// account's, so its saves carry their owner from then on.
	/// </summary>
	public string ExportGameSave ()
	{
		if (CloudSave_UserSession.IsLoggedIn () && Player.cloudUserId == 0) {
			Player.cloudUserId = CloudSave_UserSession.logged_account_id;
		}

		return Player.GetSaveString ();
	}

	/// <summary>
	/// Loads the save into the game and stores it as the local save; a save that does not load
	/// leaves the game as it was.
	/// </summary>
	public void ImportGameSave (string save)
	{
		if (! Player.LoadFromSaveString (save)) {
			Debug.LogError ("CloudSave ImportGameSave: the save could not be loaded");
			return;
		}

		Player.SaveGame ();
	}

	/// <summary>
	/// An empty save is behind any other. Saves of two different accounts conflict. Otherwise the
	/// one with more changes is ahead, then the one with the later day; equal counts with another
	/// content are a conflict.
	/// </summary>
	public CompareSaveResult CompareSave (string a, string b)
	{
		if (a.Length == 0 || b.Length == 0) {
			if (a.Length == b.Length) {
				return CompareSaveResult.Same;
			}
			return a.Length > 0 ? CompareSaveResult.Better : CompareSaveResult.Worse;
		}

		uint userA = GetSaveUInt (a, "cloudUser");
		uint userB = GetSaveUInt (b, "cloudUser");
		if (userA != 0 && userB != 0 && userA != userB) {
			return CompareSaveResult.Conflict;
		}

		uint changesA = GetSaveUInt (a, "changes");
		uint changesB = GetSaveUInt (b, "changes");
		if (changesA != changesB) {
			return changesA > changesB ? CompareSaveResult.Better : CompareSaveResult.Worse;
		}

		uint dayA = GetSaveUInt (a, "day");
		uint dayB = GetSaveUInt (b, "day");
		if (dayA != dayB) {
			return dayA > dayB ? CompareSaveResult.Better : CompareSaveResult.Worse;
		}

		return a == b ? CompareSaveResult.Same : CompareSaveResult.Conflict;
	}

	static uint GetSaveUInt (string save, string key)
	{
		uint value = 0;
		uint.TryParse (Player.GetSaveValue (save, key), out value);
		return value;
	}

	/// <summary>
	/// One value a line, beside the lines of GetSavePreviewLabels.
	/// </summary>
	public string GetSavePreview (string save)
	{
		if (save.Length == 0) {
			return string.Empty;
		}

		string preview = string.Empty;
		for (int i = 0; i < previewKeys.Length; i++) {
			preview += (i > 0 ? "\n" : "") + Player.GetSaveValue (save, previewKeys [i]);
		}
		return preview;
	}

	public string GetSavePreviewLabels ()
	{
		string labels = string.Empty;
		for (int i = 0; i < previewKeys.Length; i++) {
			labels += (i > 0 ? "\n" : "") + TranslateText ("tCloudSavePreview_" + previewKeys [i]);
		}
		return labels;
	}

	/// <summary>
	/// The owner (cloud account id) of the game's own save; 0 when none.
	/// </summary>
	public uint GetSaveCloudUserId ()
	{
		return Player.cloudUserId;
	}


	public string TranslateText (string key)
	{
		return Trl.Get (key);
	}

	public void BackToMainMenuScene ()
	{
		LoadingLevel.LoadLevel (LoadingLevel.levelMainMenu, false);
	}

	/// <summary>
	/// The cloud scene holds all its screens need: the game has nothing to prepare or hide.
	/// </summary>
	public void OnShowCloudScreens ()
	{
	}

	/// <summary>
	/// Told on the status line (the cloud menu shows the choice of import or export).
	/// </summary>
	public void ShowCloudSavesConflictMessageBox ()
	{
		CloudSave_Controller.Instance.InfoMessage ("tCloudMessageSavesConflictInfo");
	}

	public GameObject GetCloudStatusLineObject ()
	{
		return GameObject.Find (statusLineObjectName);
	}

	/// <summary>
	/// Not during a multiplayer match: its fleet is the match's, not the game's progress.
	/// </summary>
	public bool CanSendChangedLocalSaveInCurrentLevel ()
	{
		return CloudSave_UserSession.IsLoggedIn () && ! MultiplayerGame.instance;
	}


	/* the old cloud: a service this build does not have */

	public bool IsShowImportFromOldCloudButton ()
	{
		return false;
	}

	public bool IsShowFirstTimeLoginImportOldCloudMessage ()
	{
		return false;
	}

	public void OnImportFromOldCloud ()
	{
		CloudSave_Controller controller = CloudSave_Controller.Instance;
		controller.ShowMessageScreen (TranslateText ("tCloudImportOldCloudUnavailable"), controller.menuScreen, null);
	}
}
