/*
 * Awake multiplies local x by MUI_Screen width*0.75/height, which is 1 at 4:3; for example, 16:9
 * turns x 2 into about 2.67. It then hides the renderer if hideOnStart is set.
 */
using UnityEngine;

public class MUI_setup_Anchor : MonoBehaviour {
	
	public bool hideOnStart = true;
	
	// Use this for initialization
	void Awake () {
		Vector3 pos = transform.localPosition;
		pos.x *= MUI_Screen.width * 0.75f / MUI_Screen.height;
		transform.localPosition = pos;

		Renderer r = GetComponent<Renderer>();
		if(hideOnStart && r) {
			r.enabled = false;
		}
	}
}
