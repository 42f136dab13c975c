using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sea map (the scene's Map_UI object). When it is first made active it gathers the Location
/// children into a static table, which the static look-ups read from any scene object. Each time
/// it opens it sets the towns' owners for the date and the conquests, and centres on the place
/// asked for by CenterOnLocationAfterOpen, else on the player's; only the places the player can see
/// are shown. The map lies in the x-y plane of this object.
/// </summary>
[System.Serializable]
public class Map : MonoBehaviour
{
	/// <summary>
	/// Month names for dates, read as [month - 1].
	/// </summary>
	[System.NonSerialized]
	public static string[] monthText = new string[] {
		"January", "February", "March", "April", "May", "June",
		"July", "August", "September", "October", "November", "December"
	};
	/// <summary>
	/// By area; also kept as a list in area order, so searches give the same order every time.
	/// </summary>
	[System.NonSerialized]
	static Dictionary<int, Location> locations = new Dictionary<int, Location>();
	[System.NonSerialized]
	static List<Location> locationList = new List<Location>();
	[System.NonSerialized]
	static Map instance;
	[System.NonSerialized]
	static Location centerLocation;
	[System.NonSerialized]
	static bool centerOnce;

	public virtual void Awake()
	{
		instance = this;
		locations.Clear();
		locationList.Clear();
		foreach (Location l in GetComponentsInChildren<Location>(true))
		{
			locations[l.area] = l;
			locationList.Add(l);
		}
		locationList.Sort((a, b) => a.area.CompareTo(b.area));
	}

	public virtual void OnEnable()
	{
		UpdateTownParties();
		// Only the places that the player's charts and task show are on the map to be clicked.
		foreach (Location l in locationList)
			if (l) l.gameObject.SetActive(l.IsVisible());
		// It opens on the place asked for, else on the player's own.
		Location c = centerLocation ? centerLocation : GetLocation(Player.area);
		if (c) Center(c);
		if (centerLocation && centerOnce) centerLocation = null;
	}

	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	/// <summary>
	/// Each town gets back the owner of the map, then the owner the date gives it
	/// (TownsParty.UpdateParty), and towns the player conquered belong to the player.
	/// </summary>
	protected virtual void UpdateTownParties()
	{
		GameDate.Init();
		for (int i = 0; i < locationList.Count; i++)
		{
			Location l = locationList[i];
			if (!l || l.type != eLoc.town) continue;
			l.RestoreOriginalParty();
			TownsParty.UpdateParty(l);
			if (Player.IsConqueredTown(l.area)) l.ChangeTownParty(eParty.player);
		}
	}

	/// <summary>
	/// Slides the map so the place sits at the map's origin, and a scroll it lies in back to its
	/// start: the place is in the middle of the map window.
	/// </summary>
	protected virtual void Center(Location l)
	{
		Vector3 p = l.transform.localPosition;
		Vector3 s = transform.localScale;
		transform.localPosition = new Vector3(-p.x * s.x, -p.y * s.y, transform.localPosition.z);
		if (transform.parent) transform.parent.SendMessage("ResetScroll", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Null (a destroyed or missing object) when no place has this area.
	/// </summary>
	public static Location GetLocation(int area)
	{
		Location l;
		return locations.TryGetValue(area, out l) ? l : null;
	}

	/// <summary>
	/// Empty when no place has this area.
	/// </summary>
	public static string GetLocationName(int area)
	{
		Location l = GetLocation(area);
		return l ? l.GetName() : string.Empty;
	}

	/// <summary>
	/// The place's position on the map (x and y); zero when no place has this area.
	/// </summary>
	public static Vector3 GetLocationPos(int area)
	{
		Location l = GetLocation(area);
		return l ? l.transform.localPosition : Vector3.zero;
	}

	/// <summary>
	/// Visible mission areas within radius of the area that hold no generated mission and are not
	/// the job's area; null when there is none.
	/// </summary>
	public static int[] GetFreeMissionLocationAround(int area, int radius)
	{
		return FindMissionLocations(area, radius, true);
	}

	/// <summary>
	/// Every visible mission area within radius of the area; null when there is none.
	/// </summary>
	public static int[] GetMissionLocationAround(int area, int radius)
	{
		return FindMissionLocations(area, radius, false);
	}

	static int[] FindMissionLocations(int area, int radius, bool onlyFree)
	{
		Location center = GetLocation(area);
		if (!center) return null;
		List<int> found = new List<int>();
		for (int i = 0; i < locationList.Count; i++)
		{
			Location l = locationList[i];
			if (!l || l.type != eLoc.mission || !l.IsVisible()) continue;
			if ((l.transform.localPosition - center.transform.localPosition).magnitude > radius) continue;
			if (onlyFree && (Player.HasMissionInArea(l.area) || (Player.job != null && Player.job.Has() && Player.job.GetArea() == l.area))) continue;
			found.Add(l.area);
		}
		return found.Count > 0 ? found.ToArray() : null;
	}

	/// <summary>
	/// The treasure island nearest to the town, paired with it; null when the town or any treasure
	/// island is missing.
	/// </summary>
	public static PairTownTreasureIsland SelectClosestTreasureIsland(int town)
	{
		Location t = GetLocation(town);
		if (!t) return null;
		Location best = null;
		float bestDist = 0;
		for (int i = 0; i < locationList.Count; i++)
		{
			Location l = locationList[i];
			if (!l || l.type != eLoc.treasureIsland) continue;
			float dist = (l.transform.localPosition - t.transform.localPosition).sqrMagnitude;
			if (!best || dist < bestDist)
			{
				best = l;
				bestDist = dist;
			}
		}
		if (!best) return null;
		PairTownTreasureIsland pair = new PairTownTreasureIsland();
		pair.townId = town;
		pair.treasureIslandId = best.area;
		return pair;
	}

	/// <summary>
	/// The map centres on the place when it opens next (at once when it is open). With once, only
	/// on that opening; else on every opening until another place is asked for.
	/// </summary>
	public static void CenterOnLocationAfterOpen(Location location, bool once)
	{
		centerLocation = location;
		centerOnce = once;
		if (instance && instance.gameObject.activeInHierarchy && location)
		{
			instance.Center(location);
			if (once) centerLocation = null;
		}
	}
}
