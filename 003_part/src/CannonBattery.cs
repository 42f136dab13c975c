using UnityEngine;

/// <summary>
/// The guns on one side of a ship (a child of the Ship, one per batteryDirection). The cannon
/// count is the manifest's for that side; the ammo comes from the ship's hold. After a volley the
/// battery reloads; changing the ammo or double loading starts the reload again.
/// </summary>
[System.Serializable]
public class CannonBattery : MonoBehaviour
{
	public batteryDirection direction;
	/// <summary>
	/// Length of the hull that the guns take.
	/// </summary>
	public float size = 20;
	/// <summary>
	/// Offset of the guns' middle along the hull, from this object's position.
	/// </summary>
	public float center;
	/// <summary>
	/// Half angle of the firing arc, degrees.
	/// </summary>
	public float angleOffset = 20;
	/// <summary>
	/// Loaded ammo: ball, chainball, crewball (grapeshot) or explball (bomb).
	/// </summary>
	public eCargo ammoType = eCargo.ball;
	/// <summary>
	/// Muzzle flashes (GunFire), shown on a volley; each switches itself off.
	/// </summary>
	public GameObject[] gunFire;
	public float reloadTime = 8;
	public float shotSpeed = 90;

	private Ship ship;
	private bool isDouble;
	private float reloadStart;
	private float reloadEnd;

	public virtual void Awake()
	{
		Transform t = transform;
		while (t && !ship)
		{
			ship = t.GetComponent<Ship>();
			t = t.parent;
		}
	}

	/// <summary>
	/// Reach of the loaded ammo; a double load carries about half as far.
	/// </summary>
	public virtual float GetRange()
	{
		float range;
		switch (ammoType)
		{
		case eCargo.chainball: range = 100; break;
		case eCargo.crewball: range = 80; break;
		case eCargo.explball: range = 110; break;
		default: range = 130; break;
		}
		return isDouble ? range * 0.6f : range;
	}

	public virtual float GetAngleOffset()
	{
		return angleOffset;
	}

	public virtual bool Ready()
	{
		return Time.time >= reloadEnd && GetCannonsCount() > 0 && !NoAmmo();
	}

	public virtual bool NoAmmo()
	{
		return !ship || ship.manifest == null || ship.GetCargoCount((int)ammoType) < 1;
	}

	/// <summary>
	/// Reload progress, 0 just after a volley to 1 when loaded.
	/// </summary>
	public virtual float LoadPercent()
	{
		if (reloadEnd <= reloadStart)
			return 1;
		return Mathf.Clamp01((Time.time - reloadStart) / (reloadEnd - reloadStart));
	}

	public virtual bool IsDouble()
	{
		return isDouble;
	}

	public virtual int GetCannonsCount()
	{
		if (!ship || ship.manifest == null)
			return 0;
		return ship.manifest.GetGunsCount((int)direction);
	}

	public virtual eCargo GetAmmo()
	{
		return ammoType;
	}

	public virtual void SetAmmo(eCargo ammo)
	{
		if (ammo == ammoType)
			return;
		ammoType = ammo;
		StartReload();
	}

	/// <summary>
	/// Two balls in each gun: twice the hits at shorter range and a slower reload. Only balls can be
	/// double loaded.
	/// </summary>
	public virtual void SetDouble(bool d)
	{
		if (d && ammoType != eCargo.ball)
			d = false;
		if (d == isDouble)
			return;
		isDouble = d;
		StartReload();
	}

	public virtual void StartReload()
	{
		reloadStart = Time.time;
		float time = reloadTime * (ship ? ship.GetReloadMul() : 1);
		if (isDouble)
			time *= 1.5f;
		reloadEnd = Time.time + time;
	}

	/// <summary>
	/// Outward direction of the guns.
	/// </summary>
	public virtual Vector3 GetFireDir()
	{
		Transform s = ship ? ship.transform : transform;
		switch (direction)
		{
		case batteryDirection.right: return s.right;
		case batteryDirection.left: return -s.right;
		case batteryDirection.front: return s.forward;
		default: return -s.forward;
		}
	}

	/// <summary>
	/// A volley of every gun that has ammo (two balls each when double loaded), taken from the hold.
	/// Returns the number of shots; 0 when nothing was fired.
	/// </summary>
	public virtual int Fire()
	{
		if (!Ready())
			return 0;
		int perGun = isDouble ? 2 : 1;
		int shots = Mathf.Min(GetCannonsCount() * perGun, ship.GetCargoCount((int)ammoType));
		if (shots < 1)
			return 0;
		ship.manifest.hold.Add(ammoType, -shots);
		Launch(shots);
		StartReload();
		return shots;
	}

	/// <summary>
	/// Sends the shots out along the battery, spread over its length and a third of its arc.
	/// </summary>
	public virtual void Launch(int shots)
	{
		float damage = ship.GetDamageMul();
		switch (ammoType)
		{
		case eCargo.crewball: damage *= 1; break;
		case eCargo.explball: damage *= 4; break;
		default: damage *= 3; break;
		}
		Vector3 dir = GetFireDir();
		Vector3 along = ship.transform.forward;
		if (direction == batteryDirection.front || direction == batteryDirection.back)
			along = ship.transform.right;
		float range = GetRange();
		for (int i = 0; i < shots; i++)
		{
			Vector3 pos = transform.position + along * (center + Random.Range(-size * 0.5f, size * 0.5f));
			pos.y = 2;
			Vector3 shotDir = Quaternion.Euler(0, Random.Range(-angleOffset, angleOffset) / 3, 0) * dir;
			float time = range * Random.Range(0.85f, 1f) / shotSpeed;
			GameObject go = new GameObject("CannonBall");
			CannonBall ball = go.AddComponent<CannonBall>();
			ball.Init(ship, ammoType, damage, pos, shotDir * shotSpeed, time);
		}
		if (gunFire != null)
			foreach (GameObject flash in gunFire)
			{
				if (!flash)
					continue;
				flash.SetActive(false);
				flash.SetActive(true);
			}
	}
}
