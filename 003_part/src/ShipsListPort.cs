/*
 * Serializable list of ship manifests for one area; the constructor starts ships as an empty list
 * rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShipsListPort
{
	public int area;
	public List<Manifest> ships;

	public ShipsListPort()
	{
		this.ships = new System.Collections.Generic.List<Manifest>();
	}
}
