/*
 * Keeps one persistent controller that drives the cloud-save login screens, runs a background
 * login and background save uploads, and reports progress on a status line in the current scene.
 * On the first run it decides from the stored credentials whether to log in silently and go back
 * to the main menu, or to show the select, login or auto-login screen. Results of the server
 * coroutines return through OnEndCoroutine, which feeds OnReceivedCloudSave and OnSendSaveToCloud;
 * these compare the local and cloud saves and then import, report a conflict or upload. Update
 * enforces the network timeouts and runs work that was deferred until after a scene load. Shared
 * state lives in PlayerPrefs and in the static CloudSave_UserSession.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class CloudSave_Controller : MonoBehaviour, CloudSave_CoroutineCallback
{
	// username & password stored with PlayerPrefs
	public const string prefsKeyEmail = "CloudSave_email";
	public const string prefsKeyPassword = "CloudSave_password";
	public const string prefsKeyRememberPassword = "CloudSave_rememberpassword";
	public const string prefsKeyLastStoreTime = "CloudSave_LastStoreTime";
	public const string prefsKeyNoAutologinNextTime = "CloudSave_noAutoLoginNextTime";
	public const string prefsKeyFirstTime = "CloudSave_FirstTime";

	/// <summary>
	/// The single surviving controller; Awake assigns it and OnDestroy clears it only when the
	/// destroyed object is this one.
	/// </summary>
	protected static CloudSave_Controller instance;

	public CloudSave_Screen_SelectLoginOrRegister selectLoginOrRegisterScreen;
	public CloudSave_Screen_Login loginScreen;
	public CloudSave_Screen_Login autoLoginScreen;
	public CloudSave_Screen_Menu menuScreen;
	public CloudSave_Screen_ChangePassword changePasswordScreen;
	public CloudSave_Screen_ResetPassword resetPasswordScreen;
	public CloudSave_Screen_ImportOldCloudMessage importOldCloudMessageScreen;
	public CloudSave_Screen_Message messageScreen;

	/// <summary>
	/// While this is non-null a background login is in flight; IsLoggingIn and the timeout check in
	/// Update both rely on it being cleared when the login ends.
	/// </summary>
	protected CloudSave_ServerCoroutine_Login 			backgroundLoginCoroutine;
	protected float backgroundLoginStartTime;

	protected CloudSave_ServerCoroutine_StoreGameSave 	backgroundStoreCoroutine;
	protected float backgroundStoreStartTime;

	/// <summary>
	/// Set on a duplicate that has called Destroy, because Unity only removes the object at the end
	/// of the frame and its Update, Start and OnLevelWasLoaded could otherwise still run.
	/// </summary>
	protected bool destroyingUnwantedThis;

	/// <summary>
	/// Set on the surviving instance when a duplicate arrives with a new scene, so the next Update
	/// rebuilds the first screen with the newly handed-over screen references.
	/// </summary>
	protected bool startFirtScreen;
	/// <summary>
	/// True while the login screen was reached on the very first run without stored credentials; it
	/// chooses between returning to the main menu and opening the menu screen after login, and it
	/// defers conflict messages.
	/// </summary>
	protected bool manualFirstLoginScreen;
	/// <summary>
	/// Set when a save conflict has to wait until the next Update instead of being shown at once.
	/// </summary>
	protected bool showConflictMessageAfterLoadLevel;

	protected CloudSave_Screen currentScreen;
	protected GameObject statusLineObject;

	protected string lastStoredLocalSave = string.Empty;



	/// <summary>
	/// True only until the first StartFirstScreen call in this process, so the first-time and
	/// auto-login checks run once per launch.
	/// </summary>
	protected static bool firstRun = true;


	public static CloudSave_Controller Instance {
		get {
			
			// AddComponent runs Awake at once, and Awake assigns instance, so the getter returns
			// the new controller in the same call.
			if (! instance) {
				GameObject go = new GameObject ("CloudSave_Controller");
				go.AddComponent<CloudSave_Controller> ();
			}

			return instance;
		}
	}



	public static void ResetLastSendTime()
	{
		// With the key gone, the next TrySendChangedLocalSave skips the minimum-interval check.
		PlayerPrefs.DeleteKey (prefsKeyLastStoreTime);
	}




	void Awake ()
	{	
		if (instance == null) {

			instance = this;
			DontDestroyOnLoad (gameObject);

			StartFirstScreen ();

		} else {

			// A duplicate comes with the screens of the newly loaded scene, so it hands them to
			// the surviving instance before destroying itself.
			instance.selectLoginOrRegisterScreen 	= selectLoginOrRegisterScreen;
			instance.loginScreen 					= loginScreen;
			instance.autoLoginScreen 				= autoLoginScreen;
			instance.menuScreen 					= menuScreen;
			instance.changePasswordScreen 			= changePasswordScreen;
			instance.resetPasswordScreen 			= resetPasswordScreen;
			instance.importOldCloudMessageScreen	= importOldCloudMessageScreen;
			instance.messageScreen					= messageScreen;

			instance.startFirtScreen = true;

			destroyingUnwantedThis = true;
			Destroy (gameObject);
			return;
		}
	}


	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}


	void Update ()
	{
		if (destroyingUnwantedThis) {
			return;
		}

		// we can't use OnLevelWasLoaded directly, because of before it's called the scene scripts are been reset
		if (startFirtScreen) {
			startFirtScreen = false;

			StartFirstScreen ();
		}

		if (showConflictMessageAfterLoadLevel) {
			showConflictMessageAfterLoadLevel = false;

			ShowConflictMessage ();
		}


		// for controlling network timeouts

		if (backgroundLoginCoroutine != null && Time.time > backgroundLoginStartTime + CloudSave_Config.backgroundLoginTimeout) {

			// A timed-out login is dropped, and any later OnEndCoroutine for it no longer matches
			// the cleared reference.
			backgroundLoginCoroutine.Destroy ();
			backgroundLoginCoroutine = null;
			backgroundLoginStartTime = 0;

			InfoMessage ("tCloudErrorConnectionTimeout");
		}

		if (backgroundStoreCoroutine != null && Time.time > backgroundStoreStartTime + CloudSave_Config.backgroundStoreTimeout) {

			backgroundStoreCoroutine.Destroy ();
			backgroundStoreCoroutine = null;
			backgroundStoreStartTime = 0;

			InfoMessage ("tCloudErrorStoreTimeout");
			return;
		}
	}


	void Start ()
	{
		if (destroyingUnwantedThis) {
			return;
		}
	}


	void OnLevelWasLoaded(int level) {

		if (destroyingUnwantedThis) {
			return;
		}

		// Scenes without the game interface get no status line and no upload attempt.
		if (! CloudSave_GameInterface.instance) {
			return;
		}


		// The status line belongs to the new scene, so it is fetched again after every load before
		// InfoMessage writes to it.
		statusLineObject = CloudSave_GameInterface.instance.GetCloudStatusLineObject ();

		if (CloudSave_UserSession.IsLoggedIn ()) {
			InfoMessage ("tCloudLoggedAsInfo", CloudSave_UserSession.logged_email);
		} else {
			InfoMessage ("tCloudNotLoggedInInfo");
		}

		if (CloudSave_GameInterface.instance.CanSendChangedLocalSaveInCurrentLevel()) {
			TrySendChangedLocalSave ();
		}
	}




	/// <summary>
	/// Returns false when the cloud scene would be skipped and true when it would open, using the
	/// same first-day rule as StartFirstScreen but without writing the first-time key. Stored
	/// non-empty email and password make it return false, and so does a first day with no email key
	/// at all.
	/// </summary>
	public static bool WillOpenCloudStorageScene()
	{
		bool loadLevelWithLoginScene = false;
		bool isLoggedIn = false;


		if (PlayerPrefs.HasKey(prefsKeyEmail) && PlayerPrefs.GetString(prefsKeyEmail).Length > 0
			&& PlayerPrefs.HasKey(prefsKeyPassword) && PlayerPrefs.GetString(prefsKeyPassword).Length > 0)
		{
			isLoggedIn = true;
		}

			bool loginLevelLoadedOnFirstTime = true;
			if (loginLevelLoadedOnFirstTime) {
				loginLevelLoadedOnFirstTime = false;

				bool isFirstTime = false;

				DateTime today = System.DateTime.Now;

				string firstTimeStr = string.Empty;
				if (PlayerPrefs.HasKey (prefsKeyFirstTime)) {
					firstTimeStr = PlayerPrefs.GetString (prefsKeyFirstTime);
				}
				if (firstTimeStr.Length == 0) {

					isFirstTime = true;

				} else {

					DateTime firstTime = System.DateTime.Parse (firstTimeStr);
					// Days counts whole 24-hour spans, so a stored 09:00 and a current 17:00 on
					// the same calendar day give 0 with equal Day values and count as the first
					// day, while 08:00 the next morning also gives 0 but a different Day and does
					// not.
					int days = (today - firstTime).Days;

					if (days <= 0 && firstTime.Day == today.Day) {

						isFirstTime = true;
					}
				}

				if (isFirstTime && !PlayerPrefs.HasKey (prefsKeyEmail)) {
					return false;
				}

				if (isLoggedIn) {
					loadLevelWithLoginScene = true;
				
				} else {
				
				}
			}

	if (loadLevelWithLoginScene)
		{
			return false;
		}
		
		return true;
	}


	
	void StartFirstScreen()
	{
		// A scene without cloud screens assigned leaves nothing to show, so the setup stops here.
		if (instance.loginScreen == null) {
			return;
		}

		// All screens start hidden so that ShowScreen activates exactly one of them.
		selectLoginOrRegisterScreen.gameObject.SetActive(false);
		loginScreen.gameObject.SetActive(false);
		autoLoginScreen.gameObject.SetActive(false);
		menuScreen.gameObject.SetActive(false);
		changePasswordScreen.gameObject.SetActive(false);
		resetPasswordScreen.gameObject.SetActive(false);
		importOldCloudMessageScreen.gameObject.SetActive(false);
		messageScreen.gameObject.SetActive(false);


		bool isLoggedIn = false;
		bool autoLogin = false;
		// This local shadows the field of the same name, and only the branch that shows the select
		// screen copies it into the field.
		bool manualFirstLoginScreen = false;

		if (PlayerPrefs.HasKey(prefsKeyEmail) && PlayerPrefs.GetString(prefsKeyEmail).Length > 0
		    && PlayerPrefs.HasKey(prefsKeyPassword) && PlayerPrefs.GetString(prefsKeyPassword).Length > 0)
		{
			isLoggedIn = true;
		}


		if (firstRun) {

			firstRun = false;

			bool loadLevelWithLoginScene = false;

			DateTime today = System.DateTime.Now;

			string firstTimeStr = string.Empty;
			if (PlayerPrefs.HasKey (prefsKeyFirstTime)) {
				firstTimeStr = PlayerPrefs.GetString (prefsKeyFirstTime);
			}
			if (firstTimeStr.Length == 0) {

				// The sortable "s" format is written so that DateTime.Parse reads it back on later
				// launches.
				PlayerPrefs.SetString (prefsKeyFirstTime, today.ToString("s"));

				loadLevelWithLoginScene = true;

			} else {

				DateTime firstTime = System.DateTime.Parse (firstTimeStr);

				TimeSpan range = today - firstTime;
				int days = range.Days;

				if (days <= 0 && firstTime.Day == today.Day) {

					loadLevelWithLoginScene = true;
				}
			}

			// On the first day without any stored email, the cloud UI is skipped and the game goes
			// straight to the main menu.
			if (loadLevelWithLoginScene && !PlayerPrefs.HasKey (prefsKeyEmail)) {
				CloudSave_GameInterface.instance.BackToMainMenuScene ();
				return;
			}

			if (isLoggedIn) {
				autoLogin = true;
			
			} else {
				manualFirstLoginScreen = true;
			}
		}

			

			
		if (autoLogin) {

			string gameSave = CloudSave_GameInterface.instance.ExportGameSave ();

			if (gameSave.Length == 0) {
				Debug.LogError ("CloudSave ExportGameSave cannot be empty");
			}

			// The login uses the stored credentials together with the current local save; the
			// controller survives the scene change because of DontDestroyOnLoad, so the coroutine
			// keeps running after BackToMainMenuScene.
			backgroundLoginCoroutine = CloudSave_ServerCoroutine.Instantiate (CloudSave_ServerCoroutine.CoroutineType.Login, this, true) as CloudSave_ServerCoroutine_Login;

			backgroundLoginCoroutine.InitParams (false,
			                                     PlayerPrefs.GetString (prefsKeyEmail), 
			                                     PlayerPrefs.GetString (prefsKeyPassword),
			                                     gameSave);

			StartCoroutine (backgroundLoginCoroutine.Run ());
			// The start time is recorded right after launch so that Update can time out the login
			// with CloudSave_Config.backgroundLoginTimeout.
			backgroundLoginStartTime = Time.time;


			CloudSave_GameInterface.instance.BackToMainMenuScene ();
			
		} else {

			CloudSave_GameInterface.instance.OnShowCloudScreens ();

			// If a session already exists and every cloud visit does not have to log in again, the
			// menu screen is shown directly.
			if (! CloudSave_UserSession.IsLoggedIn () || CloudSave_UserSession.everyCloudEnterLoginsToServer) {

				bool autoLoginNextTime = isLoggedIn || CloudSave_UserSession.IsLoggedIn ();
				if (! autoLoginNextTime) {

					this.manualFirstLoginScreen = manualFirstLoginScreen;
					ShowScreen (selectLoginOrRegisterScreen);
				
				} else {
				
					// autoLoginNextTime is always true in this branch, so the auto-login screen is
					// the one shown.
					ShowLoginScreen (autoLoginNextTime, manualFirstLoginScreen);
				}
			} else {

				ShowScreen (menuScreen);
			}
		}
	}


	public void OnStartCoroutine (CloudSave_ServerCoroutine coroutine)
	{
	}


	public void OnEndCoroutine (CloudSave_ServerCoroutine coroutine)
	{
		if (coroutine == null) {
			return;
		}

		// The coroutine is matched by reference to tell a finished login from a finished store.
		if (coroutine == backgroundLoginCoroutine) {

			if (backgroundLoginCoroutine.GetResult()) {

				// succesfull login

				CloudSave_UserSession.logged_email = PlayerPrefs.GetString(prefsKeyEmail);
				CloudSave_UserSession.logged_password = PlayerPrefs.GetString(prefsKeyPassword);

				InfoMessage ("tCloudLoggedAsInfo", CloudSave_UserSession.logged_email);

				if (backgroundLoginCoroutine.GetLoadSaveResult()) {
					
					// A null screen means the comparison in OnReceivedCloudSave always runs for
					// the background login.
					OnReceivedCloudSave (null, backgroundLoginCoroutine.GetLoadedSave(), true);
				}
			}

			// The coroutine is destroyed and cleared on success and on failure alike, which ends
			// the timeout tracking.
			backgroundLoginCoroutine.Destroy ();
			backgroundLoginCoroutine = null;
			backgroundLoginStartTime = 0;

		} else if (coroutine == backgroundStoreCoroutine) {

			if (backgroundStoreCoroutine.GetResult ()) {
				// A successful upload makes the sent save the known cloud save, so later
				// comparisons run against it.
				OnSendSaveToCloud (null, backgroundStoreCoroutine.GetSavingGame());
				InfoMessage ("tCloudLoggedAsInfo", CloudSave_UserSession.logged_email);
			}

			backgroundStoreCoroutine.Destroy ();
			backgroundStoreCoroutine = null;
			backgroundStoreStartTime = 0;
		}
	}


	public void InfoMessage (string strMsg)
	{
		string translatedText = CloudSave_Screen.TranslateTextWithErrorParse (strMsg);

		// Keys containing "Error" get the translated message prefix in front of the text.
		if (strMsg.Contains ("Error")) {
			translatedText = CloudSave_GameInterface.instance.TranslateText ("tCloudMainMenuMessagePrefix") + " " + translatedText;
		}

		// With no status line in the current scene the message is not shown anywhere; a TextMesh
		// is preferred over a UI Text.
		if (statusLineObject != null) {

			TextMesh mesh = statusLineObject.GetComponent<TextMesh> ();
			if (mesh) {
				mesh.text = translatedText;


			} else {
				UnityEngine.UI.Text uiText = statusLineObject.GetComponent<UnityEngine.UI.Text> ();
				if (uiText != null) {
					uiText.text = translatedText;
				}
			}

		} else {

		}

	}

	public void InfoMessage (string strMsg1, string strMsg2)
	{
		// Both parts are translated separately and joined with a space, for example a "logged as"
		// key followed by the email, before the single-argument overload displays them.
		string strMsg = CloudSave_Screen.TranslateTextWithErrorParse (strMsg1) + " " + CloudSave_Screen.TranslateTextWithErrorParse (strMsg2);

		if (strMsg1.Contains ("Error")) {
			strMsg = CloudSave_GameInterface.instance.TranslateText ("tCloudMainMenuMessagePrefix") + " " + strMsg;
		}

		InfoMessage (strMsg);
	}



	public void OnReceivedCloudSave (CloudSave_Screen onScreen, string cloudSave, bool compareAndImport)
	{
		// The received save is stored in the session even when no comparison follows, so
		// TrySendChangedLocalSave compares against it later.
		CloudSave_UserSession.cloudSaveReceived = true;
		CloudSave_UserSession.cloudSave = cloudSave;

		if (onScreen == null || onScreen != menuScreen) {
		
			if (compareAndImport) {

				// The cloud save is passed first here, so Better means the cloud save beats the
				// local one and is imported.
				CloudSave_GameInterface.CompareSaveResult result = CloudSave_GameInterface.instance.CompareSave (CloudSave_UserSession.cloudSave, CloudSave_GameInterface.instance.ExportGameSave ());

				if (result == CloudSave_GameInterface.CompareSaveResult.Better) {

					CloudSave_GameInterface.instance.ImportGameSave (CloudSave_UserSession.cloudSave);
				
				} else if (result == CloudSave_GameInterface.CompareSaveResult.Conflict) {

					// During a manual first login without an earlier logout, the conflict box
					// waits for Update after the scene change instead of opening over the login
					// screen.
					if (onScreen == loginScreen && manualFirstLoginScreen && ! PlayerPrefs.HasKey(prefsKeyNoAutologinNextTime)) {
						
						showConflictMessageAfterLoadLevel = true;
					
					} else {
						
						ShowConflictMessage ();
					}

				} else if (result == CloudSave_GameInterface.CompareSaveResult.Worse) {

					// local save is worse, let's send it!
					TrySendChangedLocalSave ();
				}
			}
		}
	}


	public void OnSendSaveToCloud (CloudSave_Screen onScreen, string localSave)
	{
		CloudSave_UserSession.cloudSaveReceived = true;
		CloudSave_UserSession.cloudSave = localSave;
	}


	public void TrySendChangedLocalSave()
	{
		if (! CloudSave_UserSession.IsLoggedIn ()) {
			return;
		}

		if (loginScreen != null) {
			return;
		}

		// This method compares in the opposite order to OnReceivedCloudSave: local first, so
		// Better means the local save beats the cloud one.
		CloudSave_GameInterface.CompareSaveResult result;

		string localSave = CloudSave_GameInterface.instance.ExportGameSave ();

		if (localSave.Length == 0) {
			Debug.LogError ("CloudSave ExportGameSave cannot be empty");
		}

		// Before any cloud save is known, the local save is treated as better and sent.
		if (! CloudSave_UserSession.cloudSaveReceived) {
		
			result = CloudSave_GameInterface.CompareSaveResult.Better;
		
		} else {
		
			result = CloudSave_GameInterface.instance.CompareSave (localSave, CloudSave_UserSession.cloudSave);
		}

		if (result != CloudSave_GameInterface.CompareSaveResult.Better) {

			// Local game save is NOT better, so no updating Cloud Game Save with it. No point to even send it to server.
			return;
		}
		

		// limits to x seconds interval between re-storings

		string lastSaveStr;
		DateTime today = System.DateTime.Now;

		if (PlayerPrefs.HasKey (prefsKeyLastStoreTime)) {

			lastSaveStr = PlayerPrefs.GetString (prefsKeyLastStoreTime);

			DateTime lastStore = System.DateTime.Parse (lastSaveStr);

			TimeSpan range = today.Subtract (lastStore);

			int minimumInMinutes = CloudSave_UserSession.minimumDelayBetweenSavesInMinutes;
			// For example, with a minimum of 5 minutes and a last store 3 minutes ago, 3 < 5 and
			// the upload is skipped.
			if (range.TotalMinutes < minimumInMinutes) {

				// time interval was not exceeded so let's not storing game save yet
				return;
			}
		}

		// The timestamp is written before the upload starts, so an upload that fails or times out
		// still counts toward the interval.
		lastSaveStr = today.ToString("s");
		PlayerPrefs.SetString (prefsKeyLastStoreTime, lastSaveStr);



		// The store runs on this controller, and Update cancels it after
		// CloudSave_Config.backgroundStoreTimeout.
		backgroundStoreCoroutine = CloudSave_ServerCoroutine.Instantiate (CloudSave_ServerCoroutine.CoroutineType.StoreGameSave, this, true) as CloudSave_ServerCoroutine_StoreGameSave;
		
		backgroundStoreCoroutine.InitParams (localSave);
		
		StartCoroutine (backgroundStoreCoroutine.Run ());
		backgroundStoreStartTime = Time.time;
	}


	/// <summary>
	/// Uploads the current local save without the comparison or the minimum interval that
	/// TrySendChangedLocalSave applies.
	/// </summary>
	public void TrySendDeletedSave()
	{
		if (! CloudSave_UserSession.IsLoggedIn ()) {
			return;
		}

		string localSave = CloudSave_GameInterface.instance.ExportGameSave ();
		if (localSave.Length == 0) {
			localSave = " ";	// dummy to always send something to server (it have to send even empty save to remove it)
		}

		backgroundStoreCoroutine = CloudSave_ServerCoroutine.Instantiate (CloudSave_ServerCoroutine.CoroutineType.StoreGameSave, this, true) as CloudSave_ServerCoroutine_StoreGameSave;

		backgroundStoreCoroutine.InitParams (localSave);

		StartCoroutine (backgroundStoreCoroutine.Run ());
		backgroundStoreStartTime = Time.time;
	}



	protected void ShowConflictMessage ()
	{
		CloudSave_GameInterface.instance.ShowCloudSavesConflictMessageBox ();
	}





	public bool IsLoggingIn()
	{
		if (backgroundLoginCoroutine != null) {
			return true;
		}
		return false;
	}




	/// <summary>
	/// Passing null only hides the current screen and leaves none active.
	/// </summary>
	protected void ShowScreen (CloudSave_Screen screen)
	{
		if (currentScreen != null) {
			currentScreen.DeactivateScreen ();
		}

		currentScreen = screen;

		if (currentScreen != null) {
			currentScreen.ActivateScreen ();
		}
	}


	protected void ShowLoginScreen (bool autoLogin, bool manualFirstLogin)
	{
		if (autoLogin) {
			// Auto-login is never a manual first login, so the flag is cleared.
			this.manualFirstLoginScreen = false;
			ShowScreen (autoLoginScreen);
		
		} else {

			this.manualFirstLoginScreen = manualFirstLogin;

			ShowScreen (loginScreen);
		}
	}



	public void On_LoginScreen_Back()
	{
		manualFirstLoginScreen = false;
		CloudSave_GameInterface.instance.BackToMainMenuScene ();
	}

	public void On_LoginScreen_FailedAutoLogin()
	{
		manualFirstLoginScreen = false;

		// The auto-login error text is read before the screen switch so the manual login screen
		// can show it.
		string autoLoginScreenError = string.Empty;
		if (autoLoginScreen.messageField != null) {
			autoLoginScreenError = autoLoginScreen.messageField.text;
		}

		ShowLoginScreen (false, false);

		if (loginScreen.messageField != null) {
			loginScreen.SetInfoMessageText (autoLoginScreenError);
		}
	}

	public void OnSelectScreen_ShowLogin (bool showRegister)
	{
		ShowScreen (loginScreen);

		if (showRegister) {
			loginScreen.OnClickSwitchRegister ();
		} else {
			loginScreen.OnClickSwitchLogin ();
		}
	}

	public void On_LoginScreen_LoggedIn()
	{
		// Manual first login with an empty cloud save leads to the import offer; this branch
		// returns before the logout flag is deleted below, so the flag stays set.
		if (manualFirstLoginScreen && CloudSave_UserSession.cloudSave.Length == 0 && CloudSave_GameInterface.instance.IsShowFirstTimeLoginImportOldCloudMessage() && !PlayerPrefs.HasKey (prefsKeyNoAutologinNextTime)) {
			manualFirstLoginScreen = false;
			ShowScreen (importOldCloudMessageScreen);
			return;
		} else if (manualFirstLoginScreen && ! PlayerPrefs.HasKey(prefsKeyNoAutologinNextTime))
		{
			manualFirstLoginScreen = false;

			CloudSave_GameInterface.instance.BackToMainMenuScene ();
		} else {
			
			ShowScreen (menuScreen);
		}

		// Clearing the flag means later first-run logins return to the main menu again instead of
		// opening the menu screen.
		PlayerPrefs.DeleteKey (prefsKeyNoAutologinNextTime);
	}


	public void On_LoginScreen_ResetPassword()
	{
		ShowScreen (resetPasswordScreen);
	}



	public void On_MenuScreen_Back()
	{
		CloudSave_GameInterface.instance.BackToMainMenuScene ();
	}

	public void On_MenuScreen_SetPassword()
	{
		ShowScreen (changePasswordScreen);
	}

	public void On_MenuScreen_Logout()
	{
		// The flag makes the next successful login open the menu screen, and it stops deferred
		// conflict messages until a login clears it.
		PlayerPrefs.SetInt (prefsKeyNoAutologinNextTime, 1);

		CloudSave_UserSession.clearUserAndSession ();
		// Only the password is removed; the stored email stays, so WillOpenCloudStorageScene and
		// StartFirstScreen no longer treat the user as logged in.
		PlayerPrefs.DeleteKey (prefsKeyPassword);

		ShowLoginScreen (false, false);
	}



	public void On_ChangePasswordScreen_Back()
	{
		ShowScreen (menuScreen);
	}


	public void On_ResetPasswordScreen_Back()
	{
		// Going back keeps the manual-first-login state that was set before the reset screen
		// opened.
		ShowLoginScreen (false, manualFirstLoginScreen);
	}



	public void On_ImportOldCloudMessage_Yes()
	{
		CloudSave_GameInterface.instance.OnImportFromOldCloud ();
	}

	public void On_ImportOldCloudMessage_No()
	{
		CloudSave_GameInterface.instance.BackToMainMenuScene ();
	}





	public void ShowMessageScreen(string text, CloudSave_Screen backToScreen, Action<bool> resultCallback)
	{
		ShowScreen (messageScreen);

		// Init runs only when a message screen is assigned, though ShowScreen has already switched
		// to it.
		if (messageScreen) {
			messageScreen.Init (text, backToScreen, resultCallback);
		}
	}


	public void On_MessageScreen_Closed(CloudSave_Screen backToScreen, Action<bool> resultCallback, bool result)
	{
		// The return screen is shown before the callback runs, so a callback that calls ShowScreen
		// decides the screen that ends up visible.
		ShowScreen (backToScreen);

		if (resultCallback != null) {
			resultCallback (result);
		}
	}

}
