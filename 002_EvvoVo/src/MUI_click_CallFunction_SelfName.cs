/*
 * When Click runs, it sends functionToCall to objectToCall, if set, with this GameObject's name as
 * the argument.
 */
using UnityEngine;

public class MUI_click_CallFunction_SelfName : MonoBehaviour {
	
	public GameObject objectToCall;
	public string functionToCall;

	void Click() {
		if(objectToCall) {
			objectToCall.SendMessage(functionToCall, gameObject.name);
		}
	}

}
