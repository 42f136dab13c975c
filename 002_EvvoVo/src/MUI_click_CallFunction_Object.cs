/*
 * When Click runs, it sends functionToCall with the GameObject param to objectToCall through
 * SendMessage; it checks only that a target is set. The Set methods let other objects rewire all
 * three values.
 */
using UnityEngine;

public class MUI_click_CallFunction_Object : MonoBehaviour {
	
	public GameObject objectToCall;
	public string functionToCall;
	public GameObject param;
	
	void SetObjectToCall(GameObject obj) {
		objectToCall = obj;
	}

	void SetFunctionToCall(string fun) {
		functionToCall = fun;
	}
	
	void SetParam(GameObject val) {
		param = val;
	}
	
	void Click() {
		if(objectToCall) {
			objectToCall.SendMessage(functionToCall, param);
		}
	}

}
