using UnityEngine;

/// <summary>
/// << LAST CHANGE >> : v1.0
/// </summary>
	
/// This script will set the default values for the game the first time it is run.
/// After this, it will load the values from the last session. To reset the values, use Reset().

/// "objectToCall" is the gameobject that contains the script implemented by developer
/// that will set all initial values for the game.
/// "functionToCall" is the function (which doesn't take any parameters) that does this.

/// The script is called on Awake so it need to be in the most persistent scene.
/// It will not be destroyed at scene switch, since that would kill the working variables of MUI_data.

public class MUI_Init : MonoBehaviour{
	[Tooltip("GameObject to call \nto initialize MUI_data \n(game checkboxes)")]
	public GameObject objectToCall;
	[Tooltip("function to call \nto initialize MUI_data \n(game checkboxes)")]
	public string functionToCall;

	// ###################################################################################################
	
	void Awake (){
		// Developer defaults run only on the first run. Once saved data exists it is loaded, and
		// functionToCall is not called.
		if(MUI_data.CanLoad()){
			MUI_data.Load();
		}else{
			MUI_data.Init();
			// SendMessage requires a receiver, so a wrong function name logs an error.
			if(objectToCall){ objectToCall.SendMessage(functionToCall);	}			
		}
	}
}
