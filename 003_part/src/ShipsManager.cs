/*
 * Keeps a static registry of the scene's ships, barrel traps and cargo pickups, and answers
 * queries over them: filters by party, counts, and nearest or best-aligned searches. Awake
 * allocates 128 ship slots. Ships register through Add, and Remove only clears their slot, so
 * every query skips empty slots. One second after Start, the array is compacted to its filled
 * slots; after that, Add grows it by one slot whenever no slot is free. Enemy tests exclude the
 * own party and white-flag ships, and defer to ArePartiesEnemies when a MultiplayerGame instance
 * exists. Distance checks compare squared lengths.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class ShipsManager : MonoBehaviour
{
	/// <summary>
	/// May hold null or destroyed entries, and its length changes: 128 after Awake, the live count
	/// after Start, and one more each time Add finds no free slot.
	/// </summary>
	[NonSerialized] public static Ship[] ships;
	[NonSerialized] public static ShipsManager inst;
	[NonSerialized] public static List<BarrelTrap> barrels = new List<BarrelTrap>();
	[NonSerialized] public static List<CargoPickup> cargoPickups = new List<CargoPickup>();
	/// <summary>
	/// Reset to zero in Awake and raised by one on each OnShipSetFireAfterCrewDied call.
	/// </summary>
	[NonSerialized] public static int shipsSetFireAfterCrewDied;

	//---------------------
	public virtual void Awake()
	{
		ships = new Ship[128];
		inst = this;
		shipsSetFireAfterCrewDied = 0;
	}

	//---------------------
	public virtual IEnumerator Start()
	{
		// Compaction waits one second; any ship added before then is copied into the compacted
		// array.
		yield return new WaitForSeconds(1f);

		int num = 0;
		foreach (var it in ships)
			if (it)
				num++;

		// With no live ships, the 128-slot array is left as it is.
		if (num < 1)
			yield break;

		// For example, with slots 0 and 5 filled out of 128, tmp has length 2 and holds those
		// ships in that order.
		Ship[] tmp = new Ship[num];
		int i = 0;
		foreach (var it in ships)
		{
			if (it)
			{
				tmp[i] = it;
				i++;
			}
		}
		ships = tmp;
	}

	//---------------------
	public static Ship[] GetShips()
	{
		return ships;
	}

	//---------------------
	public static Ship SpawnShip(int typeID, Vector3 pos, float heading)
	{
		// The ship is always placed at height zero, whatever y was passed. Heading is applied
		// afterwards as a rotation in degrees about the Y axis.
		pos.y = 0;
		var go = ShipData.SpawnShip(typeID, pos);
		go.transform.Rotate(0, heading, 0);
		go.SetActive(true);

		return go.GetComponent<Ship>();
	}

	//---------------------
	public static void OnShipSetFireAfterCrewDied(Ship ship)
	{
		shipsSetFireAfterCrewDied++;
	}


	//---------------------
	public static int GetCountOfShipSetFireAfterCrewDied()
	{
		return shipsSetFireAfterCrewDied;
	}

	//---------------------
	public static void Add(Ship ship)
	{
		int i;
		// The first empty slot is reused. A destroyed Unity object also tests false here, so its
		// slot is overwritten.
		for (i = 0; i < ships.Length; i++)
		{
			if (!ships[i])
			{
				ships[i] = ship;
				break;
			}
		}

		// Reaching the end means every slot was live. The new array is one longer, and the new
		// ship goes after the copied ones; for example, three live ships give a length of 4 with
		// the new ship at index 3.
		if (i == ships.Length)
		{
			Ship[] s = new Ship[ships.Length + 1];
			int j = 0;
			foreach (var it in ships)
			{
				if (it)
				{
					s[j] = it;
					j++;
				}
			}

			s[j] = ship;
			ships = s;
		}
	}

	//---------------------
	public static void Remove(Ship ship)
	{
		// ShipControl is told first. Then only the first matching slot is cleared, and the array
		// keeps its length.
		ShipControl.RemoveShip(ship);

		for (int i = 0; i < ships.Length; i++)
		{
			if (ships[i] == ship)
			{
				ships[i] = null;
				break;
			}
		}
	}

	//---------------------
	public static Ship[] GetAllShips()
	{
		return ships == null ? null : ships;
	}

	//---------------------
	public static Ship[] GetAllShipsOfParty(eParty party)
	{
		// Counts first, then fills an exactly sized array. Returns null, not an empty array, when
		// ships is null or nothing matches.
		int num = 0;
		if (ships != null)
		{
			foreach (var it in ships)
				if (it && it.party == party)
					num++;
		}
		else
			return null;

		if (num < 1)
			return null;

		Ship[] tmp = new Ship[num];
		int i = 0;
		foreach (var it in ships)
		{
			if (it && it.party == party)
			{
				tmp[i] = it;
				i++;
			}
		}
		return tmp;
	}

	//---------------------
	public static Ship[] GetAllNonNetPlayerShips()
	{
		if (ships == null)
			return null;

		int num = 0;
		foreach (var it in ships)
			if (it && !Party.IsNetPlayer(it.party))
				num++;

		if (num < 1)
			return null;

		Ship[] tmp = new Ship[num];
		int i = 0;
		foreach (var it in ships)
		{
			if (it && !Party.IsNetPlayer(it.party))
			{
				tmp[i] = it;
				i++;
			}
		}
		return tmp;
	}

	//---------------------
	public static int GetNumberShipsOfPartyRange(eParty party1, eParty party2)
	{
		// Compares enum values, so both ends are inclusive: every party whose value lies between
		// party1 and party2 is counted.
		int num = 0;
		if (ships != null)
		{
			foreach (var it in ships)
				if (it && it.party >= party1 && it.party <= party2)
					num++;
		}
		else
			return 0;

		return num;
	}

	//---------------------
	public static Ship FindNearestShipEnemyParty(Ship ship)
	{
		// Distances are truncated to int and must be below 100000 to count. On a tie, the ship
		// found first is kept, because equal distances are skipped.
		int minDist = 100000;
		Ship retShip = null;
		eParty party = ship.party;
		eParty friendParty = Party.GetFriend(party);

		foreach (var it in ships)
		{
			if (it && it != ship && it.party != party && it.party != friendParty && it.party != eParty.whiteFlag)
			{
				if (MultiplayerGame.instance)
					if (!(MultiplayerGame.instance.ArePartiesEnemies(ship.party, it.party)))
						continue;

				int dist = (int)Vector3.Magnitude(it.transform.position - ship.transform.position);
				if (minDist <= dist)
					continue;

				minDist = dist;
				retShip = it;
			}
		}
		return retShip;
	}

	//----------------------
	public static Ship FindNearestShip(Vector3 pos, float range)
	{
		// Only ships strictly inside range qualify; minDist then shrinks to the best squared
		// distance found so far.
		float minDist = range * range;
		Ship retShip = null;

		foreach (var it in ships)
		{
			if (it)
			{
				float dist = Vector3.SqrMagnitude(it.transform.position - pos);
				if (dist >= minDist)
					continue;

				minDist = dist;
				retShip = it;
			}
		}
		return retShip;
	}

	//---------------------
	public static bool CanOpenMap()
	{
		float minDist = 75625;// 275 * 275;

		eParty friend = Party.GetFriend(eParty.player);
		// Returns false as soon as any player ship has a ship within the threshold that is neither
		// white-flag, player nor the player's friend. It returns true when there are no player
		// ships at all.
		foreach (var myship in ships)
		{
			if (myship && myship.party == eParty.player)
			{
				foreach (var anotherShip in ships)
				{
					if (!anotherShip || anotherShip == myship || anotherShip.party == eParty.whiteFlag || anotherShip.party == eParty.player || anotherShip.party == friend)
						continue;

					float dist = Vector3.SqrMagnitude(myship.transform.position - anotherShip.transform.position);
					if (dist < minDist) return false;
				}
			}
		}

		return true;
	}

	//---------------------
	public static Ship GetWhiteFlagShipInDist(Ship ship, float distance)
	{
		if (!ship)
			return null;

		// Finds the nearest white-flag ship strictly inside distance, measured from the given
		// ship.
		float minDist = distance * distance;
		Ship retShip = null;

		foreach (var it in ships)
		{
			if (it && it.party == eParty.whiteFlag)
			{
				float dist = Vector3.SqrMagnitude(it.transform.position - ship.transform.position);
				if (minDist > dist)
				{
					minDist = dist;
					retShip = it;
				}
			}
		}
		return retShip;
	}

	//---------------------
	public static bool IsEnemyShip(eParty party)
	{
		foreach (var it in ships)
		{
			if (it && it.party != party && it.party != eParty.whiteFlag)
			{
				if (MultiplayerGame.instance)
					if (!(MultiplayerGame.instance.ArePartiesEnemies(party, it.party)))
						continue;

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// exceptShips is matched by reference; the inner loop reaching its end means this ship is not
	/// excluded. A null exceptShips excludes nothing.
	/// </summary>
	public static bool IsEnemyShip(eParty party, Ship[] exceptShips)
	{
		foreach (var it in ships)
		{
			int i;
			if (exceptShips != null)
			{
				for (i = 0; i < exceptShips.Length; i++)
				{
					if (it == exceptShips[i])
					{
						break;
					}
				}
				if (i < exceptShips.Length)
					continue;
			}
			if (it && it.party != party && it.party != eParty.whiteFlag)
			{
				if (MultiplayerGame.instance)
					if (!(MultiplayerGame.instance.ArePartiesEnemies(party, it.party)))
						continue;

				return true;
			}
		}
		return false;
	}

	public static int CountEnemyShips(eParty party, Ship[] exceptShips)
	{
		int num = 0;

		foreach (var it in ships)
		{
			if (exceptShips != null)
			{
				int i;
				for (i = 0; i < exceptShips.Length; i++)
				{
					if (it == exceptShips[i])
					{
						break;
					}
				}
				if (i < exceptShips.Length)
					continue;
			}
			if (it && it.party != party && it.party != eParty.whiteFlag)
			{
				if (MultiplayerGame.instance)
					if (!(MultiplayerGame.instance.ArePartiesEnemies(party, it.party)))
						continue;

				num++;
			}
		}
		return num;
	}

	public static int CountEnemyShips(eParty party)
	{
		int num = 0;

		foreach (var it in ships)
		{
			if (it && it.party != party && it.party != eParty.whiteFlag)
			{
				if (MultiplayerGame.instance)
					if (!(MultiplayerGame.instance.ArePartiesEnemies(party, it.party)))
						continue;

				num++;
			}
		}
		return num;
	}


	//---------------------
	public static bool IsAliveEnemyWhiteFlagShip(eParty party)
	{
		// Counts a white-flag ship only if it was in another party before the flag, is not cargo
		// and is alive. The multiplayer test uses that earlier party.
		foreach (var it in ships)
		{
			if (it && it.party == eParty.whiteFlag && it.GetPartyBeforWhiteFlag() != party 
                && !ShipData.IsCargo(it.manifest.typeID) && it.IsAlive())
			{

					if (MultiplayerGame.instance)
				if (!(MultiplayerGame.instance.ArePartiesEnemies(party, it.GetPartyBeforWhiteFlag())))
				        continue;

				return true;
			}
		}

		return false;
	}

	//---------------------
	public static int CountAliveEnemyWhiteFlagOrCapturedShips(eParty party)
	{
		int num = 0;

		foreach (var it in ships)
		{
			if (it)
			{
				// Ships whose earlier party is eParty.num or the given party are skipped. The rest
				// are counted if they now fly the white flag or belong to party; for example, a
				// captured ship now in party whose earlier party differs is counted.
				if (it.GetPartyBeforWhiteFlag() == eParty.num ||
					it.GetPartyBeforWhiteFlag() == party)
				{
					continue;
				}

				if (it.party == eParty.whiteFlag ||
					it.party == party)
				{
					if (!ShipData.IsCargo(it.manifest.typeID) &&
						it.IsAlive())
					{

						if (MultiplayerGame.instance)
							if (!(MultiplayerGame.instance.ArePartiesEnemies(party, it.GetPartyBeforWhiteFlag())))
					            continue;

						num++;
					}
				}
			}
		}

		return num;
	}

	//---------------------
	public static bool IsEnemyShipInArea()
	{
		if (ships == null)
			return false;


		// Unlike the other enemy tests, this one never consults MultiplayerGame, and always uses
		// the player's side.
		eParty friendParty = Party.GetFriend(eParty.player);

		foreach (var it in ships)
		{
			if (it && it.party != eParty.player && it.party != eParty.whiteFlag && it.party != friendParty)
				return true;
		}

		return false;
	}


	//---------------------
	public static void RemovePartyShips(eParty party)
	{
		// Matching ships are gathered first. Each is then unregistered through Remove, which also
		// notifies ShipControl, and its GameObject is destroyed.
		List<Ship> l = new List<Ship>();
		foreach (var it in ships)
		{
			if (it && it.party == party)
				l.Add(it);
		}

		int i;
		for (i = 0; i < l.Count; i++)
		{
			Remove(l[i]);

			Destroy(l[i].gameObject);
		}
	}


	//---------------------
	public static int GetNumberOfPartyShips(eParty party, bool onlyAlive, bool includeCargo)
	{
		// onlyAlive false counts dead ships too; includeCargo false drops cargo types.
		int num = 0;
		foreach (var it in ships)
			if (it && it.party == party)
				if (!onlyAlive || it.IsAlive())
					if (includeCargo || !ShipData.IsCargo(it.manifest.typeID))
						num++;

		return num;
	}

	//---------------------
	public static int GetNumberOfNonNetPlayerShips(bool onlyAlive, bool includeCargo)
	{
		int num = 0;
		foreach (var it in ships)
			if (it && !Party.IsNetPlayer(it.party))
				if (!onlyAlive || it.IsAlive())
					if (includeCargo || !ShipData.IsCargo(it.manifest.typeID))
						num++;

		return num;
	}

	//---------------------
	public static Ship FindMultiplayerShip(eParty party, int multiplayerID)
	{
		foreach (var it in ships)
		{
			if (it)
			{
				// Also matches a white-flag ship that belonged to party before it raised the flag.
				if (it.party == party ||
					(it.party == eParty.whiteFlag && it.GetPartyBeforWhiteFlag() == party))
				{
					if (it.multiplayerID == multiplayerID)
						return it;
				}
			}
		}

		return null;
	}


	//---------------------
	public static Ship FindFortTarget(Vector3 pos, Vector3 dir)
	{
		if (ships == null)
			return null;

		// Only player ships are considered. minAngle rises to the best dot product found, so the
		// result is the ship most aligned with dir inside the distance limit, not the nearest one.
		eParty party = eParty.player;
		float minAngle = 0.85f;//COSF(32.0f*DEGTORAD)
		Ship retShip = null;

		foreach (var it in ships)
		{
			if (it && it.party == party)
			{
				Vector3 dirTo = (it.transform.position - pos);
				float angle = Vector3.Dot(dir, dirTo.normalized);
				if (angle <= minAngle)
					continue;

				if (dirTo.sqrMagnitude >= 160000) //(400m*400m)
					continue;

				minAngle = angle;
				retShip = it;
			}
		}
		return retShip;
	}

	//---------------------
	public static Ship FindBaseFortTarget(Vector3 pos, Vector3 dir)
	{
		if (ships == null)
			return null;


		float minAngle = 0.77f;//COSF(39.73f*DEGTORAD)
		Ship retShip = null;

		foreach (var it in ships)
		{
			// Any ship that is not the player's, the home party's or white-flag can be targeted.
			// The selection rule is the same as in FindFortTarget, with a wider cone and range.
			if (it && it.party != eParty.player && it.party != Player.homeParty && it.party != eParty.whiteFlag)
			{
				Vector3 dirTo = it.transform.position - pos;
				float angle = Vector3.Dot(dir, dirTo.normalized);
				if (angle <= minAngle)
					continue;

				if (dirTo.sqrMagnitude >= 360000)//(600m*600m)
					continue;

				minAngle = angle;
				retShip = it;
			}
		}
		return retShip;
	}

	//---------------------
	public static Ship FindNearestShipInDirection(Ship ship, Vector3 pos, Vector3 dir)
	{
		if (!ship)
			return null;

		// Starting below the smallest possible dot product makes any other ship qualify. The
		// result is the ship most aligned with dir as seen from pos, with no distance limit.
		float minAngle = -2.0f;
		Ship retShip = null;

		foreach (var it in ships)
		{
			if (it && it != ship)
			{
				Vector3 dirTo = (it.transform.position - pos).normalized;
				float angle = Vector3.Dot(dir, dirTo);
				if (angle <= minAngle)
					continue;

				minAngle = angle;
				retShip = it;
			}
		}

		return retShip;
	}

	//-------------
	public static Ship FindShipToBoard(Ship ship)
	{
		// Uses a default search range of 90.
		return FindShipToBoard(ship, 90.0f);
	}

	//---------------------
	public static Ship FindShipToBoard(Ship ship, float range)
	{
		if (!ship)
			return null;

		float bestSqrDist = range * range;
		Ship retShip = null;
		Vector3 pos = ship.transform.position;

		foreach (var it in ships)
		{
			if (it && it != ship)
			{
				// Candidates are alive white-flag ships within range, or alive ships of the same
				// party that are also closer than 50 units (2500 squared). Both kinds must move
				// slower than 2, and the nearest one wins.
				if (it.party == eParty.whiteFlag || it.party == ship.party)
				{
					if (it.IsAlive())
					{
						float sqrDist = (it.transform.position - pos).sqrMagnitude;
						if (it.party == ship.party)
						{
							if (bestSqrDist <= sqrDist || sqrDist >= 2500)
								continue;

						}
						else if (bestSqrDist <= sqrDist)
						{
							continue;
						}

						if (it.GetSpeed() >= 2.0f)
							continue;

						bestSqrDist = sqrDist;
						retShip = it;
					}
				}
			}
		}

		return retShip;
	}

	//-------------
	public static Ship FindShipToFight(Ship ship)
	{
		if (!ship)
			return null;

		eParty friend = Party.GetFriend(eParty.player);
		Vector3 pos = ship.transform.position;
		foreach (var it in ships)
		{
			if (it && it != ship && it.IsAlive())
			{
				if (it.party == ship.party || it.party == eParty.whiteFlag || it.party == friend)
					continue;

				float distMag = (it.transform.position - pos).sqrMagnitude;
				// The threshold is 1.7 times the sum of both sizeV.x values; for sizes 10 and 20,
				// that is 51, so squared distances of 2601 or more are skipped. The first ship
				// found in array order is returned, not the nearest.
				float radiusCompare = (ship.sizeV.x + it.sizeV.x) * 1.7f;
				if (distMag >= radiusCompare * radiusCompare)
					continue;

				if (Mathf.Abs(Vector3.Dot(it.transform.forward, ship.transform.forward)) > 0.5f)//COSF(60.0f*DEGTORAD)
					return it;
			}
		}
		return null;
	}

	//-------------
	public static Ship FindShipToAIFight(Ship ship)
	{
		// Applies the same tests as FindShipToFight, including skipping the player's friend party
		// whatever the searching ship's party is.
		if (!ship)
			return null;

		eParty friend = Party.GetFriend(eParty.player);
		Vector3 pos = ship.transform.position;
		foreach (var it in ships)
		{
			if (it && it != ship && it.IsAlive())
			{
				if (it.party == ship.party || it.party == eParty.whiteFlag || it.party == friend)
					continue;

				float distMag = (it.transform.position - pos).sqrMagnitude;
				float radiusCompare = (ship.sizeV.x + it.sizeV.x) * 1.7f;
				if (distMag >= radiusCompare * radiusCompare)
					continue;

				if (Mathf.Abs(Vector3.Dot(it.transform.forward, ship.transform.forward)) > 0.5f)//COSF(60.0f*DEGTORAD)
					return it;
			}
		}
		return null;
	}

	//---------------------
	public static BarrelTrap FindMultiplayerBarrel(int barrelMultiplayerID)
	{
		// Linear scan that skips null entries and returns the first ID match.
		for (int i = 0; i < barrels.Count; i++)
		{
			if (barrels[i] && barrels[i].GetMultiplayerID() == barrelMultiplayerID)
				return barrels[i];
		}

		return null;
	}

	//---------------------
	public static bool IsBarrelInDist(Vector3 pos, float distance)
	{
		float minDist = distance * distance;
		// Returns true at the first barrel strictly inside distance.
		foreach (BarrelTrap barrel in barrels)
		{
			float dist = Vector3.SqrMagnitude(barrel.transform.position - pos);
			if (minDist > dist)
				return true;
		}
		return false;
	}

	//---------------------
	public static void AddBarrel(BarrelTrap barrel)
	{
		barrels.Add(barrel);
	}

	//---------------------
	public static void RemoveBarrel(BarrelTrap barrel)
	{
		// Every occurrence is removed; stepping i back keeps the loop on the element that shifted
		// into the freed index.
		for (int i = 0; i < barrels.Count; i++)
		{
			if (barrels[i] == barrel)
			{
				barrels.RemoveAt(i);
				i--;
			}
		}
	}

	//---------------------
	public static void AddCargoPickup(CargoPickup pickup)
	{
		cargoPickups.Add(pickup);
	}

	//---------------------
	public static void RemoveCargoPickup(CargoPickup pickup)
	{
		// Removes every occurrence of the pickup, in the same way as RemoveBarrel.
		for (int i = 0; i < cargoPickups.Count; i++)
		{
			if (cargoPickups[i] == pickup)
			{
				cargoPickups.RemoveAt(i);
				i--;
			}
		}
	}

	//---------------------
	public static CargoPickup FindMultiplayerCargoPickup(int multiplayerID)
	{
		for (int i = 0; i < cargoPickups.Count; i++)
		{
			if (cargoPickups[i] && cargoPickups[i].GetMultiplayerID() == multiplayerID)
				return cargoPickups[i];
		}

		return null;
	}

	//---------------------
	public static void RecreateCargoPickups()
	{
		// Only reactivates registered pickups that are inactive; it creates none.
		for (int i = 0; i < cargoPickups.Count; i++)
		{
			if (!cargoPickups[i].gameObject.activeSelf)
				cargoPickups[i].gameObject.SetActive(true);
		}
	}
}
