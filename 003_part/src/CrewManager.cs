using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a ship beside its steering wheel and takes the crew figures on board. A figure taken by
/// one ship is not taken again by another; Reset frees them all, so a newly created ship does not
/// reuse the figures of the ship before it.
/// </summary>
[System.Serializable]
public class CrewManager : MonoBehaviour
{
	static List<AnimatedSailor> taken = new List<AnimatedSailor>();

	public override void Start ()
	{
		foreach (AnimatedSailor s in GetComponentsInChildren<AnimatedSailor>(true))
		{
			if (!taken.Contains(s))
				taken.Add(s);
		}
	}

	public static new void Reset ()
	{
		taken.Clear();
	}
}
