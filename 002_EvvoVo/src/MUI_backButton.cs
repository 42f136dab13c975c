using UnityEngine;

/// <summary>
/// << LAST CHANGE >> : v1.1
/// </summary>
	
/// Use this script to implement Android backbutton support.
/// Every object that contains the script will be called by a MUI list (e.g. button) 
/// if the back button is pressed (or esc in the editor), except in the cases below.

/// If the first object of the list is disabled, the second object will be called.
/// This is used, for example, when a "credits" screen is opened, it will then be placed
/// above the "title" screen. When back button is clicked the first time, it will call
/// the first object ("exit" button) but since it's not visible, it will call "back" button
/// on credits screen and close it.

/// If several objects are active, the front-most object will only call, not all.


public class MUI_backButton : MonoBehaviour{
	
	public int soundNum;
	
	// ###################################################################################################
	
    protected static float handledBackTime = 0;
	
	void Update () 
	{		
		if(MUI_Input.backKeyCode!=KeyCode.None && Input.GetKeyDown(MUI_Input.backKeyCode)){	// to avoid reaction on down press if not assigned
			// Every instance sees the same key press in the same frame. unscaledTime is fixed
			// within a frame, so only the first instance handles it.
			if( handledBackTime == Time.unscaledTime){ return;}	// because of update being called multiple times, even if in different objects!!!
			handledBackTime = Time.unscaledTime;				// else it will jump 2 backbutton menus...

			MUI_backButton [] buttons = FindObjectsOfType(typeof(MUI_backButton)) as MUI_backButton[];
			
			// The active instance with the lowest world z wins. Objects at z 10000 or more are
			// never chosen.
			float zMin = 10000;
			MUI_backButton best = null;
			
			for (int i=0; i<buttons.Length; i++) {
				if(buttons[i].gameObject.activeInHierarchy){
					if(buttons[i].gameObject.transform.position.z < zMin){
						zMin = buttons[i].gameObject.transform.position.z;
						best = buttons[i];
					}
				}
			}
			
			if(best!=null){
				// The sound comes from the instance that caught the key, not from the one clicked.
				// A value of -1 or lower plays nothing.
				if(soundNum>-1){ MUI_Sound.Play(soundNum); }
				best.gameObject.SendMessage("Click");
			}
		}
	}
}
