/*
 * Start activates objectToShow and deactivates objectToHide. MUISetupHideAll can later deactivate
 * or restore the show list, and it always keeps the hide list off.
 */
using UnityEngine;

public class MUI_setup_ShowHide : MonoBehaviour {
	
	public GameObject[] objectToShow;
	public GameObject[] objectToHide;
	/// <summary>
	/// Keeps a hide request that arrives before Start, so Start does not show those objects again.
	/// </summary>
	bool hideAllCall = false;
	
	void Start() {
		for(int i = 0; i < objectToShow.Length; i++) {
			objectToShow[i].SetActive(!hideAllCall);
		}
		for(int i = 0; i < objectToHide.Length; i++) {
			objectToHide[i].SetActive(false);
		}
	}
	
	void MUISetupHideAll(bool hide) {
		hideAllCall = hide;
		for(int i = 0; i < objectToShow.Length; i++) {
			objectToShow[i].SetActive(!hide);
		}
		for(int i = 0; i < objectToHide.Length; i++) {
			objectToHide[i].SetActive(false);
		}
	}
}
