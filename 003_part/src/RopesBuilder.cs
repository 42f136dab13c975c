using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the rigging ropes of a ship (RigBuilder calls it): each rope is a thin strip between two
/// hooks. Static ropes become one mesh on the child "Ropes" (MergeMesh folds it into the rig);
/// dynamic ropes, tied to yards and sails that swing, are a mesh on the child "x" (skipped by
/// MergeMesh) that follows its hooks every frame.
/// </summary>
[System.Serializable]
public class RopesBuilder : MonoBehaviour
{
	public Material ropeMaterial;

	private List<Rope> ropes = new List<Rope>();
	private List<Rope> dynamicRopes = new List<Rope>();
	private Mesh staticMesh;
	private Mesh dynamicMesh;

	/// <summary>
	/// Drops the ropes built before; every AddRope that follows belongs to the new set.
	/// </summary>
	public virtual void RegisterStart()
	{
		ropes.Clear();
		dynamicRopes.Clear();
	}

	public virtual void AddRope(Transform from, Transform to, float width, bool dynamic)
	{
		Rope rope = new Rope();
		rope.init(from, to, width);
		if (dynamic)
			dynamicRopes.Add(rope);
		else
			ropes.Add(rope);
	}

	/// <summary>
	/// Makes the two rope meshes from the ropes added since RegisterStart.
	/// </summary>
	public virtual void RegisterEnd()
	{
		staticMesh = MakeMesh("Ropes", ropes);
		dynamicMesh = MakeMesh("x", dynamicRopes);
		Fill(staticMesh, ropes);
		Fill(dynamicMesh, dynamicRopes);
	}

	public virtual void LateUpdate()
	{
		if (dynamicMesh != null && dynamicRopes.Count > 0)
			Fill(dynamicMesh, dynamicRopes);
	}

	private Mesh MakeMesh(string name, List<Rope> list)
	{
		Transform child = transform.Find(name);
		if (!child)
		{
			child = new GameObject(name).transform;
			child.parent = transform;
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.localScale = Vector3.one;
		}
		MeshFilter filter = child.GetComponent<MeshFilter>();
		if (!filter) filter = child.gameObject.AddComponent<MeshFilter>();
		MeshRenderer r = child.GetComponent<MeshRenderer>();
		if (!r) r = child.gameObject.AddComponent<MeshRenderer>();
		if (ropeMaterial) r.sharedMaterial = ropeMaterial;
		Mesh mesh = new Mesh();
		mesh.name = name;
		filter.sharedMesh = mesh;
		return mesh;
	}

	/// <summary>
	/// One quad per rope, in the space of this object (the ropes' children sit at its origin).
	/// </summary>
	private void Fill(Mesh mesh, List<Rope> list)
	{
		Vector3[] v = new Vector3[list.Count * 4];
		Vector2[] uv = new Vector2[list.Count * 4];
		int[] tri = new int[list.Count * 6];
		Vector3 pivot = transform.position;
		for (int i = 0; i < list.Count; i++)
		{
			Rope rope = list[i];
			if (!rope.fromT || !rope.toT)
				continue;
			rope.UpdatePos(pivot);
			Vector3 a = transform.InverseTransformPoint(pivot + rope.from);
			Vector3 b = transform.InverseTransformPoint(pivot + rope.to);
			Vector3 side = Vector3.Cross(b - a, Vector3.forward);
			if (side.sqrMagnitude < 1e-6f)
				side = Vector3.Cross(b - a, Vector3.right);
			side = side.normalized * (rope.width * 0.5f);
			v[i * 4] = a - side;
			v[i * 4 + 1] = a + side;
			v[i * 4 + 2] = b + side;
			v[i * 4 + 3] = b - side;
			uv[i * 4] = new Vector2(0, 0);
			uv[i * 4 + 1] = new Vector2(1, 0);
			uv[i * 4 + 2] = new Vector2(1, 1);
			uv[i * 4 + 3] = new Vector2(0, 1);
			tri[i * 6] = i * 4;
			tri[i * 6 + 1] = i * 4 + 1;
			tri[i * 6 + 2] = i * 4 + 2;
			tri[i * 6 + 3] = i * 4;
			tri[i * 6 + 4] = i * 4 + 2;
			tri[i * 6 + 5] = i * 4 + 3;
		}
		mesh.Clear();
		mesh.vertices = v;
		mesh.uv = uv;
		mesh.triangles = tri;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
