/*
 * When Click runs, it sends functionToCall with the Vector3 param to objectToCall through
 * SendMessage, only if a target and a non-empty name are set. The MUI_Set methods let other
 * objects change target, method and vector.
 */
using UnityEngine;

public class MUI_click_CallFunction_V3 : MonoBehaviour {
	
	public GameObject objectToCall;
	public string functionToCall;
	public Vector3 param;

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
	
	void MUI_SetParam(Vector3 p) {
		param = p;
	}

}
