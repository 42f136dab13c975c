using UnityEngine;

/// <summary>
/// One place on the sea map (a child of the Map_UI object): a town, a base, a mission area or a
/// treasure island. Its position on the map is its local position in the map's x-y plane.
/// </summary>
[System.Serializable]
public class Location : MonoBehaviour
{
	/// <summary>
	/// Bases 0-99, towns 100-199, mission and sea areas from 200, treasure islands from 1000.
	/// </summary>
	public int area;
	public eLoc type;
	/// <summary>
	/// Port size; Manifest.GetSellPrice pays 0.3 + 0.2 * (int)size of a ship's price, so bigger
	/// ports pay more (small 0.5 ... capital 1.1).
	/// </summary>
	public eLocSize size;
	/// <summary>
	/// The owner now; TownsParty.UpdateParty and conquests change it, RestoreOriginalParty undoes it.
	/// </summary>
	public eParty party;
	/// <summary>
	/// A hidden port: shown on the map only with the premium towns (Player.special), or, when
	/// minTask is unavailable, never (a place only a side quest leads to).
	/// </summary>
	public bool hiddenTown;
	/// <summary>
	/// The tutorial task from which the place is shown; unavailable = never.
	/// </summary>
	public eTask minTask;
	/// <summary>
	/// The sea chart the place lies on: shown once Player.maxMap reaches it.
	/// </summary>
	public int map;
	/// <summary>
	/// The name; empty for the mission areas, which take a made-up one (LocationNameGenerator).
	/// </summary>
	public string lName = string.Empty;
	/// <summary>
	/// Map units the fleet sails in a day.
	/// </summary>
	public float daySail = 80f;
	private eParty originalParty;
	private bool partyChanged;

	public virtual string GetName()
	{
		return lName.Length > 0 ? lName : LocationNameGenerator.Get(area);
	}

	public virtual bool IsVisible()
	{
		if (minTask == eTask.unavailable) return false;
		if (hiddenTown && (Player.special == null || !Player.special.HasPremiumTowns())) return false;
		return Player.task >= (int)minTask && Player.maxMap >= map;
	}

	/// <summary>
	/// The good this town sells cheaply: one of the goods whose price differs by town
	/// (Cargo.firstPriceChangeCargo and the Cargo.numPriceChangeCargo after it), chosen by area.
	/// </summary>
	public virtual eCargo GetCheapCargo()
	{
		return Cargo.firstPriceChangeCargo + area % Cargo.numPriceChangeCargo;
	}

	/// <summary>
	/// The good this town pays well for: another of the same goods, never the cheap one.
	/// </summary>
	public virtual eCargo GetExpensiveCargo()
	{
		int n = Cargo.numPriceChangeCargo;
		return Cargo.firstPriceChangeCargo + (area % n + 1 + (area / n) % (n - 1)) % n;
	}

	/// <summary>
	/// The first change keeps the party of the map as the original one.
	/// </summary>
	public virtual void ChangeTownParty(eParty newParty)
	{
		if (!partyChanged)
		{
			originalParty = party;
			partyChanged = true;
		}
		party = newParty;
	}

	public virtual void RestoreOriginalParty()
	{
		if (partyChanged) party = originalParty;
	}

	/// <summary>
	/// A click on the place on the map sails the fleet there in peace.
	/// </summary>
	public virtual void Click()
	{
		Travel(false);
	}

	/// <summary>
	/// Sails there to attack the town.
	/// </summary>
	public virtual void Attack()
	{
		Travel(type == eLoc.town);
	}

	/// <summary>
	/// The trip takes a day per daySail map units from the place the player is at (at least one);
	/// then the sea scene there loads, or the island's scene for a treasure island.
	/// </summary>
	protected virtual void Travel(bool attack)
	{
		float distance = (transform.localPosition - Map.GetLocationPos(Player.area)).magnitude;
		Player.area = area;
		Player.attackTown = attack;
		Player.AddDays(Mathf.Max(1, Mathf.RoundToInt(distance / daySail)));
		LoadingLevel.LoadLevel(type == eLoc.treasureIsland ? LoadingLevel.levelTreasureIsland : LoadingLevel.levelGame, true);
	}
}
