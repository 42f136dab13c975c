using UnityEngine;

/// <summary>
/// << LAST CHANGE >> : v1.0
/// </summary>
	
/// Attach to an object to send a Application.Quit command to it.

public class MUI_click_ApplicationQuit : MonoBehaviour{
	
	// ###################################################################################################
	
	void Click(){ Application.Quit(); }
}
