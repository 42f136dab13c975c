/*
 * When enabled, a logged-in session gets the close and enter buttons; otherwise the description is
 * replaced with a must-log-in message and only the alternate close button is shown.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MultiplayerDescriptionWindow : MonoBehaviour
{
	public TextMesh description;
	public GameObject buttonClose;
	public GameObject buttonEnter;
	public GameObject buttonCloseNotAvailable;

	public virtual void OnEnable()
	{
		if (CloudSave_UserSession.IsLoggedIn())
		{
			buttonClose.SetActive(true);
			buttonEnter.SetActive(true);
			buttonCloseNotAvailable.SetActive(false);
		}
		else
		{
			description.text = Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer");
			description.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
			buttonClose.SetActive(false);
			buttonEnter.SetActive(false);
			buttonCloseNotAvailable.SetActive(true);
		}
	}
}
