using UnityEngine;
	
/* Screen invoked via button "Set your password",
 * user can set password for email address which was used as login for CLOUD account	
 * it can help in change of the device or reinstallation of the game
 * for options see CloudSave_Controller 
 */
public class CloudSave_Screen_ResetPassword : CloudSave_Screen
{							
	public 	MUI_InputText	emailField;

	CloudSave_ServerCoroutine_SendResetPassword		runningCoroutine = null;
	/// <summary>
	/// Once a request has succeeded, further clicks are ignored until the screen is activated
	/// again.
	/// </summary>
	bool												passwordSend = false;

	string											email = "";

	public override void ActivateScreen()
	{
		gameObject.SetActive(true);
		
		InfoMessage("tCloudSendResetPasswordStartInfo");
		passwordSend = false;

		// Fills in the stored email if that key exists; otherwise the field starts empty.
		if(PlayerPrefs.HasKey(CloudSave_Controller.prefsKeyEmail)) {
			email = PlayerPrefs.GetString(CloudSave_Controller.prefsKeyEmail);
			emailField.text = email;
		} else {
			email = "";
			emailField.text = "";
		}
	}
	public override void DeactivateScreen()
	{
		if(runningCoroutine != null) {
			runningCoroutine.Destroy();
			runningCoroutine = null;
		}
		gameObject.SetActive(false);
	}

	/* CloudSave_CoroutineCallback */

	public override void OnStartCoroutine(CloudSave_ServerCoroutine coroutine) {
		if(coroutine != runningCoroutine) {
			Debug.LogError("coroutine != runningCoroutine");
			return;
		}
		InfoMessage("");
	}
	public override void OnEndCoroutine(CloudSave_ServerCoroutine coroutine) {
		if(coroutine == null) return;
		if(coroutine != runningCoroutine) {
			Debug.LogError("coroutine != runningCoroutine");
			return;
		}

		passwordSend = runningCoroutine.GetResult();
		runningCoroutine.Destroy();
		runningCoroutine = null;

		// On failure the info text stays as it was cleared in OnStartCoroutine.
		if(passwordSend == false) {
			return;
		}
		
		InfoMessage("tCloudSendResetPasswordDoneInfo");
	}

	/*** Button events ***/
		
	public void OnClickBack()
	{
		CloudSave_Controller.Instance.On_ResetPasswordScreen_Back();
	}

	public void OnClickResetPassword()
	{
		if(runningCoroutine != null) return;
		if(passwordSend) return;
		
		email = emailField.text;
		// The email is checked locally, so an invalid address never reaches the server.
		if(CloudSave_Utils.TestValidEmailFormat(email) == false) {
			InfoMessage("tCloudEnterValidEmailMessage");
			return;
		}

		runningCoroutine = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.SendResetPassword, this) as CloudSave_ServerCoroutine_SendResetPassword;
		runningCoroutine.InitParams(email);
		StartCoroutine(runningCoroutine.Run());
	}
}
