/*
 * Zooms by setting a uniform localScale z within min and max, scales localPosition by the same
 * ratio, then calls MUI_Scroll.UpdateZoom. The zoom comes from mid in Start, from MUI_Input each
 * frame, or from SetZoom.
 */
using UnityEngine;

public class MUI_zoom : MonoBehaviour {
	
	public bool hideOnStart = true;
	
	public float min = 0.5f, max = 1.5f, mid = 1;
	public float speed = 1;
	
	private MUI_Scroll scroll;
	
	// Use this for initialization
	void Awake () {
		
		Renderer r = GetComponent<Renderer>();
		if(hideOnStart && r) {
			r.enabled = false;
		}
		
		scroll = GetComponent<MUI_Scroll>();			
	}
	
	void Start() {
		if(mid != 1) {
			float z = transform.localScale.x;
			transform.localPosition /= z;
			z = Mathf.Clamp(mid, min, max);
			transform.localPosition *= z;
			transform.localScale = new Vector3(z, z, z);
			if(scroll) {
				scroll.UpdateZoom();
			}
		}
	}
	
	void Update () {
		if(MUI_Input.zoom) {
			float z = transform.localScale.x;
			// Dividing by the old z and multiplying by the new z makes the position follow the
			// zoom. For example, zoomVal 1 at speed 1 takes z from 1 to 1.1, and x from 2 to 2.2.
			transform.localPosition /= z;
			z = Mathf.Clamp(z + MUI_Input.zoomVal * speed * 0.1f, min, max);
			transform.localPosition *= z;
			transform.localScale = new Vector3(z, z, z);
			if(scroll) {
				scroll.UpdateZoom();
			}
		}
	}
	
	void SetZoom(float zoom) {
		float z = transform.localScale.x;
		transform.localPosition /= z;
		z = Mathf.Clamp(zoom, min, max);
		transform.localPosition *= z;
		transform.localScale = new Vector3(z, z, z);
		if(scroll) {
			scroll.UpdateZoom();
		}
        }
}
