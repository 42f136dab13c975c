/*
 * When Click runs, it sends functionToCall with the int param to objectToCall through SendMessage,
 * but only if a target and a non-empty name are set. The MUI_Set methods let other objects change
 * these by message.
 */
using UnityEngine;

public class MUI_click_CallFunction_Int : MonoBehaviour {
	
	public GameObject objectToCall;
	public string functionToCall;
	public int param;

	void Click() {
		if(objectToCall && functionToCall != string.Empty) {
			objectToCall.SendMessage(functionToCall, param);
		}
	}
	
	void MUI_SetGameObject(GameObject go) {
		objectToCall = go;
	}
	
	void MUI_SetFunction(string fun) {
		functionToCall = fun;
	}
	
	void MUI_SetParam(int p) {
		param = p;
	}

}
