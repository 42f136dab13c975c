using UnityEngine;

/// <summary>
/// A flag (a Renderer) that shows Party.GetFlagMaterial: on a ship the ship's party, elsewhere the
/// owner of the place the player is at (the player in a base). The material changes when that
/// party changes (a captured or surrendering ship) and when updateFlags is set after a new flag or
/// letter of marque.
/// </summary>
[System.Serializable]
public class Flag : MonoBehaviour
{
	/// <summary>
	/// Set after the player's flag or home party changed; every flag shows its material again during
	/// the next whole frame, then this is cleared.
	/// </summary>
	[System.NonSerialized]
	public static bool updateFlags;
	[System.NonSerialized]
	private static int clearFrame = -1;
	private Renderer flag;
	private Ship ship;
	private bool shown;
	private eParty shownParty;

	public virtual void Start()
	{
		flag = GetComponent<Renderer>();
		for (Transform t = transform; t && !ship; t = t.parent) ship = t.GetComponent<Ship>();
	}

	public virtual void Update()
	{
		eParty party = GetParty();
		if (!shown || party != shownParty || updateFlags)
		{
			flag.material = Party.GetFlagMaterial(party);
			shownParty = party;
			shown = true;
		}
	}

	public virtual void LateUpdate()
	{
		if (!updateFlags) return;
		if (clearFrame < 0) clearFrame = Time.frameCount + 1;
		else if (Time.frameCount >= clearFrame)
		{
			updateFlags = false;
			clearFrame = -1;
		}
	}

	protected virtual eParty GetParty()
	{
		if (ship) return ship.party;
		if (Player.IsInBase()) return eParty.player;
		Location l = Map.GetLocation(Player.area);
		return l ? l.party : eParty.player;
	}
}
