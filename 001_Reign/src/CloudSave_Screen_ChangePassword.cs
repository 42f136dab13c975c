using UnityEngine;

/// <summary>
/// Changes the password of the signed-in account: the old and the new password go to the server;
/// on success the new one is kept in the session and, where the password is remembered, in
/// PlayerPrefs.
/// </summary>
public class CloudSave_Screen_ChangePassword : CloudSave_Screen
{
	public MUI_InputText oldPasswordField;
	public MUI_InputText newPasswordField;

	CloudSave_ServerCoroutine_ChangePassword runningCoroutine = null;

	string newPassword = "";

	public override void ActivateScreen ()
	{
		gameObject.SetActive (true);
		InfoMessage ("");

		oldPasswordField.text = "";
		newPasswordField.text = "";
	}

	public override void DeactivateScreen ()
	{
		if (runningCoroutine != null) {
			runningCoroutine.Destroy ();
			runningCoroutine = null;
		}
		gameObject.SetActive (false);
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
		runningCoroutine.Destroy ();
		runningCoroutine = null;

		// on failure the coroutine has shown why
		if (! result) {
			return;
		}

		CloudSave_UserSession.logged_password = newPassword;
		if (PlayerPrefs.HasKey (CloudSave_Controller.prefsKeyPassword)) {
			PlayerPrefs.SetString (CloudSave_Controller.prefsKeyPassword, newPassword);
			PlayerPrefs.Save ();
		}

		oldPasswordField.text = "";
		newPasswordField.text = "";
		InfoMessage ("tCloudPasswordChangedInfo");
	}

	/*** Button events ***/

	public void OnClickChangePassword ()
	{
		if (runningCoroutine != null) return;

		string oldPassword = oldPasswordField.text;
		newPassword = newPasswordField.text;

		if (oldPassword.Length == 0 || newPassword.Length == 0) {
			InfoMessage ("tCloudEnterPasswordMessage");
			return;
		}

		runningCoroutine = CloudSave_ServerCoroutine.Instantiate (CloudSave_ServerCoroutine.CoroutineType.ChangePassword, this) as CloudSave_ServerCoroutine_ChangePassword;
		runningCoroutine.InitParams (oldPassword, newPassword);
		StartCoroutine (runningCoroutine.Run ());
	}

	public void OnClickBack ()
	{
		CloudSave_Controller.Instance.On_ChangePasswordScreen_Back ();
	}
}
