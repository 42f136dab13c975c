/*
 * Once a second, hides every building object, then re-enables the one indexed by each non-null
 * manifest's typeID among the player's current base buildings.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BuildingsManager : MonoBehaviour
{
	public eBuilding[] type;
	public GameObject[] building;
	int time;
	void Update()
	{
		if (time > Time.time) return;
		time = (int)Time.time + 1;
		int i = 0;
		for (GameObject[] all = building; i < all.Length; i++) all[i].SetActive(false);
		i = 0;
		for (Manifest[] inBase = Player.GetBuildingsInThisBase(); i < inBase.Length; i++) if (inBase[i] != null) building[inBase[i].typeID].SetActive(true);
	}
}
