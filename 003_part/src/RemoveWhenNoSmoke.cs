/*
 * Destroys its own game object on wake whenever the smoke setting is off.
 */
using UnityEngine;

[System.Serializable]
public class RemoveWhenNoSmoke : MonoBehaviour
{

	public void Awake ()
	{
		if (!MUI_data.Get (eCheck.SmokeOn)) {
			Destroy (gameObject);
		}
	}
	
}
