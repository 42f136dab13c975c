/*
 * Wraps a TextMesh to a set width through TextSize, with the width multiplied by the parents' x
 * scales. The renderer stays hidden from Awake until the first break in Update, so unwrapped text
 * is not shown; TextChanged re-wraps at once. The last argument to FitToWidth is true only when
 * that scale differs from the previous call.
 */
using UnityEngine;

[RequireComponent (typeof (TextMesh))]
public class MUI_setup_LineBreak : MonoBehaviour {
	
	public static bool dontRemoveLineBreaks = false;
	
	public bool removeLineBreaks = false;
	public bool removeSingleLineBreaks = false;
	public int leaveFirstNbreaks = 0;
	
	public bool justifyLines = false;
	
	private TextSize ts = null;
	
	public float wantedWidth = 5f;
	private float lastScale = 1.0f;
	
	private bool breakLine = true;
	private void Awake() {
		ts = new TextSize(this.gameObject.GetComponent<TextMesh>());
		renderer.enabled = false;
	}
	
	void OnDrawGizmosSelected() {
		float scale = 1;
		Vector3 offset = new Vector3(0,0,0);
		TextMesh text = GetComponent<TextMesh>();
		
		for(Transform tr=transform.parent;tr;tr=tr.parent) {
			scale *= tr.localScale.x;
		}
		
		if(text.anchor == TextAnchor.UpperLeft || text.anchor == TextAnchor.MiddleLeft || text.anchor == TextAnchor.LowerLeft) {
			offset.x = (wantedWidth*scale)/2;
		}
		if(text.anchor == TextAnchor.UpperRight || text.anchor == TextAnchor.MiddleRight || text.anchor == TextAnchor.LowerRight) {
			offset.x = -(wantedWidth*scale)/2;
		}
		
		Gizmos.color = Color.green;
		// The box is fixed at 10 units tall; only its width and horizontal anchor offset follow
		// the settings.
		Gizmos.DrawWireCube(transform.position+offset,new Vector3(wantedWidth*scale,10,0.1f));
	}

	void Update() {
		// Delayed BreakNow - so that it can see the other scripts like MUI_cut_TextArea have done their job.
		if(breakLine)
			BreakNow();
	}
	
	public void TextChanged() {
		BreakNow();
	}
	
	void BreakNow() {
		if(ts == null)
			return;
		renderer.enabled = true;
		breakLine = false;
		
		float scale = 1;
		for(Transform tr=transform.parent;tr;tr=tr.parent) {
			scale *= tr.localScale.x;
		}
		
		// lastScale starts at 1, so with no parent scaling the first call passes false.
		if(scale == lastScale) {
			ts.FitToWidth(wantedWidth*scale,removeLineBreaks,removeSingleLineBreaks,leaveFirstNbreaks,justifyLines,false);
		} else {
			lastScale = scale;
			ts.FitToWidth(wantedWidth*scale,removeLineBreaks,removeSingleLineBreaks,leaveFirstNbreaks,justifyLines,true);
		}
	}
}
