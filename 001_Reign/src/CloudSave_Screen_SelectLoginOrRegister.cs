/*
 * Shows or hides a screen with three buttons that forward to the controller, passing true to
 * OnSelectScreen_ShowLogin for register and false for login.
 */
using UnityEngine;

public class CloudSave_Screen_SelectLoginOrRegister : CloudSave_Screen
{
	public override void ActivateScreen()
	{
		gameObject.SetActive(true);
	}

	public override void DeactivateScreen()
	{
		gameObject.SetActive(false);
	}

	public void OnClickRegister()
	{
		CloudSave_Controller.Instance.OnSelectScreen_ShowLogin(true);
	}
	
	public void OnClickLogin()
	{
		CloudSave_Controller.Instance.OnSelectScreen_ShowLogin(false);
	}

	public void OnClickBack()
	{
		CloudSave_Controller.Instance.On_LoginScreen_Back();
	}

}
