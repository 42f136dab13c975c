using UnityEngine;

/// <summary>
/// Asked after the first log-in when the account has no cloud save yet: import the game from the
/// old cloud (Yes) or go on to the main menu (No).
/// </summary>
public class CloudSave_Screen_ImportOldCloudMessage : CloudSave_Screen
{
	public override void ActivateScreen ()
	{
		gameObject.SetActive (true);
		InfoMessage ("tCloudImportOldCloudQuestion");
	}

	public override void DeactivateScreen ()
	{
		gameObject.SetActive (false);
	}

	/*** Button events ***/

	public void OnClickYes ()
	{
		CloudSave_Controller.Instance.On_ImportOldCloudMessage_Yes ();
	}

	public void OnClickNo ()
	{
		CloudSave_Controller.Instance.On_ImportOldCloudMessage_No ();
	}
}
