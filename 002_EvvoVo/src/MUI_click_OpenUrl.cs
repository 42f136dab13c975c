/*
 * When Click runs, it opens url with Application.OpenURL, unless Platform.linuxStandalone and
 * Platform.steam are both set; then nothing opens. SetUrl replaces the address.
 */
using UnityEngine;

public class MUI_click_OpenUrl : MonoBehaviour {
	public string url = "https://play.google.com/store/apps/developer?id=Sample+Studio";

	void Click() {
		if(url != string.Empty) {
		if(Platform.linuxStandalone && Platform.steam) {

        } else {
			Application.OpenURL(url);
            }
        }
	}
	
	
	public void SetUrl(string val) {
		url = val;
	}

}
