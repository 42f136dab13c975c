/*
 * Start copies the TextMesh colour into the renderer material's _Color property, if a TextMesh is
 * present.
 */
using UnityEngine;

public class MUI_setup_FontColor : MonoBehaviour {
	
	void Start() {
		TextMesh font = gameObject.GetComponent<TextMesh>();
		if(font) {
			GetComponent<Renderer>().material.SetColor("_Color", font.color);
		}
	}

}
