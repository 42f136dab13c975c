/*
 * Holds two endpoint transforms and a width; after init, UpdatePos stores both endpoint positions
 * relative to a given pivot.
 */
using System;
using UnityEngine;

[Serializable]
public class Rope
{
	public Vector3 from;
	public Vector3 to;
	public float width;

	public Transform fromT;
	public Transform toT;

	public virtual void init(Transform f, Transform t, float w)
	{
		this.fromT = f;
		this.toT = t;
		this.width = w;
	}

	public virtual void UpdatePos(Vector3 pivot)
	{
		from = fromT.position - pivot;
		to = toT.position - pivot;
	}
}
