using UnityEngine;

/// <summary>
/// A powder barrel floating on the water (layer 17, which own and multiplayer AI ships steer
/// around). Thrown from a ship it flies to the water first; once armed, the first ship that comes
/// within range sets it off, holing its hull and tearing its sails. ShipsManager keeps the list of
/// barrels; each barrel leaves it when destroyed.
/// </summary>
[System.Serializable]
public class BarrelTrap : MonoBehaviour
{
	/// <summary>
	/// The party a barrel made next belongs to (it takes the value in Awake); set it before
	/// instantiating a barrel.
	/// </summary>
	public static eParty fireParty = eParty.num;

	public float damage = 25;
	public float range = 8;
	/// <summary>
	/// Seconds after landing before the barrel can go off.
	/// </summary>
	public float armDelay = 2;
	/// <summary>
	/// Seconds a barrel floats before it sinks; 0 keeps it.
	/// </summary>
	public float lifeTime = 300;

	private eParty party;
	private int multiplayerID;
	private Ship thrower;
	private Vector3 flyFrom;
	private Vector3 flyTo;
	private float flyStart;
	private float flyTime;
	private float armTime;

	private static GameObject prefab;
	private static GameObject prefabRacing;
	private static GameObject prefabExtraRacing;

	public static GameObject Prefab()
	{
		if (!prefab) prefab = Resources.Load("BarrelTrap") as GameObject;
		return prefab;
	}

	/// <summary>
	/// The barrel that racing places on the course.
	/// </summary>
	public static GameObject PrefabRacing()
	{
		if (!prefabRacing) prefabRacing = Resources.Load("BarrelTrapRacing") as GameObject;
		return prefabRacing;
	}

	/// <summary>
	/// The stronger racing barrel.
	/// </summary>
	public static GameObject PrefabExtraRacing()
	{
		if (!prefabExtraRacing) prefabExtraRacing = Resources.Load("BarrelTrapExtraRacing") as GameObject;
		return prefabExtraRacing;
	}

	public virtual void Awake()
	{
		party = fireParty;
		armTime = Time.time + armDelay;
		ShipsManager.AddBarrel(this);
	}

	public virtual void Start()
	{
		if (lifeTime > 0)
			Destroy(gameObject, lifeTime);
	}

	public virtual void OnDestroy()
	{
		ShipsManager.RemoveBarrel(this);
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

	/// <summary>
	/// Flies from the thrower's side to target on the water.
	/// </summary>
	public virtual void Throw(Ship from, Vector3 target)
	{
		thrower = from;
		flyFrom = transform.position;
		flyTo = target;
		flyTo.y = 0;
		flyStart = Time.time;
		flyTime = 0.8f;
		armTime = flyStart + flyTime + armDelay;
	}

	/// <summary>
	/// Already on the water where it was placed, and armed at once.
	/// </summary>
	public virtual void NoFly()
	{
		flyTime = 0;
		armTime = Time.time;
	}

	public virtual void Update()
	{
		if (flyTime > 0)
		{
			float k = (Time.time - flyStart) / flyTime;
			if (k < 1)
			{
				Vector3 p = Vector3.Lerp(flyFrom, flyTo, k);
				p.y = flyFrom.y * (1 - k) + 4 * k * (1 - k);
				transform.position = p;
				return;
			}
			transform.position = flyTo;
			flyTime = 0;
		}
		if (Time.time < armTime)
			return;
		Ship ship = ShipsManager.FindNearestShip(transform.position, range);
		if (!ship || !ship.IsAlive())
			return;
		// The ship that threw it is safe until it has left the barrel behind.
		if (ship == thrower)
			return;
		Explode(ship);
	}

	public virtual void Explode(Ship ship)
	{
		CannonBall.hitPos = transform.position;
		ship.HitHull(damage, party);
		ship.HitSail(damage * 0.5f, party);
		Destroy(gameObject);
	}
}
