/*
 * Sets up a multiplayer mission and then moves ship state in and out of network packets.
 * StartMission places reefs and, in racing, pickups on tagged marker objects picked with ReefRand.
 * It then spawns each remote player's ships in a grid at their party's start point, and in PvE
 * adds AI enemies matched to the players' average tier. The static partyShips array caches Ship
 * lists per party, and the getters fill it lazily. The packet methods read those lists to write
 * and parse "count;entry;entry;" strings. partyShips stays null until the end of StartMission and
 * goes back to null in EndMultiMission, so the getters and packet methods do nothing outside a
 * mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PartyShips
{
		/// <summary>
		/// Ship list cached for one slot of partyShips.
		/// </summary>
		public Ship[] arr;
}

[System.Serializable]
public class PlayerMulti : MonoBehaviour
{
	/// <summary>
	/// Indexed by eParty value, with slot eParty.num for AI ships and eParty.num+1 for all ships,
	/// which is why StartMission allocates num+2 entries. Once a slot is filled, it is returned
	/// unchanged until EndMultiMission clears the array.
	/// </summary>
	[System.NonSerialized]public static PartyShips[] partyShips;
	/// <summary>
	/// GetAIShips returns null until at least one AI ship has been spawned.
	/// </summary>
	[System.NonSerialized]public static bool createdAnyAIShip;
	
	/// <summary>
	/// Reefs are created before racing pickups, and both draw from ReefRand, so changing this order
	/// changes which markers each one consumes.
	/// </summary>
	public static void StartMission() {/// call by Mission
		if(!MultiplayerGame.instance) return;
		CreateReefs();
		if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing) CreateRacingPickups();
	
		int i, j;
		// Only checks that every net party has a start object named "Start_" plus its enum name,
		// such as "Start_pirate1". A missing one is logged and setup carries on.
		GameObject[] startpoint = GameObject.FindGameObjectsWithTag("Start_netPlayer");
		for(i = 0; i < Party.netPlayers.Length; i++) {
			for(j = 0; j < startpoint.Length; j++) if(startpoint[j].name == "Start_"+Enum.GetName(typeof(eParty),Party.netPlayers[i])) break;
			if(j >= startpoint.Length) Debug.LogError("Not found start point for party "+Party.netPlayers[i]);
		}
		
		for(i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++) {		
			MultiplayerPlayer player = MultiplayerGame.instance.GetPlayers()[i];
			// The local player's entry is skipped, so only the other players' ships are spawned
			// here.
			if(player.networkNum == MultiplayerGame.instance.LocalPlayerNum()) continue;
			Party.SetPlayer(player.party);
			Vector3 pos = Vector3.zero;
			// Default heading is 30. In racing, a start point with a parent uses the parent's yaw
			// plus 90, so a parent at 45 gives 135.
			float heading = 30;
			for(j = 0; j < startpoint.Length; j++) if(startpoint[j].name == "Start_"+Enum.GetName(typeof(eParty),player.party)) {
				pos = startpoint[j].transform.position;
				if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing && startpoint[j].transform.parent) heading = startpoint[j].transform.parent.eulerAngles.y + 90;
				DevConsole.Log("PlayerMulti networkNum="+player.networkNum+" point="+startpoint[j].name+" pos="+pos+" heading="+heading);
				break;
			}
			// If no start point matched, pos stays at the origin. Either way the height is forced
			// to 0.
			pos.y = 0;
			
			// spawnx counts ships along z (times spacing) and spawnz counts rows along x (times
			// spacingX). For example, if maxspawninrow were 3, the fourth ship would be offset by
			// (spacingX, 0, 0).
			int spawnx = 0;
			int spawnz = 0;
			int spawnnum = 1;
			int spacing = Player.spawnspread;
			if(Player.IsInBaseOrTown()) spacing = Player.spawnspreadport;
			int spacingX = Player.spawnspreadX;
			if(Player.IsInBaseOrTown()) spacingX = Player.spawnspreadportX;

			int count;
			// Battleships gives every player exactly one ship of the default type and ignores
			// their selection.
			if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships) count = 1; 
			else count = player.selectedShips.Count;
		
			for(int s = 0; s < count; s++) {
				Manifest m = new Manifest();
				if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships) m.Init(eManifest.ship, Player.defaultShipTypeID);
				else m.LoadFromString(player.selectedShips[s].save);
				// Manifests that are not ships are skipped without using up a grid slot or a
				// multiplayerID.
				if(m.type == eManifest.ship) {//eManifest.ship
					// IDs restart at 1 for each player, so they are unique only within a party.
					// That is why incoming packets look ships up per party.
					m.multiplayerID = spawnnum++;
					Vector3 posS = pos + new Vector3(spawnz*spacingX,0,spawnx*spacing);
					DevConsole.Log("PlayerMulti spawnShip typeID="+m.typeID+" posS="+posS+" multiID="+m.multiplayerID);
					if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing) m.hold.Clear();
					m.SpawnShip(posS, heading);
					// If SpawnShip produced no ship, the grid position still advances.
					if(m.ship) {
						m.ship.InitMultiplayer(true,false);
						DevConsole.Log("m.ship party = "+player.party);
						m.ship.SetParty(player.party);
						m.ship.gameObject.SendMessage("SetBehaviour", eAI.escape);
						if(MultiplayerConfig.addDebugAmmo) {
							m.hold.Add(eCargo.ball, 100);
							m.hold.Add(eCargo.chainball, 100);
							m.hold.Add(eCargo.crewball, 100);
							m.hold.Add(eCargo.explball, 100);
						}
					}
					spawnx++;
					if(spawnx >= Player.maxspawninrow) {
						spawnx = 0;
						spawnz++;
					}
				}
			}
		}
		
		//ai
		CreateMultiplayerAIShips();
	
		// Allocated only after every ship exists, so the lazy getters' first lookups include all
		// the spawned ships.
		partyShips = new PartyShips[(int)eParty.num + 2];
	}
	
	/// <summary>
	/// Finds playersCount in the game type's player-count list and returns the entry at the same
	/// index of aiEnemiesPvECount. If the lists were {2,3,4} and {3,5,6}, three players would get 5
	/// ships. If there is no match, it returns playersCount.
	/// </summary>
	public static int GetAIShipsCountForPlayersCount(eMultiGameType gameType, int playersCount) {
		int i = 0;
		for(i = 0; i < MultiplayerConfig.GetPlayersCount(gameType).Length; i++) if(MultiplayerConfig.GetPlayersCount(gameType)[i] == playersCount && i < MultiplayerConfig.aiEnemiesPvECount.Length) return MultiplayerConfig.aiEnemiesPvECount[i];
		return playersCount;
	}
	
	public static void CreateMultiplayerAIShips() {
		if(MultiplayerGame.instance.GetGameConfig().gameType != eMultiGameType.eMultiGameTypePvE) return;
		
		float playersTierSum = 0;
		int playerTiersNum = 0;
		int i, j;
		for(i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++) {		
			MultiplayerPlayer player = MultiplayerGame.instance.GetPlayers()[i];
			for(j = 0; j < player.selectedShips.Count; j++) {
				playersTierSum += ShipData.GetTierFromTypeID(player.selectedShips[j].id);
				playerTiersNum++;
			}
		}
		
		// Average tier over all selected ships, rounded with Mathf.Round, which rounds .5 to the
		// even number. Tiers 2 and 3 average 2.5 and give 2. With no ships, the tier is 1.
		int tier = playerTiersNum <= 0 ? 1 : (int)Mathf.Round(playersTierSum / playerTiersNum);
		if(tier == ShipData.tierMulti6Premium) tier--;
		
		List<eShipType> enemyTypes = new List<eShipType>();
		for(eShipType st = eShipType.player; st < eShipType.num; st++) {
			if(st == eShipType.player) continue;
			// Candidate enemies are every non-player type whose tier is the average or one above
			// it. If none qualify, it falls back to cutter.
			if(ShipData.tier[(int)st] >= tier && ShipData.tier[(int)st] <= tier+1) enemyTypes.Add(st);
		}
		if(enemyTypes.Count == 0) enemyTypes.Add(eShipType.cutter);
		
		// One randomly chosen AI party is used for every AI ship.
		eParty aiParty = Party.netAIparties[MultiplayerGame.instance.Rand()%Party.netAIparties.Length];
		int aiNum = 1;
		int aiShips = GetAIShipsCountForPlayersCount(MultiplayerGame.instance.GetGameConfig().gameType, MultiplayerGame.instance.GetPlayers().Count);
		
		GameObject[] startpoint = GameObject.FindGameObjectsWithTag("Start_Enemy");
		if(startpoint == null || startpoint.Length == 0) Debug.LogError("not found Start_Enemy for ai");
		//sort starts
		List<GameObject> sortStartpoint = new List<GameObject>();
		// Insertion sort by name, so the spawn order does not depend on the order
		// FindGameObjectsWithTag returns.
		for(i = 0; i < startpoint.Length; i++) {
			for(j = 0; j < sortStartpoint.Count; j++) if(string.Compare(startpoint[i].name, sortStartpoint[j].name) < 0) break;
			if(j < sortStartpoint.Count) sortStartpoint.Insert(j, startpoint[i]);
			else sortStartpoint.Add(startpoint[i]);
		}
		
		for(i = 0; i < aiShips; i++) {
			eShipType stype = enemyTypes[MultiplayerGame.instance.Rand() % enemyTypes.Count];
			int typeid = ShipData.GetMilitaryShipByType(stype, MultiplayerGame.instance.Rand());
			Vector3 posS;
			posS = sortStartpoint[i % sortStartpoint.Count].transform.position;
			// When there are more ships than points, the points wrap and extra ships shift along
			// x. With 3 points, ship index 4 uses point 1 and is shifted 2 × spawnspreadX.
			if(i >= sortStartpoint.Count) posS.x += (i-sortStartpoint.Count+1) * Player.spawnspreadX;
			Manifest m = new Manifest();
			m.Init(eManifest.ship, typeid);
			m.AddRandomUpgrades();
			m.multiplayerID = aiNum++;
			// Heading comes from Rand() % 360.
			m.SpawnShip(posS, MultiplayerGame.instance.Rand() % 360);
			m.ship.InitMultiplayer(true,true);
			m.ship.SetParty(aiParty);
			m.ship.gameObject.SendMessage("SetBehaviour", eAI.attack);
			m.ship.SetColor(Mission.GetMilitaryColor(aiParty, MultiplayerGame.instance.Rand()));
			DevConsole.Log("PlayerMulti spawnAIShip typeID="+m.typeID+" posS="+posS+" multiID="+m.multiplayerID);
			createdAnyAIShip = true;
		}
	}
	
	/// <summary>
	/// Places reefs at randomly chosen "ColReef" marker objects and then destroys every marker.
	/// </summary>
	public static void CreateReefs() {
		int min;
		int max;
		if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing) {
			min = GameConfig.GetConfigValueAsInt("MultiplayerRacingReefsMinCnt");
			max = GameConfig.GetConfigValueAsInt("MultiplayerRacingReefsMaxCnt");
		} else {
			min = GameConfig.GetConfigValueAsInt("MultiplayerReefsMinCnt");
			max = GameConfig.GetConfigValueAsInt("MultiplayerReefsMaxCnt");
		}
		// Picks a count from min to max inclusive. With min 2 and max 5, this is 2 + ReefRand()%4,
		// giving 2 to 5.
		int cnt = min + MultiplayerGame.instance.ReefRand()%(max-min+1);
		// PvE and Battleships get no reefs, but the markers are still destroyed below.
		if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE || MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships) cnt = 0;
		
		GameObject[] startpoint = GameObject.FindGameObjectsWithTag("ColReef");
		if(startpoint.Length == 0) return;
		
		//sort starts
		List<GameObject> sortStartpoint = new List<GameObject>();
		int i, j;
		for(i = 0; i < startpoint.Length; i++) {
			for(j = 0; j < sortStartpoint.Count; j++) if(string.Compare(startpoint[i].name, sortStartpoint[j].name) < 0) break;
			if(j < sortStartpoint.Count) sortStartpoint.Insert(j, startpoint[i]);
			else sortStartpoint.Add(startpoint[i]);
		}
		
		//create
		for(i = 0; i < cnt; i++) {
			// Stops once the markers run out, so each marker is used at most once even when cnt is
			// larger.
			if(sortStartpoint.Count == 0) break;
			j = MultiplayerGame.instance.ReefRand() % sortStartpoint.Count;
			GameObject r = Reef.Create(sortStartpoint[j].transform.position);
			// The reef takes the marker's parent, and the marker is removed from the pool so two
			// reefs never share a spot.
			r.transform.parent = sortStartpoint[j].transform.parent;
			sortStartpoint.RemoveAt(j);
		}
		
		//destroy ABS
		for(i = 0; i < startpoint.Length; i++) Destroy(startpoint[i]);
	}
	
	/// <summary>
	/// Places racing pickups at randomly chosen "Racing_pickup" markers and then destroys every
	/// marker.
	/// </summary>
	public static void CreateRacingPickups() {
		int min;
		int max;
		int i, j;
		GameObject[] startpoint = GameObject.FindGameObjectsWithTag("Racing_pickup");
		if(startpoint.Length == 0) return;
		
		//sort starts
		List<GameObject> sortStartpoint = new List<GameObject>();
		for(i = 0; i < startpoint.Length; i++) {
			// The sort key x + z*10000 orders markers mainly by z and then by x.
			float v = startpoint[i].transform.position.x + startpoint[i].transform.position.z * 10000;
			for(j = 0; j < sortStartpoint.Count; j++) {
				float v2 = sortStartpoint[j].transform.position.x + sortStartpoint[j].transform.position.z * 10000;
				if(v < v2) break;
			}
			if(j < sortStartpoint.Count) sortStartpoint.Insert(j, startpoint[i]);
			else sortStartpoint.Add(startpoint[i]);
		}
		
		//create
		int cnt;
		min = GameConfig.GetConfigValueAsInt("MultiplayerRacingPickupsCreatePercent");
		max = GameConfig.GetConfigValueAsInt("MultiplayerRacingPickupsAddPercentPerPlayer");
		// min and max hold percentages here: a base percent plus a per-player percent, capped at
		// 100, applied to the marker count with integer division. With 40 + 10×3 = 70% of 20
		// markers, this gives 14.
		cnt = Mathf.Min(min+max*MultiplayerGame.instance.GetPlayers().Count,100) * sortStartpoint.Count / 100;
		bool goodConfig = false;
		if (MultiplayerGame.instance && !MultiplayerGame.instance.GetGameConfig().racingAmmoDrops) {
			// Without racing ammo drops, the count is cut to 60%, truncated (14 becomes 8), and
			// every pickup is explosive.
			cnt = (int)(cnt * 0.6f);
			goodConfig = true;
		}
		Debug.Log("Created CargoPickup "+cnt+"/"+sortStartpoint.Count);
		// Pickup IDs count up from 10000000, so each pickup in one call gets a distinct ID.
		int id = 10000000;
		for(i = 0; i < cnt; i++) {
			if(sortStartpoint.Count == 0) break;
			j = MultiplayerGame.instance.ReefRand() % sortStartpoint.Count;
			GameObject pickup = null;
			// Otherwise about 40% of pickups are explosive. ReefRand is drawn here only when
			// goodConfig is false.
			if (goodConfig || MultiplayerGame.instance.ReefRand()%100 < 40) pickup = CreateRacingPickupExplosive(sortStartpoint[j].transform.position, id);
			else pickup = CreateRacingPickupCargo(sortStartpoint[j].transform.position, id);
			id++;
			pickup.transform.parent = sortStartpoint[j].transform.parent;
			sortStartpoint.RemoveAt(j);
		}
		
		//destroy ABS
		for(i = 0; i < startpoint.Length; i++) Destroy(startpoint[i]);
	}
	
	public static GameObject CreateRacingPickupExplosive(Vector3 pos, int id) {
		// One draw in three picks the extra racing prefab.
		bool isExtra = MultiplayerGame.instance.ReefRand()%3 == 0;
		BarrelTrap.fireParty = eParty.pirate1;
		GameObject pickup = Instantiate<GameObject>(!isExtra ? BarrelTrap.PrefabRacing() : BarrelTrap.PrefabExtraRacing(), pos, Quaternion.identity);
		BarrelTrap script = pickup.GetComponent<BarrelTrap>();
		script.InitMultiplayer(false, id);
		script.NoFly();
		return pickup;
	}
	
	public static GameObject CreateRacingPickupCargo(Vector3 pos, int id) {
		eCargo type = eCargo.ball;
		int cnt = 123;
		// Maps 0–10 to cargo: 0–2 ball (70–99), 3–4 chainball (60–89), 5–6 crewball (50–79), 7
		// explball (20–29), 8 oil (2–5), 9 barrelTrap (2–5), 10 rum (exactly 2). Every branch
		// overwrites the initial 123.
		int rnd = MultiplayerGame.instance.ReefRand()%11;
		if (rnd == 10) {
			type = eCargo.rum;
			cnt = 2;
		} else if (rnd == 9) {
			type = eCargo.barrelTrap;
			cnt = 2 + MultiplayerGame.instance.ReefRand()%4;
		} else if (rnd == 8) {
			type = eCargo.oil;
			cnt = 2 + MultiplayerGame.instance.ReefRand()%4;
		} else if (rnd == 7) {
			type = eCargo.explball;
			cnt = 20 + MultiplayerGame.instance.ReefRand()%10;
		} else if (rnd >= 5) {
			type = eCargo.crewball;
			cnt = 50 + MultiplayerGame.instance.ReefRand()%30;
		} else if (rnd >= 3) {
			type = eCargo.chainball;
			cnt = 60 + MultiplayerGame.instance.ReefRand()%30;
		} else {
			type = eCargo.ball;
			cnt = 70 + MultiplayerGame.instance.ReefRand()%30;
		}
		GameObject pickup = Instantiate<GameObject>(CargoPickup.Prefab(), pos, Quaternion.identity);
		CargoPickup script = pickup.GetComponent<CargoPickup>();
		script.InitCargo(type,cnt);
		script.InitMultiplayer(false,id);
		return pickup;
	}
	
	public static void EndMultiMission() {
		// Drops every cache, so the getters return null until the next StartMission.
		partyShips = null;
	}
	
	/// <summary>
	/// Caches the first non-empty ShipsManager result for the party. An empty or null result is not
	/// cached, so the next call asks again.
	/// </summary>
	public static Ship[] GetPartyShips(eParty party) {
		if(partyShips == null) return null;
		if(partyShips[(int)party] != null) {
			return partyShips[(int)party].arr;
		}
		Ship[] arr = ShipsManager.GetAllShipsOfParty(party);
		if(arr == null || arr.Length == 0) return null;
		partyShips[(int)party] = new PartyShips();
		partyShips[(int)party].arr = arr;
		return partyShips[(int)party].arr;
	}
	
	/// <summary>
	/// Uses cache slot eParty.num for ships that do not belong to net players.
	/// </summary>
	public static Ship[] GetAIShips() {
		if(!createdAnyAIShip) return null;
		
		eParty party = eParty.num;
		if(partyShips == null) return null;
		if(partyShips[(int)party] != null) {
			return partyShips[(int)party].arr;
		}
		Ship[] arr = ShipsManager.GetAllNonNetPlayerShips();
		if(arr == null || arr.Length == 0) return null;
		partyShips[(int)party] = new PartyShips();
		partyShips[(int)party].arr = arr;
		return partyShips[(int)party].arr;
	}
	
	/// <summary>
	/// Uses cache slot eParty.num+1 for every ship.
	/// </summary>
	public static Ship[] GetAllShips() {
		eParty party = eParty.num+1;
		if(partyShips == null) return null;
		if(partyShips[(int)party] != null) {
			return partyShips[(int)party].arr;
		}
		Ship[] arr = ShipsManager.GetAllShips();
		if(arr == null || arr.Length == 0) return null;
		partyShips[(int)party] = new PartyShips();
		partyShips[(int)party].arr = arr;
		return partyShips[(int)party].arr;
	}
	
	public static void OnMultiplayerHostMigrated() {
		Ship[] ships = GetAIShips();
		if(ships == null) return;
		foreach(Ship ship in ships) if(ship) ship.OnMultiplayerHostMigrated();
	}
	
	/// <summary>
	/// Builds "N;p1;p2;", where N is the number of non-empty packets from ships whose
	/// IsMultiplayerClient is false. With ai false it reads the local player's party. It returns ""
	/// when nothing is written.
	/// </summary>
	public static string GetPacketPositions(bool ai) {
		Ship[] ships = null;
		if(ai) ships = PlayerMulti.GetAIShips();
		else ships = PlayerMulti.GetPartyShips(Player.party);
		if(ships == null) return "";
		string str = "";
		int count = 0;
		foreach(Ship ship in ships) {
			if(ship && !ship.IsMultiplayerClient()) {
				string packet = ship.GetPacketPosition();
				if(packet != "") {
					str = str + packet + ";";
					count++;
				}
			}
    	}
    	if(count < 1) return "";
    	return count + ";" + str;
	}
	/// <summary>
	/// Same format and filter as GetPacketPositions, but with each ship's event packet.
	/// </summary>
	public static string GetPacketEvents(bool ai) {
		Ship[] ships = null;
		if(ai) ships = PlayerMulti.GetAIShips();
		else ships = PlayerMulti.GetPartyShips(Player.party);
		if(ships == null) return "";
		string str = "";
		int count = 0;
		foreach(Ship ship in ships) {
			if(ship && !ship.IsMultiplayerClient()) {
				string packet = ship.GetPacketEvents();
				if(packet != "") {
					str = str + packet + ";";
					count++;
				}
			}
    	}
    	if(count < 1) return "";
    	return count + ";" + str;
	}
	
	/// <summary>
	/// Uses the opposite filter: only ships that report IsMultiplayerClient, taken from the
	/// all-ships cache.
	/// </summary>
	public static string GetPacketEventsForClient() {
		Ship[] ships = PlayerMulti.GetAllShips();
		if(ships == null) return "";
		string str = "";
		int count = 0;
		foreach(Ship ship in ships) {
			if(ship && ship.IsMultiplayerClient()) {
				string packet = ship.GetPacketEventsForClient();
				if(packet != "") {
					str = str + packet + ";";
					count++;
				}
			}
    	}
    	if(count < 1) return "";
    	return count + ";" + str;
	}
	
	/// <summary>
	/// For "2;5,a;7,b;", Split gives ["2","5,a","7,b",""]. Entries 1..N are then handed to the
	/// first ship whose multiplayerID matches their first field. int.Parse throws on a non-numeric
	/// count or ID.
	/// </summary>
	public static void SetPacketPosition(eParty party, int timeStamp, bool ai, string startData) {
		if(string.IsNullOrEmpty(startData)) return;
		string[] data = startData.Split(';');
		int shipsCount = int.Parse(data[0]);
		if(shipsCount < 1) return;
		Ship[] ships = null;
		if(ai) ships = PlayerMulti.GetAIShips();
		else ships = PlayerMulti.GetPartyShips(party);
		if(ships == null) return;
		
		// Bounding by data.Length keeps a count larger than the number of entries from reading
		// past the array.
		for(int s = 0; s < shipsCount && s+1 < data.Length; s++) {
			if(data[s+1] == "") continue;
			string[] str = data[s+1].Split(',');
			if(str.Length == 0) continue;
			int shipClientID = int.Parse(str[0]);
			foreach(Ship ship in ships) {
				if(ship && ship.multiplayerID == shipClientID) {
					ship.SetPacketPosition(timeStamp, str);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Same parsing as SetPacketPosition, forwarding fireOnlyRemoveAmmo to each matched ship.
	/// </summary>
	public static void SetPacketEvents(eParty party, bool ai, string startData, bool fireOnlyRemoveAmmo) {
		if(string.IsNullOrEmpty(startData)) return;
		string[] data = startData.Split(';');
		int shipsCount = int.Parse(data[0]);
		if(shipsCount < 1) return;
		Ship[] ships = null;
		if(ai) ships = PlayerMulti.GetAIShips();
		else ships = PlayerMulti.GetPartyShips(party);
		if(ships == null) return;
		
		for(int s = 0; s < shipsCount && s+1 < data.Length; s++) {
			if(data[s+1] == "") continue;
			string[] str = data[s+1].Split(',');
			if(str.Length == 0) continue;
			int shipClientID = int.Parse(str[0]);
			foreach(Ship ship in ships) {
				if(ship && ship.multiplayerID == shipClientID) {
					ship.SetPacketEvents(str, fireOnlyRemoveAmmo);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Each entry carries a party and then a ship ID. Entries with fewer than two fields, or a
	/// party outside 0..eParty.num-1, are skipped, and unknown ships are logged.
	/// </summary>
	public static void SetPacketEventsForClient(eParty fromParty, string startData) {
		if(string.IsNullOrEmpty(startData)) return;
		string[] data = startData.Split(';');
		int shipsCount = int.Parse(data[0]);
		if(shipsCount < 1) return;
		
		for(int s = 0; s < shipsCount && s+1 < data.Length; s++) {
			if(data[s+1] == "") continue;
			string[] str = data[s+1].Split(',');
			if(str.Length < 2) continue;
			int party = int.Parse(str[0]);
			if(party < 0 || party >= (int)eParty.num) continue;
			int shipClientID = int.Parse(str[1]);
			Ship ship = ShipsManager.FindMultiplayerShip((eParty)party, shipClientID);
			if(ship) ship.SetPacketEventsForClient(fromParty, str);
				else DevConsole.Log("Not found ship for client: party="+party+" id="+shipClientID);
		}
	}
}
