/*
 * After a 0.2 second delay, destroys the whole object outside town or in a small town; otherwise
 * removes only this script, leaving the object shown.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BuyShipButton : MonoBehaviour
{
	float time;
	void Awake()
	{
		time = Time.time + 0.2f;
	}
	void Update()
	{
		if (time >= Time.time) return;
		if (!Player.IsInTown()) Destroy(gameObject);
		else
		{
			Location location = Map.GetLocation(Player.area);
			if ((location != null) && (location.type == eLoc.town) && (location.size == eLocSize.small)) Destroy(gameObject);
			else Destroy(this);
		}
	}
}
