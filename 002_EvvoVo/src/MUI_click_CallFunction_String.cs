/*
 * When Click runs, it sends functionToCall with the string param, empty by default, to
 * objectToCall through SendMessage if a target is set. The Set methods let other objects change
 * all three values.
 */
using UnityEngine;

public class MUI_click_CallFunction_String : MonoBehaviour {
	
	public GameObject objectToCall;
	public string functionToCall;
	public string param = string.Empty;

	void SetObjectToCall(GameObject obj) {
		objectToCall = obj;
	}

	void SetFunctionToCall(string fun) {
		functionToCall = fun;
	}
	
	void SetParam(string val) {
		param = val;
	}
	
	void Click() {
		if(objectToCall) {
			objectToCall.SendMessage(functionToCall, param);
		}
	}

}
