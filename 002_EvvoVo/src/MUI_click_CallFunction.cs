using UnityEngine;

/// <summary>
/// << LAST CHANGE >> : v1.0
/// </summary>

/// Attach to an object to call a function on another object when it is clicked.
/// "functionToCall" is called without an argument.
/// "objectToCall" is which object the function will be called on. If nothing is specified,
/// 	an error is logged.

	
public class MUI_click_CallFunction : MonoBehaviour{
	
	public GameObject objectToCall;
	public string functionToCall;		// function to call, no argument
	
	// ###################################################################################################
	
	void Click(){
		if(objectToCall){
			// No argument is sent, so the target method must take none, and a missing method logs
			// an error.
			objectToCall.SendMessage(functionToCall);
		}else{
			Debug.LogError(this.gameObject.name + " - MUI:  no object to call");
		}
	}
}
