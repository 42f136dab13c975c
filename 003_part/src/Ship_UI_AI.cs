using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The fleet window at sea: one Ship_UI_AI_ShipLine per own ship in this area, made from an
/// inactive template line, each line below the one before. The lines are made anew each time the
/// window opens.
/// </summary>
[Serializable]
public class Ship_UI_AI : MonoBehaviour
{
	/// <summary>
	/// The inactive template line; the first line takes its place.
	/// </summary>
	public Ship_UI_AI_ShipLine line;
	/// <summary>
	/// Distance between two lines, downwards.
	/// </summary>
	public float lineSpacing = 1f;

	private List<Ship_UI_AI_ShipLine> lines = new List<Ship_UI_AI_ShipLine>();

	public virtual void OnEnable()
	{
		foreach (Ship_UI_AI_ShipLine l in lines)
			if (l)
				Destroy(l.gameObject);
		lines.Clear();

		line.gameObject.SetActive(false);
		Ship[] ships = Player.GetSpawnedShipsInThisArea();
		if (ships == null)
			return;
		bool multiplayer = MultiplayerGame.instance;
		foreach (Ship ship in ships)
		{
			if (!ship)
				continue;
			int idx = lines.Count;
			GameObject go = (GameObject)Instantiate(line.gameObject, line.transform.parent);
			go.transform.localPosition = line.transform.localPosition + Vector3.down * lineSpacing * idx;
			go.SetActive(true);
			Ship_UI_AI_ShipLine l = go.GetComponent<Ship_UI_AI_ShipLine>();
			l.Init(ship.manifest, idx, multiplayer);
			lines.Add(l);
		}
	}
}
