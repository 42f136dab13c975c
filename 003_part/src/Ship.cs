using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A ship at sea, on the root of the ship object (Resources "Ship", made by ShipData.SpawnShip).
/// It sails from its sails and the wind (none in the dead angle into the wind), turns by its stern
/// (rudder), fires its four CannonBattery children and the mortar, takes hits to hull, sails and
/// crew, strikes its flag when the crew is beaten, and sinks when a side of the hull is gone. The
/// values of its Manifest (hull, sails, crew, cargo) are the ship's own and change with it.
/// It registers with ShipsManager in Awake and leaves it when it sinks.
/// </summary>
[System.Serializable]
public class Ship : MonoBehaviour
{
	/// <summary>
	/// Units per second in one knot.
	/// </summary>
	public const float knot = 0.5144f;
	/// <summary>
	/// Largest rudder angle either way, degrees.
	/// </summary>
	public const float maxStern = 40;

	public Manifest manifest;
	public eParty party = eParty.player;
	public eShipMode mode = eShipMode.sail;
	public eSailState sailState = eSailState.none;
	/// <summary>
	/// Rudder angle: negative turns to the left, positive to the right.
	/// </summary>
	public float stern;
	/// <summary>
	/// Width, height and length of the hull, from the ship's colliders.
	/// </summary>
	public Vector3 sizeV = new Vector3(8, 8, 30);
	/// <summary>
	/// Half angle of the dead zone into the wind, degrees (the ship type's, with its upgrades).
	/// </summary>
	public float deadAngle = 45;
	public float deadAngleCos = 0.7071f;
	/// <summary>
	/// Captain rank of a computer ship: +12% damage and +5% reload speed a rank. 0 = none.
	/// </summary>
	public int rank;
	/// <summary>
	/// Where the captain stands (the spyglass and the camera look from here).
	/// </summary>
	public Transform head;
	/// <summary>
	/// The mortar; used only with the mortar1 upgrade.
	/// </summary>
	public Transform mortar;
	public Renderer hullForDestruction;
	public Renderer hullExtra;
	public Renderer hullExtra2;
	/// <summary>
	/// No floating cargo is left when this ship sinks.
	/// </summary>
	public bool dontCreateCargo;
	public int multiplayerID;

	/// <summary>
	/// Turn rate at full rudder and speed, degrees per second.
	/// </summary>
	public float turnRate = 14;
	/// <summary>
	/// Rudder movement of SternLeft/SternRight, degrees per second.
	/// </summary>
	public float sternRate = 60;
	/// <summary>
	/// Seconds a sinking ship stays on the surface.
	/// </summary>
	public float sinkTime = 8;

	private float speed;
	private bool sternTouched;
	private bool alive = true;
	private bool sinking;
	private eParty partyBeforeWhiteFlag = eParty.num;
	private eParty shownParty = eParty.none;
	private CannonBattery[] batteries = new CannonBattery[4];
	private List<SailElementInfo> paintSails;
	private Color[] customColors;
	private SaveSailSymbol[] sailSymbols;
	private float[] hullLoss = new float[2];
	private float[] sailLoss = new float[2];
	private float rumUntil;
	private float mortarReady;
	private float hitSoundTime;
	private bool inIrons;

	// Multiplayer: who drives this ship, and what went out and came in.
	private bool multiplayer;
	private bool multiplayerRemote;
	private bool multiplayerAI;
	private int packetTimeStamp = -1;
	private Vector3 packetPos;
	private float packetYaw;
	private string lastEventsState = "";
	private List<string> firedEvents = new List<string>();
	private float[] clientDamage = new float[5];

	public virtual void Awake()
	{
		foreach (CannonBattery b in GetComponentsInChildren<CannonBattery>(true))
			batteries[(int)b.direction] = b;
		MeasureHull();
		ShipsManager.Add(this);
	}

	/// <summary>
	/// sizeV from the ship's colliders (layer 14), in the ship's own space.
	/// </summary>
	private void MeasureHull()
	{
		Transform root = transform;
		foreach (BoxCollider box in GetComponentsInChildren<BoxCollider>(true))
		{
			if (box.gameObject.layer != 14)
				continue;
			Vector3 s = box.transform.lossyScale;
			Vector3 r = root.lossyScale;
			sizeV = new Vector3(box.size.x * s.x / r.x, box.size.y * s.y / r.y, box.size.z * s.z / r.z);
			return;
		}
	}

	//---------------------------------------------------------------- setup

	/// <summary>
	/// Takes the manifest's ship type and upgrades: the dead angle and the batteries it has. Called
	/// again after an upgrade.
	/// </summary>
	public virtual void AddManifest(Manifest m)
	{
		manifest = m;
		m.ship = this;
		deadAngle = ShipData.Get(m.typeID).GetDeadAngle(m);
		deadAngleCos = Mathf.Cos(deadAngle * Mathf.Deg2Rad);
		for (int i = 0; i < 4; i++)
			if (batteries[i])
				batteries[i].enabled = m.HasBattery((batteryDirection)i);
	}

	public virtual void SetParty(eParty p)
	{
		party = p;
		// Computer captains in single play have a rank that grows with the player's level.
		if (p != eParty.player && p != eParty.whiteFlag && !MultiplayerGame.instance)
			rank = Random.Range(0, Mathf.Min(Player.GetLevel(), 4));
		else
			rank = 0;
	}

	/// <summary>
	/// The party the ship had before it struck its flag; eParty.num when it never did.
	/// </summary>
	public virtual eParty GetPartyBeforWhiteFlag()
	{
		return partyBeforeWhiteFlag;
	}

	/// <summary>
	/// The flags of the rig show the ship's party (Update calls it when the party changed).
	/// </summary>
	private void ShowFlag()
	{
		shownParty = party;
		Material flag = Party.GetFlagMaterial(party);
		if (!flag)
			return;
		foreach (RigElement e in GetComponentsInChildren<RigElement>(true))
			if (e.type == RigType.flag && e.GetComponent<Renderer>())
				e.GetComponent<Renderer>().sharedMaterial = flag;
	}

	/// <summary>
	/// Paint scheme: the hull takes Resources Materials/Hull_color, the masts and yards
	/// Materials/Wood_rig_color (where there are such materials).
	/// </summary>
	public virtual void SetColor(int color)
	{
		Material hull = Resources.Load("Materials/Hull_" + color) as Material;
		if (hull && hullForDestruction)
			hullForDestruction.sharedMaterial = hull;
		Material wood = Resources.Load("Materials/Wood_rig_" + color) as Material;
		if (!wood)
			return;
		foreach (RigElement e in GetComponentsInChildren<RigElement>(true))
			if ((e.type == RigType.mast || e.type == RigType.yard || e.type == RigType.backyard) && e.GetComponent<Renderer>())
				e.GetComponent<Renderer>().sharedMaterial = wood;
	}

	/// <summary>
	/// The player's own colours (10; none keeps the paint scheme): 0 hull, 1-3 the cabin
	/// (hullExtra _Color1.._Color3), 4 masts and yards, 5 sails, 6 sail symbols, 7-9 the second
	/// cabin (hullExtra2 _Color2, _Color1, _Color3). Hull, wood and sails take theirs as _Color1
	/// (SceneBuilder gives the hull and wood materials' _Color the water tint).
	/// </summary>
	public virtual void SetCustomColors(Color[] colors)
	{
		if (colors == null || colors.Length < 7)
			return;
		customColors = colors;
		if (hullForDestruction)
			hullForDestruction.material.SetColor("_Color1", colors[0]);
		if (hullExtra)
		{
			hullExtra.material.SetColor("_Color1", colors[1]);
			hullExtra.material.SetColor("_Color2", colors[2]);
			hullExtra.material.SetColor("_Color3", colors[3]);
		}
		if (hullExtra2 && colors.Length >= 10)
		{
			hullExtra2.material.SetColor("_Color2", colors[7]);
			hullExtra2.material.SetColor("_Color1", colors[8]);
			hullExtra2.material.SetColor("_Color3", colors[9]);
		}
		foreach (RigElement e in GetComponentsInChildren<RigElement>(true))
		{
			Renderer r = e.GetComponent<Renderer>();
			if (!r)
				continue;
			if (e.type == RigType.mast || e.type == RigType.yard || e.type == RigType.backyard)
				r.material.SetColor("_Color1", colors[4]);
			else if (e.type == RigType.sail && e.sailType != SailType.square && e.sailType != SailType.trapez)
				r.material.SetColor("_Color1", colors[5]);
		}
		// The square and trapez sails get theirs with their symbols.
		SetSailSymbols(sailSymbols);
	}

	/// <summary>
	/// Paints the sails: a sail with a saved symbol shows it in its two colours; without saved
	/// symbols the sails chosen for auto painting show the empty symbol; the rest are plain. Sails
	/// and symbols take the custom colours 5 and 6 where the player set them (a symbol's own
	/// colours come first).
	/// </summary>
	public virtual void SetSailSymbols(SaveSailSymbol[] symbols)
	{
		sailSymbols = symbols;
		Color symbolColor = customColors != null ? customColors[6] : Color.white;
		SailSymbolsData data = SailSymbolsData.Instance();
		List<SailElementInfo> sails = GetAllPaintSailElements();
		List<SailElementInfo> auto = symbols == null ? SailSymbolsData.FillPaintSailsElements(this, false) : null;
		foreach (SailElementInfo sail in sails)
		{
			if (!sail.rig)
				continue;
			Renderer r = sail.rig.GetComponent<Renderer>();
			if (!r)
				continue;
			bool square = sail.rig.sailType == SailType.square;
			SaveSailSymbol save = SailSymbolsData.FindSailSave(sail.uid, symbols);
			SailSymbol symbol = save != null ? SailSymbolsData.FindSymbol(save.symbolUID) : null;
			Material m;
			if (symbol != null)
			{
				m = new Material(square ? data.materialSymbolSquare : data.materialSymbolTrapez);
				m.SetTexture("_SymbolTex", symbol.texture);
				m.SetColor("_SymbolColor1", symbol.haveColor1 ? save.color1 : symbolColor);
				m.SetColor("_SymbolColor2", symbol.haveColor2 ? save.color2 : symbolColor);
			}
			else if (auto != null && auto.Contains(sail))
			{
				m = new Material(square ? data.materialSymbolSquare : data.materialSymbolTrapez);
				m.SetTexture("_SymbolTex", data.materialEmptySymbolTexture);
			}
			else
				m = new Material(square ? data.materialDefaultSquare : data.materialDefaultTrapez);
			if (customColors != null)
				m.SetColor("_Color1", customColors[5]);
			r.material = m;
		}
	}

	/// <summary>
	/// The sails that can carry a symbol (built once, SailSymbolsData.InitPaintSailsElements).
	/// </summary>
	public virtual List<SailElementInfo> GetAllPaintSailElements()
	{
		if (paintSails == null)
			paintSails = SailSymbolsData.InitPaintSailsElements(this);
		return paintSails;
	}

	//---------------------------------------------------------------- sails and rudder

	public virtual void Stop()
	{
		SetSailState(eSailState.none);
	}

	public virtual void FrontSail()
	{
		SetSailState(eSailState.front);
	}

	public virtual void BackSail()
	{
		SetSailState(eSailState.back);
	}

	public virtual void FullSail()
	{
		SetSailState(eSailState.full);
	}

	public virtual void SetSailState(eSailState s)
	{
		sailState = IsAlive() ? s : eSailState.none;
	}

	public virtual void SternLeft()
	{
		SetStern(stern - sternRate * Time.deltaTime);
	}

	public virtual void SternRight()
	{
		SetStern(stern + sternRate * Time.deltaTime);
	}

	public virtual void SternAdd(float a)
	{
		SetStern(stern + a);
	}

	/// <summary>
	/// A rudder that nobody holds (no SetStern, SternAdd, SternLeft or SternRight in a frame) comes
	/// back to the middle.
	/// </summary>
	public virtual void SetStern(float s)
	{
		stern = Mathf.Clamp(s, -maxStern, maxStern);
		sternTouched = true;
	}

	/// <summary>
	/// Speed through the water, units per second.
	/// </summary>
	public virtual float GetSpeed()
	{
		return speed;
	}

	public virtual float GetSpeedKN()
	{
		return speed / knot;
	}

	/// <summary>
	/// The speed in knots with one decimal, e.g. "7.5".
	/// </summary>
	public virtual string GetSpeedKNString()
	{
		return GetSpeedKN().ToString("0.0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Knots with every sail set and whole: x with the wind behind, y across it
	/// (ShipDataElement.speed, raised by the speed upgrade, the extra sails and, on the player's
	/// ships, the sailor skills).
	/// </summary>
	public virtual Vector3 GetNominalSpeed()
	{
		ShipDataElement data = ShipData.Get(manifest.typeID);
		float mul = 1;
		if (manifest.upgrade.Has((int)eUpgrade.speed)) mul *= 1.1f;
		if (manifest.upgrade.Has((int)eUpgrade.yard_Sail)) mul *= 1.05f;
		if (manifest.upgrade.Has((int)eUpgrade.stay_Sail)) mul *= 1.05f;
		if (IsPlayersShip())
		{
			if (Player.upgrade.Has((int)eSkill.sailor2)) mul *= 1.1f;
			else if (Player.upgrade.Has((int)eSkill.sailor1)) mul *= 1.05f;
		}
		return new Vector3(data.speed.x * mul, data.speed.y * mul, 0);
	}

	/// <summary>
	/// The share of the ship's sail that is set and whole: front sails 0.45, back sails 0.55, each
	/// times its condition. 0 = no sail set.
	/// </summary>
	public virtual float GetSailArea()
	{
		float area = 0;
		if (sailState == eSailState.front || sailState == eSailState.full)
			area += 0.45f * SailSectorCondition(true);
		if (sailState == eSailState.back || sailState == eSailState.full)
			area += 0.55f * SailSectorCondition(false);
		return area;
	}

	/// <summary>
	/// Moves the ship on the water (boarding pulls ships together).
	/// </summary>
	public virtual void PushTo(Vector3 v)
	{
		v.y = 0;
		transform.position = transform.position + v;
	}

	/// <summary>
	/// The speed the sails give now: with the wind from behind to across, between the two nominal
	/// speeds; closer to the wind less, down to 60% of the speed across at the dead angle; none in
	/// the dead angle. Times the set sail; a crew below the minimum cannot work them all.
	/// </summary>
	private float TargetSpeed()
	{
		if (!IsAlive() || party == eParty.whiteFlag)
			return 0;
		float area = GetSailArea();
		if (area <= 0)
			return 0;
		float cos = Vector3.Dot(Weather.windDir, transform.forward);
		if (cos < -deadAngleCos)
			return 0;
		Vector3 nominal = GetNominalSpeed();
		float kn;
		if (cos >= 0)
			kn = Mathf.Lerp(nominal.y, nominal.x, cos);
		else
			kn = nominal.y * (1 - 0.4f * Mathf.Clamp01(-cos / deadAngleCos));
		int minCrew = ShipData.GetMinCrew(manifest.typeID);
		if (minCrew > 0 && manifest.GetCrew() < minCrew)
			kn *= manifest.GetCrew() / (float)minCrew;
		return kn * knot * area;
	}

	public virtual void Update()
	{
		if (party != shownParty)
			ShowFlag();
		if (sinking)
		{
			Sinking();
			return;
		}
		if (IsMultiplayerClient())
		{
			FollowPackets();
			return;
		}
		float dt = Time.deltaTime;
		Vector3 nominal = GetNominalSpeed();
		float target = TargetSpeed();
		float accel = Mathf.Max(0.3f, nominal.x * knot * 0.08f);
		if (target < speed && manifest.upgrade.Has((int)eUpgrade.stop))
			accel *= 2;
		if (UsesRum())
			accel *= 1.2f;
		speed = target > speed ? Mathf.Min(target, speed + accel * dt) : Mathf.Max(target, speed - accel * dt);
		transform.position = transform.position + transform.forward * speed * dt;

		// The rudder needs water running past it: a still ship turns at a quarter rate.
		float flow = 0.25f + 0.75f * Mathf.Clamp01(speed / Mathf.Max(0.1f, nominal.x * knot * 0.5f));
		float rate = stern / maxStern * turnRate * flow;
		if (manifest.upgrade.Has((int)eUpgrade.steer))
			rate *= 1.25f;
		transform.Rotate(0, rate * dt, 0);
		if (!sternTouched)
			stern = stern > 0 ? Mathf.Max(0, stern - sternRate * dt) : Mathf.Min(0, stern + sternRate * dt);
		sternTouched = false;

		bool irons = sailState != eSailState.none && Vector3.Dot(Weather.windDir, transform.forward) < -deadAngleCos;
		if (irons && !inIrons && this == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.in_irons);
		inIrons = irons;
	}

	//---------------------------------------------------------------- condition

	public virtual bool IsAlive()
	{
		return alive && !sinking;
	}

	/// <summary>
	/// Right (true) or left side of the hull, 0..1.
	/// </summary>
	public virtual float HullCondition(bool right)
	{
		return HullCondition(manifest, right);
	}

	public static float HullCondition(Manifest m, bool right)
	{
		int max = ShipData.GetHull(m);
		if (max <= 0)
			return 0;
		return Mathf.Clamp01((right ? m.GetHull() : m.GetHullLeft()) / (float)max);
	}

	/// <summary>
	/// Front (true) or back sails, 0..1.
	/// </summary>
	public virtual float SailSectorCondition(bool front)
	{
		return SailSectorCondition(manifest, front);
	}

	public static float SailSectorCondition(Manifest m, bool front)
	{
		int max = ShipData.GetSail(m);
		if (max <= 0)
			return 0;
		return Mathf.Clamp01((front ? m.GetSail() : m.GetSailBack()) / (float)max);
	}

	public virtual float SailCondition()
	{
		return (SailSectorCondition(true) + SailSectorCondition(false)) * 0.5f;
	}

	public virtual int GetCrewCount()
	{
		return manifest.GetCrew();
	}

	/// <summary>
	/// Hull damage on the side CannonBall.hitPos lies on. A side at 0 sinks the ship.
	/// </summary>
	public virtual void HitHull(float damage, eParty attacker)
	{
		bool right = Vector3.Dot(CannonBall.hitPos - transform.position, transform.right) >= 0;
		DamageHull(right, damage, attacker, false);
	}

	/// <summary>
	/// Damage to the front or back sails, by where CannonBall.hitPos lies along the ship.
	/// </summary>
	public virtual void HitSail(float damage, eParty attacker)
	{
		bool front = Vector3.Dot(CannonBall.hitPos - transform.position, transform.forward) >= 0;
		DamageSail(front, damage, attacker, false);
	}

	/// <summary>
	/// Crew lost to gunfire or boarding; fromNet is a hit that a multiplayer peer already counted
	/// and sends in. A crew beaten down to the minimum strikes its flag; a crew all dead leaves the
	/// ship burning.
	/// </summary>
	public virtual void HitCrew(int count, bool fromNet, eParty attacker)
	{
		if (!IsAlive() || count <= 0)
			return;
		if (IsMultiplayerClient() && !fromNet)
		{
			clientDamage[4] += count;
			return;
		}
		int before = manifest.GetCrew();
		manifest.SetCrew(Mathf.Max(0, before - count));
		OnHit();
		if (before > 0 && manifest.GetCrew() == 0)
		{
			ShipsManager.OnShipSetFireAfterCrewDied(this);
			StartCoroutine(BurnDown(attacker));
		}
		else if (party != eParty.whiteFlag && attacker != party && manifest.GetCrew() <= ShipData.GetMinCrew(manifest.typeID))
			StrikeFlag();
	}

	private void DamageHull(bool right, float damage, eParty attacker, bool fromNet)
	{
		if (!IsAlive() || damage <= 0)
			return;
		if (IsMultiplayerClient() && !fromNet)
		{
			clientDamage[right ? 0 : 1] += damage;
			return;
		}
		int side = right ? 0 : 1;
		hullLoss[side] += damage;
		int loss = (int)hullLoss[side];
		hullLoss[side] -= loss;
		float before = HullCondition(right);
		if (right)
			manifest.SetHull(Mathf.Max(0, manifest.GetHull() - loss));
		else
			manifest.SetHullLeft(Mathf.Max(0, manifest.GetHullLeft() - loss));
		OnHit();
		if (this == ShipControl.GetShip())
		{
			float after = HullCondition(right);
			if (before > 0.2f && after <= 0.2f) SoundManager.Play(eSoundFX.ship_damage_20);
			if (before > 0.1f && after <= 0.1f) SoundManager.Play(eSoundFX.ship_damage_10);
		}
		if ((right ? manifest.GetHull() : manifest.GetHullLeft()) <= 0)
			Sink(attacker);
	}

	private void DamageSail(bool front, float damage, eParty attacker, bool fromNet)
	{
		if (!IsAlive() || damage <= 0)
			return;
		if (IsMultiplayerClient() && !fromNet)
		{
			clientDamage[front ? 2 : 3] += damage;
			return;
		}
		int side = front ? 0 : 1;
		sailLoss[side] += damage;
		int loss = (int)sailLoss[side];
		sailLoss[side] -= loss;
		int before = front ? manifest.GetSail() : manifest.GetSailBack();
		int after = Mathf.Max(0, before - loss);
		if (front)
			manifest.SetSail(after);
		else
			manifest.SetSailBack(after);
		OnHit();
		if (before > 0 && after == 0 && this == ShipControl.GetShip())
			SoundManager.Play(front ? eSoundFX.front_sail_destroyed : eSoundFX.back_sail_destroyed);
	}

	private void OnHit()
	{
		if (this == ShipControl.GetShip() && hitSoundTime < Time.time)
		{
			hitSoundTime = Time.time + 5;
			SoundManager.Play(eSoundFX.under_attack);
		}
	}

	/// <summary>
	/// The ship gives up: it keeps its party for later (GetPartyBeforWhiteFlag), stops and no
	/// longer fights; it can be boarded and taken. A player's ship that strikes is lost to the
	/// fleet.
	/// </summary>
	private void StrikeFlag()
	{
		partyBeforeWhiteFlag = party;
		party = eParty.whiteFlag;
		rank = 0;
		Stop();
		if (partyBeforeWhiteFlag == eParty.player)
		{
			RemovePlayerShip();
			ShipControl.RemoveShip(this);
		}
	}

	private IEnumerator BurnDown(eParty attacker)
	{
		Stop();
		GameObject fire = Resources.Load("FireOnWater") as GameObject;
		if (fire)
		{
			GameObject f = Instantiate(fire, transform.position, Quaternion.identity) as GameObject;
			f.SetActive(true);
			Destroy(f, 60);
		}
		yield return new WaitForSeconds(5);
		Sink(attacker);
	}

	public virtual void RepairHull(bool right, int n)
	{
		int max = ShipData.GetHull(manifest);
		if (right)
			manifest.SetHull(Mathf.Min(max, manifest.GetHull() + n));
		else
			manifest.SetHullLeft(Mathf.Min(max, manifest.GetHullLeft() + n));
	}

	public virtual void RepairSail(bool front, int n)
	{
		int max = ShipData.GetSail(manifest);
		if (front)
			manifest.SetSail(Mathf.Min(max, manifest.GetSail() + n));
		else
			manifest.SetSailBack(Mathf.Min(max, manifest.GetSailBack() + n));
	}

	public virtual void RepairCrew(int n)
	{
		manifest.SetCrew(Mathf.Min(ShipData.GetCrew(manifest), manifest.GetCrew() + n));
	}

	//---------------------------------------------------------------- sinking

	/// <summary>
	/// The ship goes down: it leaves ShipsManager (and ShipControl) at once (the player's fleet
	/// drops it as it is no longer alive), a ship with cargo leaves some of it floating, and after
	/// sinkTime it is gone.
	/// </summary>
	public virtual void Sink(eParty attacker)
	{
		if (sinking)
			return;
		sinking = true;
		alive = false;
		sailState = eSailState.none;
		speed = 0;
		ShipsManager.Remove(this);
		if (Party.IsPlayer(attacker) && !Party.IsPlayer(party))
			SoundManager.Play(eSoundFX.enemy_sunk);
		if (this == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.ship_damage_0);
		ShipAI ai = GetComponent<ShipAI>();
		if (ai)
			ai.enabled = false;
		if (!dontCreateCargo && !IsMultiplayerClient())
			LeaveCargo();
		Destroy(gameObject, sinkTime);
	}

	/// <summary>
	/// Half of the largest load in the hold floats up where the ship went down.
	/// </summary>
	private void LeaveCargo()
	{
		if (manifest == null || manifest.hold == null)
			return;
		int best = -1;
		int count = 0;
		for (int i = 0; i < (int)eCargo.num; i++)
			if (manifest.hold.GetCount((eCargo)i) > count)
			{
				best = i;
				count = manifest.hold.GetCount((eCargo)i);
			}
		GameObject prefab = CargoPickup.Prefab();
		if (best < 0 || count / 2 < 1 || !prefab)
			return;
		Vector3 pos = transform.position;
		pos.y = 0;
		GameObject go = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		go.GetComponent<CargoPickup>().InitCargo((eCargo)best, count / 2);
	}

	private void Sinking()
	{
		float dt = Time.deltaTime;
		transform.position = transform.position + Vector3.down * (sizeV.y / sinkTime) * dt;
		transform.Rotate(3 * dt, 0, 4 * dt);
	}

	/// <summary>
	/// Takes the ship out of the game at once (no sinking).
	/// </summary>
	public virtual void Remove()
	{
		alive = false;
		ShipsManager.Remove(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// The ship's record leaves the player's fleet (when it is there); a ship of the local
	/// multiplayer fleet leaves the other games.
	/// </summary>
	public virtual void RemovePlayerShip()
	{
		if (multiplayer && !multiplayerRemote && !multiplayerAI && MultiplayerGame.instance)
			MultiplayerGame.instance.SendRemovedPlayerShip(multiplayerID);
		if (manifest == null || Player.manifest == null)
			return;
		foreach (Manifest m in Player.manifest)
			if (m == manifest)
			{
				Player.RemoveManifest(manifest);
				return;
			}
	}

	//---------------------------------------------------------------- guns

	public virtual CannonBattery GetBattery(batteryDirection d)
	{
		return batteries[(int)d];
	}

	/// <summary>
	/// The battery when the ship has it and it is in use (front and back need their upgrades).
	/// </summary>
	public virtual CannonBattery GetActiveBattery(batteryDirection d)
	{
		CannonBattery b = batteries[(int)d];
		return (b && b.enabled) ? b : null;
	}

	public virtual void ActivateBattery(int i)
	{
		if (batteries[i])
			batteries[i].enabled = true;
	}

	public virtual bool CanFire(batteryDirection d)
	{
		if (!IsAlive() || party == eParty.whiteFlag)
			return false;
		CannonBattery b = GetActiveBattery(d);
		return b && b.Ready();
	}

	public virtual void Fire(batteryDirection d)
	{
		if (!CanFire(d))
			return;
		CannonBattery b = GetActiveBattery(d);
		eCargo ammo = b.ammoType;
		if (b.Fire() <= 0)
			return;
		if (multiplayer)
			firedEvents.Add((int)d + ":" + (int)ammo + ":" + (b.IsDouble() ? 1 : 0));
		if (this == ShipControl.GetShip())
		{
			SoundManager.Play(eSoundFX.fire);
			if (b.NoAmmo())
				PlayNoAmmo(ammo);
			ShipControl.UpdateUI();
		}
	}

	private void PlayNoAmmo(eCargo ammo)
	{
		switch (ammo)
		{
		case eCargo.ball: SoundManager.Play(eSoundFX.zero_canonballs); break;
		case eCargo.chainball: SoundManager.Play(eSoundFX.zero_chainballs); break;
		case eCargo.crewball: SoundManager.Play(eSoundFX.zero_grapeshots); break;
		default: SoundManager.Play(eSoundFX.zero_bombs); break;
		}
	}

	/// <summary>
	/// Ammo 0 ball, 1 chain shot, 2 grapeshot, 3 bomb for one battery.
	/// </summary>
	public virtual void SetAmmo(int dir, int ammo)
	{
		CannonBattery b = batteries[dir];
		if (b)
			b.SetAmmo((eCargo)ammo);
	}

	/// <summary>
	/// The same ammo for every battery; 4 is a double load of balls.
	/// </summary>
	public virtual void SetAmmoAll(int ammo)
	{
		for (int i = 0; i < 4; i++)
		{
			if (!batteries[i])
				continue;
			if (ammo == 4)
			{
				batteries[i].SetAmmo(eCargo.ball);
				batteries[i].SetDouble(true);
			}
			else
			{
				batteries[i].SetDouble(false);
				batteries[i].SetAmmo((eCargo)ammo);
			}
		}
	}

	public virtual void SetDouble(int dir, bool d)
	{
		CannonBattery b = batteries[dir];
		if (b)
			b.SetDouble(d);
	}

	/// <summary>
	/// How much of that ammo (an eCargo) the hold has.
	/// </summary>
	public virtual int GetAmmo(int cargo)
	{
		return GetCargoCount(cargo);
	}

	public virtual int GetCargoCount(int cargo)
	{
		return manifest.hold.GetCount((eCargo)cargo);
	}

	public virtual void AddAmmo(int cargo, int n)
	{
		manifest.hold.Add((eCargo)cargo, n);
		ShipControl.UpdateUI();
	}

	/// <summary>
	/// Damage of this ship's shots: the dam1/dam2 upgrades, the captain's rank and, on the player's
	/// ships, the cannonier skills.
	/// </summary>
	public virtual float GetDamageMul()
	{
		float mul = 1 + 0.12f * rank;
		if (manifest.upgrade.Has((int)eUpgrade.dam2)) mul *= 1.2f;
		else if (manifest.upgrade.Has((int)eUpgrade.dam1)) mul *= 1.1f;
		if (IsPlayersShip())
		{
			if (Player.upgrade.Has((int)eSkill.cannonier2)) mul *= 1.2f;
			else if (Player.upgrade.Has((int)eSkill.cannonier1)) mul *= 1.1f;
		}
		return mul;
	}

	/// <summary>
	/// Reload time factor: the reload upgrade, the captain's rank and rum make it shorter, a crew
	/// below full strength longer.
	/// </summary>
	public virtual float GetReloadMul()
	{
		float mul = 1 / (1 + 0.05f * rank);
		if (manifest == null)
			return mul;
		if (manifest.upgrade.Has((int)eUpgrade.reload)) mul *= 0.8f;
		if (UsesRum()) mul *= 0.8f;
		int crew = ShipData.GetCrew(manifest);
		if (crew > 0)
			mul /= Mathf.Clamp(manifest.GetCrew() / (float)crew, 0.3f, 1);
		return mul;
	}

	/// <summary>
	/// The mortar, on a ship with the mortar1 upgrade; null otherwise.
	/// </summary>
	public virtual Transform GetMortar()
	{
		if (!mortar || manifest == null || !manifest.upgrade.Has((int)eUpgrade.mortar1))
			return null;
		return mortar;
	}

	/// <summary>
	/// A bomb from the hold to the point 170 ahead of the mortar; true when it fired (the ammo
	/// changed).
	/// </summary>
	public virtual bool FireMortar()
	{
		Transform m = GetMortar();
		if (!m || !IsAlive() || party == eParty.whiteFlag || Time.time < mortarReady || GetCargoCount((int)eCargo.explball) < 1)
			return false;
		manifest.hold.Add(eCargo.explball, -1);
		mortarReady = Time.time + (manifest.upgrade.Has((int)eUpgrade.mortar2) ? 7 : 10) * GetReloadMul();
		Vector3 target = m.position + m.forward * 170;
		target.y = 0;
		float damage = 30 * GetDamageMul();
		if (IsPlayersShip() && Player.upgrade.Has((int)eSkill.bombardier2)) damage *= 1.3f;
		else if (IsPlayersShip() && Player.upgrade.Has((int)eSkill.bombardier1)) damage *= 1.15f;
		GameObject go = new GameObject("MortarShell");
		go.AddComponent<CannonBall>().InitArc(this, damage, 12, m.position, target, 3);
		if (this == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.fire);
		return true;
	}

	/// <summary>
	/// Turns the mortar a quarter round; true (the aim marker moves).
	/// </summary>
	public virtual bool MoveMortar()
	{
		if (!GetMortar())
			return false;
		mortar.Rotate(0, 90, 0);
		return true;
	}

	private bool IsPlayersShip()
	{
		return party == eParty.player || (MultiplayerGame.instance && party == Player.party);
	}

	//---------------------------------------------------------------- traps and rum

	/// <summary>
	/// Where traps go: 0 astern, 1 to the left, 2 to the right.
	/// </summary>
	public virtual int GetThrowBarrelDir()
	{
		return manifest != null ? manifest.throwBarrelDir : 0;
	}

	public virtual void SetThrowBarrelDir(int d)
	{
		manifest.throwBarrelDir = d;
	}

	private Vector3 ThrowPoint(float distance)
	{
		Vector3 dir;
		switch (GetThrowBarrelDir())
		{
		case 1: dir = -transform.right; break;
		case 2: dir = transform.right; break;
		default: dir = -transform.forward; break;
		}
		float half = (dir == -transform.forward) ? sizeV.z * 0.5f : sizeV.x * 0.5f;
		Vector3 p = transform.position + dir * (half + distance);
		p.y = 0;
		return p;
	}

	/// <summary>
	/// A powder barrel from the hold over the side (GetThrowBarrelDir).
	/// </summary>
	public virtual void ThrowBarrel()
	{
		GameObject prefab = BarrelTrap.Prefab();
		if (!IsAlive() || !prefab || GetCargoCount((int)eCargo.barrelTrap) < 1)
			return;
		manifest.hold.Add(eCargo.barrelTrap, -1);
		BarrelTrap.fireParty = party;
		Vector3 start = ThrowPoint(0) + Vector3.up * 2;
		GameObject go = Instantiate(prefab, start, Quaternion.identity) as GameObject;
		Vector3 target = ThrowPoint(6);
		go.GetComponent<BarrelTrap>().Throw(this, target);
		if (multiplayer)
			firedEvents.Add("B:" + F(target.x) + ":" + F(target.z));
		if (this == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.powder_barrel_out);
	}

	/// <summary>
	/// Burning oil from the hold on the water behind the ship (or to the side).
	/// </summary>
	public virtual void ThrowOil()
	{
		GameObject prefab = Resources.Load("FireOnWater") as GameObject;
		if (!IsAlive() || !prefab || GetCargoCount((int)eCargo.oil) < 1)
			return;
		manifest.hold.Add(eCargo.oil, -1);
		Vector3 pos = ThrowPoint(22);
		PourOil(prefab, pos);
		if (multiplayer)
			firedEvents.Add("O:" + F(pos.x) + ":" + F(pos.z));
		if (this == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.oil_out);
	}

	private void PourOil(GameObject prefab, Vector3 pos)
	{
		GameObject go = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		go.SetActive(true);
		go.GetComponent<FireOnWater>().InitParty(party);
		Destroy(go, 60);
	}

	/// <summary>
	/// A barrel of rum for the crew: for a minute they reload and work the sails faster.
	/// </summary>
	public virtual void UseRum()
	{
		if (UsesRum() || GetCargoCount((int)eCargo.rum) < 1)
			return;
		manifest.hold.Add(eCargo.rum, -1);
		rumUntil = Time.time + 60;
		if (this == ShipControl.GetShip())
			SoundManager.Play(eSoundFX.rum_drinked);
	}

	public virtual bool UsesRum()
	{
		return Time.time < rumUntil;
	}

	//---------------------------------------------------------------- multiplayer

	/// <summary>
	/// A ship of a multiplayer game: fromNet for another player's ship (driven by that player's
	/// packets), ai for a computer ship (driven by the host).
	/// </summary>
	public virtual void InitMultiplayer(bool fromNet, bool ai)
	{
		multiplayer = true;
		multiplayerID = manifest.multiplayerID;
		multiplayerRemote = fromNet && !ai;
		multiplayerAI = ai;
		packetPos = transform.position;
		packetYaw = transform.eulerAngles.y;
	}

	/// <summary>
	/// True when this peer only shows the ship and others drive it; always false in single play.
	/// </summary>
	public virtual bool IsMultiplayerClient()
	{
		if (!multiplayer || !MultiplayerGame.instance)
			return false;
		if (multiplayerAI)
			return !MultiplayerGame.instance.IsServer();
		return multiplayerRemote;
	}

	/// <summary>
	/// The new host drives the computer ships on from where they are.
	/// </summary>
	public virtual void OnMultiplayerHostMigrated()
	{
		packetPos = transform.position;
		packetYaw = transform.eulerAngles.y;
		packetTimeStamp = -1;
	}

	private static string F(float f)
	{
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	private static float P(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "id,x,z,yaw,speed,stern,sailState,mode".
	/// </summary>
	public virtual string GetPacketPosition()
	{
		Vector3 p = transform.position;
		return multiplayerID + "," + F(p.x) + "," + F(p.z) + "," + F(transform.eulerAngles.y) + "," + F(speed) + "," + F(stern) + "," + (int)sailState + "," + (int)mode;
	}

	/// <summary>
	/// Takes a position packet (older ones than the last are dropped); the ship glides there.
	/// </summary>
	public virtual void SetPacketPosition(int timeStamp, string[] s)
	{
		if (s.Length < 8 || timeStamp < packetTimeStamp)
			return;
		packetTimeStamp = timeStamp;
		packetPos = new Vector3(P(s[1]), 0, P(s[2]));
		packetYaw = P(s[3]);
		speed = P(s[4]);
		stern = P(s[5]);
		sailState = (eSailState)int.Parse(s[6]);
		mode = (eShipMode)int.Parse(s[7]);
	}

	private void FollowPackets()
	{
		float dt = Time.deltaTime;
		packetPos = packetPos + transform.forward * speed * dt;
		transform.position = Vector3.Lerp(transform.position, packetPos, dt * 5);
		Vector3 angles = transform.eulerAngles;
		float d = packetYaw - angles.y;
		while (d > 180) d -= 360;
		while (d < -180) d += 360;
		angles.y += d * Mathf.Clamp01(dt * 5);
		transform.eulerAngles = angles;
	}

	private string EventsState()
	{
		return manifest.GetHull() + "," + manifest.GetHullLeft() + "," + manifest.GetSail() + "," + manifest.GetSailBack() + "," + manifest.GetCrew() + "," + (int)party + "," + (alive ? 1 : 0);
	}

	/// <summary>
	/// "id,hull,hullLeft,sail,sailBack,crew,party,alive,events" when something changed or was
	/// fired since the last call, else "". Events are joined by "/": a volley "dir:ammo:double", a
	/// barrel "B:x:z" or burning oil "O:x:z" where it landed.
	/// </summary>
	public virtual string GetPacketEvents()
	{
		string state = EventsState();
		if (state == lastEventsState && firedEvents.Count == 0)
			return "";
		lastEventsState = state;
		string packet = multiplayerID + "," + state + "," + string.Join("/", firedEvents.ToArray());
		firedEvents.Clear();
		return packet;
	}

	/// <summary>
	/// Takes the owner's state of this ship and its events: volleys, barrels and oil happen here
	/// too, or with fireOnlyRemoveAmmo are only taken from the hold.
	/// </summary>
	public virtual void SetPacketEvents(string[] s, bool fireOnlyRemoveAmmo)
	{
		if (s.Length < 9)
			return;
		manifest.SetHull(int.Parse(s[1]));
		manifest.SetHullLeft(int.Parse(s[2]));
		manifest.SetSail(int.Parse(s[3]));
		manifest.SetSailBack(int.Parse(s[4]));
		manifest.SetCrew(int.Parse(s[5]));
		eParty p = (eParty)int.Parse(s[6]);
		if (p != party)
		{
			if (p == eParty.whiteFlag)
				partyBeforeWhiteFlag = party;
			party = p;
		}
		if (s[8].Length > 0)
			foreach (string volley in s[8].Split('/'))
			{
				string[] v = volley.Split(':');
				if (v.Length < 3)
					continue;
				if (v[0] == "B" || v[0] == "O")
				{
					ThrownHere(v[0] == "B", new Vector3(P(v[1]), 0, P(v[2])), fireOnlyRemoveAmmo);
					continue;
				}
				CannonBattery b = batteries[int.Parse(v[0])];
				eCargo ammo = (eCargo)int.Parse(v[1]);
				if (!b)
					continue;
				int shots = b.GetCannonsCount() * (v[2] == "1" ? 2 : 1);
				shots = Mathf.Min(shots, GetCargoCount((int)ammo));
				if (shots < 1)
					continue;
				manifest.hold.Add(ammo, -shots);
				if (!fireOnlyRemoveAmmo)
				{
					b.SetAmmo(ammo);
					b.SetDouble(v[2] == "1");
					b.Launch(shots);
				}
			}
		if (s[7] == "0" && !sinking)
			Sink(eParty.num);
	}

	private void ThrownHere(bool barrel, Vector3 pos, bool onlyRemove)
	{
		eCargo cargo = barrel ? eCargo.barrelTrap : eCargo.oil;
		if (GetCargoCount((int)cargo) > 0)
			manifest.hold.Add(cargo, -1);
		if (onlyRemove)
			return;
		if (barrel)
		{
			BarrelTrap.fireParty = party;
			GameObject go = Instantiate(BarrelTrap.Prefab(), pos, Quaternion.identity) as GameObject;
			go.GetComponent<BarrelTrap>().Throw(this, pos);
		}
		else
			PourOil(Resources.Load("FireOnWater") as GameObject, pos);
	}

	/// <summary>
	/// Hits this peer gave to another's ship since the last call:
	/// "party,id,hullRight,hullLeft,sailFront,sailBack,crew", else "".
	/// </summary>
	public virtual string GetPacketEventsForClient()
	{
		bool any = false;
		foreach (float d in clientDamage)
			if (d > 0)
				any = true;
		if (!any)
			return "";
		string packet = (int)party + "," + multiplayerID;
		for (int i = 0; i < clientDamage.Length; i++)
		{
			packet += "," + F(clientDamage[i]);
			clientDamage[i] = 0;
		}
		return packet;
	}

	/// <summary>
	/// Hits that another peer gave to this ship.
	/// </summary>
	public virtual void SetPacketEventsForClient(eParty fromParty, string[] s)
	{
		if (s.Length < 7)
			return;
		DamageHull(true, P(s[2]), fromParty, true);
		DamageHull(false, P(s[3]), fromParty, true);
		DamageSail(true, P(s[4]), fromParty, true);
		DamageSail(false, P(s[5]), fromParty, true);
		HitCrew(Mathf.RoundToInt(P(s[6])), true, fromParty);
	}
}
