/*
 * Toggles a checked flag on click, shows it by swapping the renderer's material, and forwards each
 * change by SendMessage to a configured object and method.
 */
using UnityEngine;

public class CloudSave_Checkbox : MonoBehaviour {
	public bool isCheckedVal = false;
	public bool isChecked {
		get {
			return isCheckedVal;
		}
		set {
			isCheckedVal = value;
			changeMaterial();
		}
	}

	public GameObject objectToCall;
	public string functionToCall;
	public string functionCallParam;
	public Material materialOff;
	private Material materialOn;
	
	// Use this for initialization
	void Start () {
		// The material set in the scene becomes the checked look; until this runs materialOn is
		// null and changeMaterial does nothing.
		materialOn = renderer.material;
		changeMaterial();
	}
	private	void	changeMaterial()
	{
        if (materialOn == null)
            return;

		if(isCheckedVal) {
			renderer.material = materialOn;
		} else {
			renderer.material = materialOff;
		}
	}		
	
	void Click() {
		isChecked = !isChecked;
		if(objectToCall) {
			// A non-empty functionCallParam is sent instead of the new checked state.
			if(functionCallParam != null && functionCallParam != string.Empty)
				objectToCall.SendMessage(functionToCall, functionCallParam, SendMessageOptions.DontRequireReceiver);
			else
				objectToCall.SendMessage(functionToCall, isChecked, SendMessageOptions.DontRequireReceiver);
		}
	}
}
