/*
 * Shortens a TextMesh's text to fit a width, cutting characters from the end and appending a
 * suffix when any were removed. Each character's width is measured by rendering it alone and
 * reading the renderer bounds, then cached, so measuring overwrites the text until Calculate sets
 * it again. The limit is W times the product of the parents' x scales.
 */
using UnityEngine;
using System.Collections;

public class MUI_cut_TextArea : MonoBehaviour {
	protected TextMesh textMesh;
	public float W = 0.9f;
	public string cutSuffix = "...";

	protected Hashtable dictCharWidth = new Hashtable();
	
	void Awake() {
		textMesh = GetComponent<TextMesh>();
	}
	
	void Start() {
		Calculate();
	}
	
	void Update() {
	}
	
	public void TextChanged() {
		Calculate();
	}
	
	public void Calculate() {
		if(!textMesh)
			return;
		
		string txt = textMesh.text;
		float widNoTxt = GetTextWidth(cutSuffix,false);
		float wid2 = 0;
		
		float wantedWid =  W*Scale().x;
		
		bool bAdd = false;
		float wid1 = GetTextWidth(txt,false);
		// Once a character is dropped, the suffix width joins the total; e.g. text width 1.2,
		// suffix 0.3, limit 1.0 drops characters until the text width is at most 0.7.
		while(wid1+wid2>wantedWid && txt.Length>0) {
			wid1 -= GetCharWidth(txt[txt.Length-1],false);
			txt = txt.Remove(txt.Length-1);
			wid2 = widNoTxt;
			bAdd = true;
		}
		if(bAdd) {
			textMesh.text = txt+cutSuffix;
		} else {
			textMesh.text = txt;
		}
	}

	Vector2 Scale() {
		Vector2 ret = new Vector2(1,1);
		// Starts at the parent, so the object's own scale is not included.
		for(Transform tr=transform.parent;tr;tr=tr.parent) {
			ret.x *= tr.localScale.x;
			ret.y *= tr.localScale.y;
		}
		return ret;
	}
	
	void OnDrawGizmosSelected() {
		Vector2 scale = Scale();
		Vector3 offset = new Vector3(0,0,0);
		TextMesh text = GetComponent<TextMesh>();
		
		float height = 1;
		float width = W*scale.x;
		
		height *= scale.y;
		
		Gizmos.color = new Color(1,1,0,1);
		
		if(text.anchor == TextAnchor.UpperLeft || text.anchor == TextAnchor.MiddleLeft || text.anchor == TextAnchor.LowerLeft) {
			offset.x = width/2;
		} else if(text.anchor == TextAnchor.UpperRight || text.anchor == TextAnchor.MiddleRight || text.anchor == TextAnchor.LowerRight) {
			offset.x = -width/2;
		}
		if(text.anchor == TextAnchor.UpperLeft || text.anchor == TextAnchor.UpperCenter || text.anchor == TextAnchor.UpperRight) {
			offset.y = -height/2;
		}
		if(text.anchor == TextAnchor.LowerLeft || text.anchor == TextAnchor.LowerCenter || text.anchor == TextAnchor.LowerRight) {
			offset.y = +height/2;
		}
		
		Gizmos.DrawWireCube(transform.position+offset,new Vector3(width,height,0.1f));
	}

	protected float GetCharWidth(char c, bool restoreOldText) {
		if(dictCharWidth.ContainsKey(c))
			return (float)dictCharWidth[c];
		
		string oldTxt = string.Empty;
		if(restoreOldText) {
			oldTxt = textMesh.text;
		}
		
		float width;
		if(c == ' ') {
			textMesh.text = "a";
			float spaceStart = textMesh.renderer.bounds.size.x;
			textMesh.text = "a a";
			// A lone space has no visible bounds, so it is measured as the gap between two a's:
			// the width of "a a" minus twice the width of "a".
			width = textMesh.renderer.bounds.size.x-2*spaceStart;
		} else {
			textMesh.text = string.Empty+c;
			width = textMesh.renderer.bounds.size.x;
		}
		
		dictCharWidth.Add(c,width);
		
		if(restoreOldText) {
			textMesh.text = oldTxt;
		}
		return width;
	}
	
	protected float GetTextWidth(string txt, bool restoreOldText) {
		float ret = 0;
		for (int i=0;i<txt.Length;i++) {
			// Restoring is asked for only on the last character's measurement.
			ret += GetCharWidth(txt[i],restoreOldText && i==txt.Length-1);
		}
		return ret;
	}
}
