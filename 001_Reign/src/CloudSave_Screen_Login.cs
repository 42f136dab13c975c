using UnityEngine;

/// <summary>
/// Log-in and registration with e-mail and password. The controller holds two of these screens:
/// loginScreen, where the player types, and autoLoginScreen, which signs in with the stored
/// e-mail and password as soon as it is shown. A successful sign-in keeps the account in
/// CloudSave_UserSession and PlayerPrefs (the password only when "remember" is checked) and hands
/// the downloaded cloud save to the controller.
/// </summary>
public class CloudSave_Screen_Login : CloudSave_Screen
{
	public MUI_InputText emailField;
	public MUI_InputText passwordField;
	public CloudSave_Checkbox rememberPasswordCheckbox;

	/// <summary>
	/// Shown only in the log-in mode / the registration mode (titles, buttons).
	/// </summary>
	public GameObject loginModeObjects;
	public GameObject registerModeObjects;

	CloudSave_ServerCoroutine_Login runningCoroutine = null;

	bool registerMode = false;
	string email = "";
	string password = "";
	bool rememberPassword = true;

	public override void ActivateScreen ()
	{
		gameObject.SetActive (true);
		InfoMessage ("");
		registerMode = false;

		email = PlayerPrefs.GetString (CloudSave_Controller.prefsKeyEmail, "");
		password = PlayerPrefs.GetString (CloudSave_Controller.prefsKeyPassword, "");
		rememberPassword = PlayerPrefs.GetInt (CloudSave_Controller.prefsKeyRememberPassword, 1) == 1;

		if (IsAutoLoginScreen ()) {
			// signed in during this run without a stored password: sign in again the same way
			if (password.Length == 0 && CloudSave_UserSession.IsLoggedIn ()) {
				email = CloudSave_UserSession.logged_email;
				password = CloudSave_UserSession.logged_password;
			}

			StartLogin (false);
			return;
		}

		if (emailField != null) {
			emailField.text = email;
		}
		if (passwordField != null) {
			passwordField.text = password;
		}
		if (rememberPasswordCheckbox != null) {
			rememberPasswordCheckbox.isChecked = rememberPassword;
		}
		ShowMode ();
	}

	public override void DeactivateScreen ()
	{
		if (runningCoroutine != null) {
			runningCoroutine.Destroy ();
			runningCoroutine = null;
		}
		gameObject.SetActive (false);
	}

	bool IsAutoLoginScreen ()
	{
		return this == CloudSave_Controller.Instance.autoLoginScreen;
	}

	void ShowMode ()
	{
		if (loginModeObjects != null) {
			loginModeObjects.SetActive (!registerMode);
		}
		if (registerModeObjects != null) {
			registerModeObjects.SetActive (registerMode);
		}
	}

	void StartLogin (bool register)
	{
		runningCoroutine = CloudSave_ServerCoroutine.Instantiate (CloudSave_ServerCoroutine.CoroutineType.Login, this) as CloudSave_ServerCoroutine_Login;
		runningCoroutine.InitParams (register, email, password, CloudSave_GameInterface.instance.ExportGameSave ());
		StartCoroutine (runningCoroutine.Run ());
	}

	/* CloudSave_CoroutineCallback */

	public override void OnStartCoroutine (CloudSave_ServerCoroutine coroutine)
	{
		if (coroutine != runningCoroutine) {
			Debug.LogError ("coroutine != runningCoroutine");
			return;
		}
		InfoMessage ("");
	}

	public override void OnEndCoroutine (CloudSave_ServerCoroutine coroutine)
	{
		if (coroutine == null) return;
		if (coroutine != runningCoroutine) {
			Debug.LogError ("coroutine != runningCoroutine");
			return;
		}

		bool result = runningCoroutine.GetResult ();
		bool loadSaveResult = runningCoroutine.GetLoadSaveResult ();
		string loadedSave = runningCoroutine.GetLoadedSave ();

		runningCoroutine.Destroy ();
		runningCoroutine = null;

		if (! result) {
			// the coroutine has shown why
			if (IsAutoLoginScreen ()) {
				CloudSave_Controller.Instance.On_LoginScreen_FailedAutoLogin ();
			}
			return;
		}

		CloudSave_UserSession.logged_email = email;
		CloudSave_UserSession.logged_password = password;

		PlayerPrefs.SetString (CloudSave_Controller.prefsKeyEmail, email);
		if (rememberPassword) {
			PlayerPrefs.SetString (CloudSave_Controller.prefsKeyPassword, password);
		} else {
			PlayerPrefs.DeleteKey (CloudSave_Controller.prefsKeyPassword);
		}
		PlayerPrefs.SetInt (CloudSave_Controller.prefsKeyRememberPassword, rememberPassword ? 1 : 0);
		PlayerPrefs.Save ();

		if (loadSaveResult) {
			CloudSave_Controller.Instance.OnReceivedCloudSave (this, loadedSave, true);
		}

		CloudSave_Controller.Instance.On_LoginScreen_LoggedIn ();
	}

	/*** Button events ***/

	public void OnClickSwitchRegister ()
	{
		registerMode = true;
		InfoMessage ("");
		ShowMode ();
	}

	public void OnClickSwitchLogin ()
	{
		registerMode = false;
		InfoMessage ("");
		ShowMode ();
	}

	/// <summary>
	/// Logs in, or registers in the registration mode. The e-mail and password are checked here,
	/// so a malformed address or an empty password never reaches the server.
	/// </summary>
	public void OnClickOK ()
	{
		if (runningCoroutine != null) return;

		email = emailField.text;
		password = passwordField.text;
		if (rememberPasswordCheckbox != null) {
			rememberPassword = rememberPasswordCheckbox.isChecked;
		}

		if (CloudSave_Utils.TestValidEmailFormat (email) == false) {
			InfoMessage ("tCloudEnterValidEmailMessage");
			return;
		}
		if (password.Length == 0) {
			InfoMessage ("tCloudEnterPasswordMessage");
			return;
		}

		StartLogin (registerMode);
	}

	public void OnClickBack ()
	{
		CloudSave_Controller.Instance.On_LoginScreen_Back ();
	}

	public void OnClickForgotPassword ()
	{
		if (runningCoroutine != null) return;

		CloudSave_Controller.Instance.On_LoginScreen_ResetPassword ();
	}
}
