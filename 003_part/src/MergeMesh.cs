using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Folds the meshes below this object into one mesh on its own MeshFilter and Renderer, drawn with
/// the first part's material, and switches the parts' renderers off. Parts named "x" (the yards,
/// sails and ropes that move) and everything below them are left as they are. Sent as the message
/// MergeMeshNow (RigBuilder, LOD).
/// </summary>
[System.Serializable]
public class MergeMesh : MonoBehaviour
{
	public virtual void MergeMeshNow()
	{
		List<MeshFilter> parts = new List<MeshFilter>();
		foreach (Transform child in transform)
			Collect(child, parts);

		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		Material material = null;
		Matrix4x4 toLocal = transform.worldToLocalMatrix;
		foreach (MeshFilter part in parts)
		{
			Mesh mesh = part.sharedMesh;
			Renderer r = part.GetComponent<Renderer>();
			Matrix4x4 m = toLocal * part.transform.localToWorldMatrix;
			int first = vertices.Count;
			Vector3[] v = mesh.vertices;
			Vector3[] n = mesh.normals;
			Vector2[] t = mesh.uv;
			for (int i = 0; i < v.Length; i++)
			{
				vertices.Add(m.MultiplyPoint3x4(v[i]));
				normals.Add(i < n.Length ? m.MultiplyVector(n[i]).normalized : Vector3.up);
				uv.Add(i < t.Length ? t[i] : Vector2.zero);
			}
			foreach (int index in mesh.triangles)
				triangles.Add(first + index);
			if (!material)
				material = r.sharedMaterial;
			r.enabled = false;
		}

		MeshFilter filter = GetComponent<MeshFilter>();
		if (!filter) filter = gameObject.AddComponent<MeshFilter>();
		Renderer own = GetComponent<Renderer>();
		if (!own) own = gameObject.AddComponent<MeshRenderer>();
		Mesh merged = new Mesh();
		merged.name = name + " merged";
		merged.vertices = vertices.ToArray();
		merged.normals = normals.ToArray();
		merged.uv = uv.ToArray();
		merged.triangles = triangles.ToArray();
		merged.RecalculateBounds();
		filter.sharedMesh = merged;
		if (material)
			own.sharedMaterial = material;
	}

	private void Collect(Transform t, List<MeshFilter> parts)
	{
		if (t.name == "x" || !t.gameObject.activeInHierarchy)
			return;
		MeshFilter filter = t.GetComponent<MeshFilter>();
		Renderer r = t.GetComponent<Renderer>();
		if (filter && filter.sharedMesh && r && r.enabled)
			parts.Add(filter);
		foreach (Transform child in t)
			Collect(child, parts);
	}
}
