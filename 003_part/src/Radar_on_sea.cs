using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The minimap of the sea HUD: the player's ship at the centre, heading up, and a marker for every
/// ship within range (own, own fleet, friend, white flag, enemy) and for the base fort, each in
/// its eRadarColor.
/// </summary>
[Serializable]
public class Radar_on_sea : MonoBehaviour
{
	/// <summary>
	/// The marker template (inactive child with a Renderer); markers are copies of it.
	/// </summary>
	public GameObject marker;
	/// <summary>
	/// Marker material per eRadarColor.
	/// </summary>
	public Material[] colors;
	/// <summary>
	/// World distance shown at the radar's edge.
	/// </summary>
	public float range = 400f;
	/// <summary>
	/// The radar's radius in its own local units.
	/// </summary>
	public float radius = 1f;

	/// <summary>
	/// The base fort is shown while this is on; each scene starts with it on, a mission may turn
	/// it off.
	/// </summary>
	[NonSerialized] public static bool showFort = true;

	private List<GameObject> markers = new List<GameObject>();
	private Transform fort;
	private float time;

	/// <summary>
	/// Radius of the ellipse with half-axis a along the angle 0 and b across it, at angleDeg
	/// (degrees from the a axis): a at 0, b at 90.
	/// </summary>
	public static float ElipseR(float a, float b, float angleDeg)
	{
		float s = Mathf.Sin(angleDeg * Mathf.Deg2Rad);
		float c = Mathf.Cos(angleDeg * Mathf.Deg2Rad);
		return a * b / Mathf.Sqrt(b * b * c * c + a * a * s * s);
	}

	public virtual void Awake()
	{
		showFort = true;
		if (marker)
			marker.SetActive(false);
	}

	public virtual void Start()
	{
		UnityEngine.Object[] forts = FindObjectsOfType(typeof(BaseFort));
		if (forts.Length > 0)
			fort = ((BaseFort)forts[0]).transform;
	}

	/// <summary>
	/// Redrawn four times a second.
	/// </summary>
	public virtual void Update()
	{
		if (time > Time.time)
			return;
		time = Time.time + 0.25f;

		int n = 0;
		Ship own = ShipControl.GetShip();
		if (own)
		{
			Ship[] ships = ShipsManager.GetAllShips();
			if (ships != null)
				foreach (Ship s in ships)
					if (s && s.IsAlive() && Place(n, own, s.transform.position, GetColor(s, own)))
						n++;
			if (showFort && fort && Place(n, own, fort.position, eRadarColor.fort))
				n++;
		}
		for (int i = n; i < markers.Count; i++)
			markers[i].SetActive(false);
	}

	public virtual eRadarColor GetColor(Ship s, Ship own)
	{
		if (s == own)
			return eRadarColor.white;
		if (s.party == own.party)
			return eRadarColor.green;
		if (s.party == eParty.whiteFlag)
			return eRadarColor.yellow;
		if (s.party == Party.GetFriend(own.party))
			return eRadarColor.blue;
		if (MultiplayerGame.instance && !MultiplayerGame.instance.ArePartiesEnemies(own.party, s.party))
			return eRadarColor.blue;
		return eRadarColor.red;
	}

	/// <summary>
	/// Puts marker n at the position relative to the own ship, turned so the ship's heading is up;
	/// the template's own place is the radar's centre. False when the position is out of range.
	/// </summary>
	public virtual bool Place(int n, Ship own, Vector3 pos, eRadarColor color)
	{
		Vector3 d = pos - own.transform.position;
		d.y = 0;
		if (d.magnitude > range || !marker)
			return false;
		d = Quaternion.Euler(0, -own.transform.eulerAngles.y, 0) * d;
		while (markers.Count <= n)
			markers.Add((GameObject)Instantiate(marker, marker.transform.parent));
		GameObject m = markers[n];
		m.SetActive(true);
		m.transform.localPosition = new Vector3(d.x, d.z, 0) * (radius / range) + marker.transform.localPosition;
		if (colors != null && (int)color < colors.Length)
			m.GetComponent<Renderer>().material = colors[(int)color];
		return true;
	}
}
