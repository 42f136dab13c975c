/*
 * Builds a nine-slice quad: a unit square centred on the origin, laid out as a 4 by 4 vertex grid.
 * Vertex margins are divided by the object's scale and multiplied by borderScale, while UVs keep
 * the raw margins, so the borders stay the same world size when the object is stretched.
 */
using UnityEngine;

public class MUI_setup_SliceCorners : MonoBehaviour {
	public bool emptyCenter = false;
	public float marginU = 0.2f;
	public float marginV = 0.2f;
	public float borderScale = 3f;
	public float maxBorderScale = 2f;
	
	public void Calculate() {
		float u = marginU, v = marginV;
		// The clamp writes back to the field; with the defaults 3 and 2, borderScale becomes 2.
		if(borderScale > maxBorderScale) {
			borderScale = maxBorderScale;
		}

		MeshFilter mf = GetComponent<MeshFilter>();
		if( mf == null) {
			Debug.LogError("MeshFilter not found!");
			return;
		}
		
		mf.mesh = new Mesh();
		Mesh m = mf.sharedMesh;
		m.Clear();
		
		float u2 = u, v2 = v;
		
		Vector3 scale = transform.localScale;
		// Example: marginU 0.2, scale.x 4 and borderScale 2 give u = 0.1, so the inner vertices
		// sit at x ±0.4 while their UVs stay at 0.2 and 0.8.
		u /= scale.x;
		v /= scale.y;
		
        u *= borderScale;
		v *= borderScale;
		
		// Rows run from top to bottom, so index = row*4 + column.
		m.vertices = new Vector3[] {
			new Vector3(-0.5f, 0.5f, 0),
			new Vector3(-0.5f +u, 0.5f, 0),
			new Vector3(0.5f -u, 0.5f, 0),
			new Vector3(0.5f, 0.5f, 0),
			
			new Vector3(-0.5f, 0.5f -v, 0),
			new Vector3(-0.5f +u, 0.5f -v, 0),
			new Vector3(0.5f -u, 0.5f -v, 0),
			new Vector3(0.5f, 0.5f -v, 0),
			
			new Vector3(-0.5f, -0.5f +v, 0),
			new Vector3(-0.5f +u, -0.5f +v, 0),
			new Vector3(0.5f -u, -0.5f +v, 0),
			new Vector3(0.5f, -0.5f +v, 0),
			
			new Vector3(-0.5f, -0.5f, 0),
			new Vector3(-0.5f +u, -0.5f, 0),
			new Vector3(0.5f -u, -0.5f, 0),
			new Vector3(0.5f, -0.5f, 0),
		};
		m.uv = new Vector2[] {
			new Vector2(0, 1),
			new Vector2(u2, 1),
			new Vector2(1 -u2, 1),
			new Vector2(1, 1),
			
			new Vector2(0, 1 -v2),
			new Vector2(u2, 1 -v2),
			new Vector2(1 -u2, 1 -v2),
			new Vector2(1, 1 -v2),
			
			new Vector2(0, v2),
			new Vector2(u2, v2),
			new Vector2(1 -u2, v2),
			new Vector2(1, v2),
			
			new Vector2(0, 0),
			new Vector2(u2, 0),
			new Vector2(1 -u2, 0),
			new Vector2(1, 0),
		};
		// Nine cells of two triangles each; emptyCenter drops the middle cell, which spans
		// vertices 5, 6, 9 and 10.
		if(emptyCenter) {
			m.triangles = new int[] { 0, 1, 4, 1, 5, 4,
							1, 2, 5, 2, 6, 5,
							2, 3, 6, 3, 7, 6,
							
							 4, 5, 8, 5, 9, 8,
							 6, 7, 10, 7, 11, 10,
							
							 8, 9, 12, 9, 13, 12,
							 9, 10, 13, 10, 14, 13,
							 10, 11, 14, 11, 15, 14 };
		} else {
		m.triangles = new int[] { 0, 1, 4, 1, 5, 4,
							1, 2, 5, 2, 6, 5,
							2, 3, 6, 3, 7, 6,
							
							 4, 5, 8, 5, 9, 8,
							 5, 6, 9, 6, 10, 9,
							 6, 7, 10, 7, 11, 10,
							
							 8, 9, 12, 9, 13, 12,
							 9, 10, 13, 10, 14, 13,
							 10, 11, 14, 11, 15, 14 };
		}
		m.RecalculateNormals();
		m.RecalculateBounds();
	}
	
	void Start() {
		Calculate();
	}
}
