using UnityEngine;

/// <summary>
/// << LAST CHANGE >> : v1.0
/// </summary>

/// This class uses the states from MUI_data.
/// To create a new checkbox, attach this script to a gameObject you want to use.

/// You have to use either "stateNum" or "stateNumNS", depending if you want your value to be saved between sessions.

/// You may optionally add materialOff as a child material to show the disabled state
/// You need either a child material material called "checkmark" (additive, ZWrite Off) or materialOff,
/// to show the enabled state.

/// To call a game object every time the checkbox is clicked, set objectToCall and functionToCall.
/// The function can can take one optional argument, which will contain the new value of the checkbox 
/// after it is toggled.


public class MUI_Checkbox : MonoBehaviour
{
	//	 Editor variables:

	public eCheck stateNum;
	/// <summary>
	/// If stateNumNS is anything but noState, it takes priority and stateNum is ignored.
	/// </summary>
	public eCheckNotSaved stateNumNS;
	public GameObject objectToCall;
	public string functionToCall;
	public Material materialOff;
	
	//	 Working variables:
	
	private Material materialOn;	
	private Renderer r;
	
	// ###################################################################################################
	
	void Awake(){
		r = GetComponent<Renderer>();
	}
	
	void OnEnable (){
		// On first enable this runs before Start, while materialOn is still null, so Start applies
		// the state instead. Later enables refresh any change made while the object was hidden.
		if( materialOn ) { changeMaterial(); }
	}
	
	void Start ()
	{
		// The renderer's starting material becomes the "on" look.
		materialOn = r.material;
		changeMaterial();
	}
	
	// ###################################################################################################
	
	void changeMaterial(){
		if((stateNumNS==eCheckNotSaved.noState)?MUI_data.Get(stateNum):MUI_data.GetNS(stateNumNS)) { r.material = materialOn; }
		else { r.material = materialOff; }
	}
	
	// ###################################################################################################

	void Click(){
		if( stateNumNS == eCheckNotSaved.noState ){
			MUI_data.Switch(stateNum);
			changeMaterial();
			// The state switches before the message is sent, so the receiver gets the new value.
			if(objectToCall){ objectToCall.SendMessage(functionToCall,MUI_data.Get(stateNum)); }
		} else {
			MUI_data.SwitchNS(stateNumNS);
			changeMaterial();
			if(objectToCall) { objectToCall.SendMessage(functionToCall,MUI_data.GetNS(stateNumNS));}
		}
	}
}
