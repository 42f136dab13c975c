/*
 * Holds the open-world area object, which Initialize loads from Resources and places at the
 * origin. Active reports whether it was created, and PositionFromLocation drops a location's z.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OpenWorld
{
	[System.NonSerialized]
	public static GameObject instance;

	public static Vector2 PositionFromLocation(int area)
	{
		Vector3 pos = Map.GetLocationPos(area);
		return new Vector2(pos.x, pos.y);
	}

	public static void Initialize()
	{
		instance = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Area/Area_OpenWorld"), Vector3.zero, Quaternion.identity);
		instance.SetActive(true);
	}

	public static bool Active()
	{
        if (instance != null)
            return true;
        else
            return false;
    }
}
