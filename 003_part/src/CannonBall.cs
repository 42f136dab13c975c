using UnityEngine;

/// <summary>
/// A shot in flight: a cannon ball, chain shot, grapeshot or bomb from a CannonBattery, or a mortar
/// shell. A shot flies straight and sinks toward the water; the first ship collider (layer 14) it
/// crosses that is not its own ship takes the hit. A mortar shell flies an arc and bursts where it
/// lands, hitting every ship in blastRadius.
/// </summary>
[System.Serializable]
public class CannonBall : MonoBehaviour
{
	/// <summary>
	/// Where the last hit struck. Set before a ship's HitHull, HitSail or HitCrew, which read it to
	/// tell the side (left or right, front or back) that was hit.
	/// </summary>
	public static Vector3 hitPos;

	public Ship owner;
	public eParty party = eParty.num;
	public eCargo ammo = eCargo.ball;
	public float damage = 1;
	public float blastRadius;

	private Vector3 start;
	private Vector3 velocity;
	private float startTime;
	private float flightTime;
	private float arcHeight;
	private static int layerMaskShip = 1 << 14;

	/// <summary>
	/// A straight shot from pos with the given velocity that ends in the water after flightTime.
	/// </summary>
	public virtual void Init(Ship from, eCargo type, float dmg, Vector3 pos, Vector3 vel, float time)
	{
		owner = from;
		party = from ? from.party : eParty.num;
		ammo = type;
		damage = dmg;
		start = pos;
		velocity = vel;
		startTime = Time.time;
		flightTime = time;
		transform.position = pos;
	}

	/// <summary>
	/// A mortar shell from pos that lands at target after time seconds and bursts there.
	/// </summary>
	public virtual void InitArc(Ship from, float dmg, float radius, Vector3 pos, Vector3 target, float time)
	{
		Init(from, eCargo.explball, dmg, pos, (target - pos) / time, time);
		blastRadius = radius;
		arcHeight = (target - pos).magnitude * 0.2f;
	}

	public virtual void Update()
	{
		float t = Time.time - startTime;
		if (blastRadius > 0)
		{
			if (t >= flightTime)
			{
				Burst();
				return;
			}
			float k = t / flightTime;
			Vector3 p = start + velocity * t;
			p.y += 4 * arcHeight * k * (1 - k);
			transform.position = p;
			return;
		}
		Vector3 from = transform.position;
		Vector3 to = start + velocity * Mathf.Min(t, flightTime);
		// The shot sinks linearly from its start height to the water line over its flight.
		to.y = start.y * (1 - Mathf.Clamp01(t / flightTime));
		Vector3 step = to - from;
		float length = step.magnitude;
		RaycastHit hit;
		if (length > 0 && Physics.Raycast(new Ray(from, step / length), out hit, length, layerMaskShip))
		{
			Ship target = ShipOf(hit.collider);
			if (target && target != owner)
			{
				hitPos = hit.point;
				Hit(target);
				Destroy(gameObject);
				return;
			}
		}
		transform.position = to;
		if (t >= flightTime)
			Destroy(gameObject);
	}

	/// <summary>
	/// A ship's colliders sit two levels below its root, which carries the Ship.
	/// </summary>
	public static Ship ShipOf(Collider c)
	{
		Transform t = c.transform.parent;
		if (t) t = t.parent;
		return t ? t.GetComponent<Ship>() : null;
	}

	public virtual void Hit(Ship target)
	{
		if (!target.IsAlive())
			return;
		switch (ammo)
		{
		case eCargo.ball:
			target.HitHull(damage, party);
			break;
		case eCargo.chainball:
			target.HitSail(damage, party);
			break;
		case eCargo.crewball:
			target.HitCrew(Mathf.Max(1, Mathf.RoundToInt(damage)), false, party);
			break;
		default:
			// A bomb holes the hull and sets the rigging alight.
			target.HitHull(damage, party);
			target.HitSail(damage * 0.5f, party);
			break;
		}
	}

	public virtual void Burst()
	{
		Ship[] ships = ShipsManager.GetAllShips();
		if (ships != null)
			foreach (Ship s in ships)
			{
				if (!s || s == owner || !s.IsAlive())
					continue;
				if ((s.transform.position - transform.position).magnitude < blastRadius + s.sizeV.z * 0.5f)
				{
					hitPos = transform.position;
					Hit(s);
				}
			}
		Destroy(gameObject);
	}
}
