using System;
using UnityEngine;

//calls a function when this behaviour is enabled
[System.Serializable]
public class CallbackOnEnable : MonoBehaviour
{
	public GameObject callbackTarget;
	public string callbackFunction;
	public string callbackParam;
	void OnEnable()
	{
		// Passes this component, not callbackParam; an empty name or missing target sends nothing.
		if (callbackTarget && callbackFunction.Length > 0) callbackTarget.SendMessage(callbackFunction, this, SendMessageOptions.DontRequireReceiver);
	}
}
