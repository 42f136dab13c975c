/*
 * Drives the cloud save menu: on activation it shows the logged account, previews the local save,
 * and either loads the cloud save through a server coroutine or reuses the one already in the
 * session. Once both saves are known, CompareSave decides which of the import and export buttons
 * show, and an empty cloud save that compares worse triggers an automatic export. runningCoroutine
 * holds the current server request; most clicks are ignored while it is set, and the start and end
 * callbacks reject any other coroutine. Importing or exporting a worse save needs a second click
 * within five seconds, timed out in Update.
 */
using UnityEngine;

public class CloudSave_Screen_Menu : CloudSave_Screen
{
	public TextMesh loginInfoText;
	public TextMesh previewLabelsText;
	public TextMesh localSavePreviewText;
	public TextMesh cloudSavePreviewText;
	public GameObject importButton;
	public GameObject exportButton;
	public GameObject importFromOldCludButton;

	/// <summary>
	/// Set while a load or store request runs; DeactivateScreen destroys it and the click handlers
	/// treat it as a busy flag.
	/// </summary>
	CloudSave_ServerCoroutine	runningCoroutine = null;

	public override void ActivateScreen()
	{
		gameObject.SetActive(true);
		InfoMessage("");
		
		loginInfoText.text = TranslateText("tCloudInfoLoggedAsEmail") + " " + CloudSave_UserSession.logged_email + "\n" + TranslateText("tCloudInfoAccountID")+" " + CloudSave_UserSession.GetStringUIDFromAccountID(CloudSave_UserSession.logged_account_id);
		loginInfoText.gameObject.SendMessage("TextChanged");
		importButton.SetActive(false);
		exportButton.SetActive(false);
		if (importFromOldCludButton != null) {
			importFromOldCludButton.gameObject.SetActive(CloudSave_GameInterface.instance.IsShowImportFromOldCloudButton());
		} 

		if(previewLabelsText != null) previewLabelsText.text = CloudSave_GameInterface.instance.GetSavePreviewLabels();

		// Snapshot of the local save taken on activation; it is what gets compared, previewed and
		// exported until an import replaces it.
		localSave = CloudSave_GameInterface.instance.ExportGameSave();
		localSavePreviewText.text = CloudSave_GameInterface.instance.GetSavePreview(localSave);

		// When the session already holds a received cloud save, no request is made and the buttons
		// are set from it directly.
		if(CloudSave_UserSession.cloudSaveReceived == false) {
			cloudSavePreviewText.text = "";
			runningCoroutine = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.LoadGameSave, this);
			StartCoroutine(runningCoroutine.Run());
		} else {
			UpdateAfterReceivedCloudSave();	
		}
	}
	public override void DeactivateScreen()
	{
		if(runningCoroutine) {
			runningCoroutine.Destroy();
			runningCoroutine = null;
		}
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Time.time of the first click on a worse save, or 0 when no confirmation is pending; a
	/// pending import blocks export and the reverse.
	/// </summary>
	private	float 			confirmImportOlderTime = 0.0f;
	private	float 			confirmExportOlderTime = 0.0f;
	private	string			localSave = "";
	
	public void 	Update() 
	{
		if(confirmImportOlderTime > 0.0f) {
			// For example, a prompt stamped at 12.0 s is cleared on the first frame after 17.0 s,
			// and the next click asks again.
			if(Time.time - confirmImportOlderTime > 5.0f) {
				confirmImportOlderTime = 0.0f;	
				InfoMessage("");
			}
		}
		if(confirmExportOlderTime > 0.0f) {
			if(Time.time - confirmExportOlderTime > 5.0f) {
				confirmExportOlderTime = 0.0f;	
				InfoMessage("");
			}
		}
	}

	/* CloudSave_CoroutineCallback */

	public override void OnStartCoroutine(CloudSave_ServerCoroutine coroutine) {
		if(coroutine != runningCoroutine) {
			Debug.LogError("coroutine != runningCoroutine");
			return;
		}
		
		// A new request cancels any pending confirmation and hides both buttons until the end
		// callback sets them again.
		if(confirmImportOlderTime > 0.0f) confirmImportOlderTime = 0.0f;
		if(confirmExportOlderTime > 0.0f) confirmExportOlderTime = 0.0f;
		InfoMessage("");
		
		importButton.SetActive(false);
		exportButton.SetActive(false);

		if(coroutine.GetCoroutineType() == CloudSave_ServerCoroutine.CoroutineType.LoadGameSave) {
			cloudSavePreviewText.text = TranslateText("tCloudDownloadingCloudSaveInfo");
		}
	}
	public override void OnEndCoroutine(CloudSave_ServerCoroutine coroutine) {
		if(coroutine == null) return;
		if(coroutine != runningCoroutine) {
			Debug.LogError("coroutine != runningCoroutine");
			return;
		}

		// Both handlers read their result from runningCoroutine; the load handler clears it before
		// updating the buttons, so that an empty cloud can start the automatic export.
		if(runningCoroutine.GetCoroutineType() == CloudSave_ServerCoroutine.CoroutineType.LoadGameSave) {
			OnEndCoroutineLoad();
		} else if(runningCoroutine.GetCoroutineType() == CloudSave_ServerCoroutine.CoroutineType.StoreGameSave) {
			OnEndCoroutineStore();
		} else {
			Debug.LogError("unknown coroutine");
		}
		
		coroutine.Destroy();
		// After a load, runningCoroutine may already hold the store coroutine started by the
		// automatic export, so it is cleared only if it is still this one.
		if(runningCoroutine == coroutine) runningCoroutine = null;
	}

	protected void	OnEndCoroutineLoad() 
	{
		// On failure no cloud save is recorded and the message is left as is; the buttons are
		// still set from whatever cloud save the session holds.
		bool result = runningCoroutine.GetResult();
		if(result == true)	InfoMessage("");

		if(result == true) {
			string cloudSave = (runningCoroutine as CloudSave_ServerCoroutine_LoadGameSave).GetResultLoadedSave();
			CloudSave_Controller.Instance.OnReceivedCloudSave(this, cloudSave, true);
		}
		runningCoroutine = null;
		UpdateAfterReceivedCloudSave();
	}
	protected void	OnEndCoroutineStore() 
	{
		bool result = runningCoroutine.GetResult();
		if(result == true) {
			// On success the controller is given the exported local save, and the preview is then
			// rebuilt from the session's cloud save.
			CloudSave_Controller.Instance.OnSendSaveToCloud(this, localSave);

			InfoMessage("");
			cloudSavePreviewText.text = CloudSave_GameInterface.instance.GetSavePreview(CloudSave_UserSession.cloudSave);

			exportButton.SetActive(false);
			importButton.SetActive(false);
		} else {
			//cloudSave did not change - update button states
			UpdateAfterReceivedCloudSave();
		}
	}

	protected void UpdateAfterReceivedCloudSave()
	{
		// An empty string counts as no save in the cloud.
		if(CloudSave_UserSession.cloudSave.Length > 0) {
			cloudSavePreviewText.text = CloudSave_GameInterface.instance.GetSavePreview(CloudSave_UserSession.cloudSave);
		} else {
			cloudSavePreviewText.text = TranslateText("tCloudNoSaveInCloudInfo");
		}

		// Cloud is passed first, so Better means the cloud save wins and offers import, Worse
		// offers export, and Conflict offers both.
		CloudSave_GameInterface.CompareSaveResult	compareResult = CloudSave_GameInterface.instance.CompareSave(CloudSave_UserSession.cloudSave, localSave);
		importButton.SetActive(compareResult == CloudSave_GameInterface.CompareSaveResult.Better || compareResult == CloudSave_GameInterface.CompareSaveResult.Conflict);
		exportButton.SetActive(compareResult == CloudSave_GameInterface.CompareSaveResult.Worse || compareResult == CloudSave_GameInterface.CompareSaveResult.Conflict);

		// In a conflict where GetSaveCloudUserId returns a nonzero id other than the logged
		// account, export is hidden and only import stays.
		if(compareResult == CloudSave_GameInterface.CompareSaveResult.Conflict && CloudSave_GameInterface.instance.GetSaveCloudUserId() != 0 && CloudSave_GameInterface.instance.GetSaveCloudUserId() != CloudSave_UserSession.logged_account_id) {
			exportButton.SetActive(false);
			InfoMessage("tCloudMessageSavesConflictInfoCloudMenuDifferentCloudUsers");
		} else if(compareResult == CloudSave_GameInterface.CompareSaveResult.Conflict) {
			InfoMessage("tCloudMessageSavesConflictInfoCloudMenu");
		} 
		
		//cloud save is empty - export local save automatically
		if(compareResult == CloudSave_GameInterface.CompareSaveResult.Worse && CloudSave_UserSession.cloudSave.Length == 0) {
			OnClickExport();
		}
	}

	/* button handlers */

	public void OnClickBack()
	{
		CloudSave_Controller.Instance.On_MenuScreen_Back();
	}

	
	public void OnClickSetPassword()
	{
		// Ignored while a load or store request runs, like logout below.
		if(runningCoroutine != null) return;

		CloudSave_Controller.Instance.On_MenuScreen_SetPassword();
	}

	public void OnClickLogout()
	{
		if(runningCoroutine != null) return;

		CloudSave_Controller.Instance.On_MenuScreen_Logout();
	}

	public void OnClickImport()
	{
		// Does nothing while a request runs, while an export confirmation is pending, or when the
		// cloud holds no save.
		if(runningCoroutine != null || confirmExportOlderTime > 0.0f) return;

		if(CloudSave_UserSession.cloudSave.Length > 0) {
			CloudSave_GameInterface.CompareSaveResult	compareResult = CloudSave_GameInterface.instance.CompareSave(CloudSave_UserSession.cloudSave, localSave);
			// A first click on a worse cloud save only shows a prompt and stamps the time; a
			// second click within five seconds imports it anyway.
			if(compareResult != CloudSave_GameInterface.CompareSaveResult.Worse || confirmImportOlderTime > 0.0f) {
				if(confirmImportOlderTime > 0.0f) {
					confirmImportOlderTime = 0.0f;	
					InfoMessage("");
				}
				
				CloudSave_GameInterface.instance.ImportGameSave(CloudSave_UserSession.cloudSave);
				// localSave now equals the cloud save, so later comparisons and exports use the
				// imported data.
				localSave = CloudSave_UserSession.cloudSave;
				localSavePreviewText.text = CloudSave_GameInterface.instance.GetSavePreview(localSave);

				exportButton.SetActive(false);
				importButton.SetActive(false);
			} else {
				InfoMessage("tCloudConfirmImportWorseSaveMessage");
				confirmImportOlderTime = Time.time;
			}
		}
	}
	public void OnClickExport()
	{
		if(runningCoroutine != null || confirmImportOlderTime > 0.0f) return;

		// Arguments are reversed from UpdateAfterReceivedCloudSave: local comes first, so Worse
		// here means the local save is the worse one and needs confirmation.
		CloudSave_GameInterface.CompareSaveResult	compareResult = CloudSave_GameInterface.instance.CompareSave(localSave, CloudSave_UserSession.cloudSave);
		
		if(compareResult != CloudSave_GameInterface.CompareSaveResult.Worse || confirmExportOlderTime > 0.0f) {
			if(confirmExportOlderTime > 0.0f) {
				confirmExportOlderTime = 0.0f;	
				InfoMessage("");
			}

			// The save to send is handed over with InitParams before Run is started.
			runningCoroutine = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.StoreGameSave, this);
			(runningCoroutine as CloudSave_ServerCoroutine_StoreGameSave).InitParams(localSave);
			StartCoroutine(runningCoroutine.Run());
		} else {
			InfoMessage("tCloudConfirmExportWorseSaveMessage");
			confirmExportOlderTime = Time.time;
		}
	}

	public void OnClickImportFromOldCloud()
	{
		// Unlike the other buttons, this one is not blocked while a request runs.
		CloudSave_GameInterface.instance.OnImportFromOldCloud();
	}

}
