using UnityEngine;

/// <summary>
/// One ship of a battleships board: its size, grid cell (left-top), facing, its scene object, and
/// whether it is sunk or placed where it touches or overlaps another ship.
/// </summary>
[System.Serializable]
public class BShipInfo
{
	public eBShipType type;
	public int x;
	public int y;
	public eBShipDir dir;
	public GameObject go;
	public bool sunk;
	public bool badPos;
}
