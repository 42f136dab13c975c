/*
 * Shows a text message and, on OK or Cancel, hands the screen to return to and the stored callback
 * to the controller with true or false.
 */
using UnityEngine;
using System;

public class CloudSave_Screen_Message : CloudSave_Screen
{
	public	TextMesh		messageText;

	protected	CloudSave_Screen				backToScreen;
	protected	System.Action<bool>				resultCallback;

	public override void ActivateScreen()
	{
		gameObject.SetActive(true);
	}
	public override void DeactivateScreen()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Until Init runs, both stored references are null and are passed on as such; a null
	/// messageText leaves the text unset.
	/// </summary>
	public void Init(string text, CloudSave_Screen _backToScreen, System.Action<bool> _resultCallback)
	{
		if(messageText != null) {
			messageText.text = text;
			messageText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}

		this.backToScreen = _backToScreen;
		this.resultCallback = _resultCallback;
	}

	/* button events */

	public void OnClickOK()
	{
		CloudSave_Controller.Instance.On_MessageScreen_Closed(backToScreen, resultCallback, true);
	}

	public void OnClickCancel()
	{
		CloudSave_Controller.Instance.On_MessageScreen_Closed(backToScreen, resultCallback, false);
	}	
}
