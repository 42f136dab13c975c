using UnityEngine;

/// <summary>
/// Floating cargo (from a sunk ship, or laid on a racing course). The first own ship that sails
/// within range takes as much as its hold has room for, and the pickup switches itself off (a
/// racing pickup in every game); ShipsManager.RecreateCargoPickups can put it back. ShipsManager
/// keeps the list of pickups.
/// </summary>
[System.Serializable]
public class CargoPickup : MonoBehaviour
{
	public eCargo cargo = eCargo.ball;
	public int count;
	public float range = 10;

	private int multiplayerID;

	private static GameObject prefab;

	public static GameObject Prefab()
	{
		if (!prefab) prefab = Resources.Load("CargoPickup") as GameObject;
		return prefab;
	}

	public virtual void Awake()
	{
		ShipsManager.AddCargoPickup(this);
	}

	public virtual void OnDestroy()
	{
		ShipsManager.RemoveCargoPickup(this);
	}

	public virtual void InitCargo(eCargo c, int n)
	{
		cargo = c;
		count = n;
	}

	/// <summary>
	/// Gives the id that multiplayer messages name this object by (the same on every peer).
	/// </summary>
	public virtual void InitMultiplayer(bool fromNet, int id)
	{
		multiplayerID = id;
	}

	public virtual int GetMultiplayerID()
	{
		return multiplayerID;
	}

	public virtual void Update()
	{
		Ship ship = ShipsManager.FindNearestShip(transform.position, range);
		if (!ship || !ship.IsAlive() || ship.IsMultiplayerClient() || ship.party != Player.party)
			return;
		int n = Mathf.Min(count, ship.manifest.hold.GetFreeSpaceFor(cargo));
		if (n > 0)
		{
			ship.manifest.hold.Add(cargo, n);
			ShipControl.UpdateUI();
			if (ship == ShipControl.GetShip())
				SoundManager.Play(eSoundFX.item_found);
		}
		// A racing pickup is gone in the other games too.
		if (multiplayerID != 0 && MultiplayerGame.instance)
			MultiplayerGame.instance.SendPickedCargoPickup(multiplayerID);
		gameObject.SetActive(false);
	}
}
