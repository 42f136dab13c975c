using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Random = UnityEngine.Random;

/// <summary>
/// The player's whole game: where the player is (bases 0-99, towns 100-199, sea and mission areas
/// from 200), gold and rubies, reputation, level and skills, the date, the tutorial task, the job
/// and specials, the ships and buildings of every area, the generated missions, the ships away on
/// independent missions and the conquests. The whole game is one save string, kept in PlayerPrefs
/// under "Savegame"; Init loads it once (or starts a new game on the first run) and each Save* call
/// stores it again.
/// </summary>
public static class Player
{
	/// <summary>
	/// Bases 0-99, towns 100-199, sea and mission areas from 200.
	/// </summary>
	public static int area;
	/// <summary>
	/// Day 0 is 19 III 1768 (GameDate).
	/// </summary>
	public static int day;
	/// <summary>
	/// 0 to 23; chooses the ambient of the scene.
	/// </summary>
	public static int hour;
	/// <summary>
	/// The sea charts owned.
	/// </summary>
	public static int maxMap;
	/// <summary>
	/// The highest pirate base conquered; the bases are taken in order, so every base up to it is
	/// the player's. -1 = none.
	/// </summary>
	public static int maxBaseArea = -1;
	public static bool openWorld;
	/// <summary>
	/// True while the fleet is under way on the map; the tutorial waits meanwhile.
	/// </summary>
	public static bool isSailing;
	/// <summary>
	/// Set once the game is loaded; cleared when the player goes back to the main menu, so the
	/// next game scene loads the save again.
	/// </summary>
	public static bool initialized;
	/// <summary>
	/// The tutorial task (eTask numbers) and its step.
	/// </summary>
	public static int task;
	public static int subTask;
	public static int lastPaymentDay;
	/// <summary>
	/// The nation whose letter of marque the player holds; freelancer = none.
	/// </summary>
	public static eParty homeParty = eParty.freelancer;
	/// <summary>
	/// The party the player's own ships sail under: player, or the local player's party in a
	/// multiplayer game.
	/// </summary>
	public static eParty party = eParty.player;
	public static Job job = new Job();
	/// <summary>
	/// Null until the game is loaded.
	/// </summary>
	public static Special special;
	/// <summary>
	/// The skills (eSkill numbers).
	/// </summary>
	public static Upgrade upgrade = NewUpgrade();
	/// <summary>
	/// Flags of further pirates won (flag numbers 22 and up, see ChooseFlag).
	/// </summary>
	public static Upgrade pirateFlags = NewUpgrade();
	/// <summary>
	/// Every ship and building of every area; never null.
	/// </summary>
	public static Manifest[] manifest = new Manifest[0];
	/// <summary>
	/// Set (by the map) when the fleet sails to attack a town, and while that battle lasts.
	/// </summary>
	public static bool attackTown;
	public static bool attackTownVictory;
	public static int attackTownGoldReward = 2000;
	public static bool indepMiss_AllowPremiumShips = false;
	/// <summary>
	/// Percent of the full crew a ship needs to be sent on an independent mission.
	/// </summary>
	public static int indepMiss_RequiredCrewPercent = 50;
	/// <summary>
	/// Texts (already translated) about the ships on independent missions, shown in port.
	/// </summary>
	public static List<string> independentMissionsReport = new List<string>();
	/// <summary>
	/// What the MerchantGuild's auto-merchant sold since the last report: gold, the guild's extra
	/// gold and the goods by eCargo.
	/// </summary>
	public static int infoMerchantsAutoGold;
	public static int infoMerchantsExtraAutoGold;
	public static int[] infoMerchantsAutoCargo = new int[(int)eCargo.num];
	/// <summary>
	/// Multiplayer accounts the player banned from the sessions the player hosts.
	/// </summary>
	public static uint[] netBannedPlayersIDs = new uint[0];
	/// <summary>
	/// The cloud account that owns this game (0 = none); the cloud side sets it, the save keeps it.
	/// </summary>
	public static uint cloudUserId;
	/// <summary>
	/// The fleet's grid: along z spawnspread apart (spawnspreadport in port), maxspawninrow ships a
	/// row, rows spawnspreadX apart (spawnspreadportX in port).
	/// </summary>
	public static int spawnspread = 40;
	public static int spawnspreadX = 60;
	public static int spawnspreadport = 30;
	public static int spawnspreadportX = 45;
	public static int maxspawninrow = 4;
	/// <summary>
	/// The ship of a Battleships game.
	/// </summary>
	public static int defaultShipTypeID = 601;

	const string saveKey = "Savegame";
	const string saveFormat = "1";
	/// <summary>
	/// A new game starts at sea by Maracaibo (101) with a cargo ship full of goods (tasks 1-3).
	/// </summary>
	const int newGameArea = 200;
	const int newGameHour = 10;
	const int newGameShipTypeID = 1;
	/// <summary>
	/// The tutorial starts at task 1, which moves on to sailing back to Maracaibo at once.
	/// </summary>
	const int newGameTask = 1;
	/// <summary>
	/// Area of a ship away on an independent mission: no place has it.
	/// </summary>
	const int awayArea = -1;
	const int missionRadius = 300;
	const int victoryExperience = 100;
	const int maxLevel = 50;
	const int crewPayPerSailor = 1;
	const int baseHirePrice = 10;
	const int independentMissionDays = 28;
	const int siegeChancePercent = 10;

	static EncodedInt gold = (EncodedInt)0;
	static EncodedInt rubiesBought = (EncodedInt)0;
	static EncodedInt rubiesOther = (EncodedInt)0;
	static EncodedInt skillPoints = (EncodedInt)0;
	static EncodedInt experience = (EncodedInt)0;
	/// <summary>
	/// Reputation in hundredths (0 to 100) by party, and with smugglers, ferrymen and captains.
	/// </summary>
	static int[] reputation = NewReputation();
	static int reputationSmuggler = 50;
	static int reputationFerry = 50;
	static int reputationCaptain = 50;
	static List<Mission> missions = new List<Mission>();
	static List<IndependentMissionShip> independentMissions = new List<IndependentMissionShip>();
	/// <summary>
	/// Blueprints: percent by ship type id.
	/// </summary>
	static Dictionary<int, int> shipPlans = new Dictionary<int, int>();
	/// <summary>
	/// How many treasure maps were found so far.
	/// </summary>
	static int treasureMapStep;
	static List<int> conqueredTowns = new List<int>();
	static List<int> extraBases = new List<int>();
	static List<string> inAppPurchaseLog = new List<string>();
	static int changesCounter;
	static int fairnessRating = 100;
	/// <summary>
	/// The area the fleet was last spawned in; the active ships of that area follow the player to
	/// the next one.
	/// </summary>
	static int lastArea = newGameArea;
	/// <summary>
	/// Own ships spawned in the current scene (the scene of spawnedSceneShipsManager); one that is
	/// no longer alive there has sunk.
	/// </summary>
	static List<Manifest> spawnedInScene = new List<Manifest>();
	static ShipsManager spawnedSceneShipsManager;
	/// <summary>
	/// The local fleet of a multiplayer game (not part of the player's own ships).
	/// </summary>
	static List<Manifest> multiplayerFleet = new List<Manifest>();

	static Upgrade NewUpgrade()
	{
		Upgrade u = new Upgrade();
		u.Init();
		return u;
	}

	static int[] NewReputation()
	{
		int[] r = new int[(int)eParty.num];
		for (int i = 0; i < r.Length; i++)
			r[i] = 50;
		return r;
	}

	// ---------------------------------------------------------------- start, new game

	/// <summary>
	/// Called by every game scene (SceneBuilder.Start): loads the save once, grants the pending
	/// daily reward and sets the calendar.
	/// </summary>
	public static void Init()
	{
		EnsureLoaded();
		if (!IsInMultiplayerMode())
			party = eParty.player;
		spawnedInScene.Clear();
		multiplayerFleet.Clear();
		GrantDailyReward();
		GameDate.Init();
	}

	static void EnsureLoaded()
	{
		if (initialized)
			return;
		string save = PlayerPrefs.GetString(saveKey, string.Empty);
		if (save.Length == 0 || !LoadFromSaveString(save))
		{
			if (save.Length > 0)
				Debug.LogError("Player: the saved game could not be loaded, a new game starts");
			NewGame();
			initialized = true;
			SaveGame();
		}
		initialized = true;
	}

	static void EnsureShipData()
	{
		if (!ShipData.IsReady())
			ShipData.Initiate();
	}

	/// <summary>
	/// The opening: at sea (area 200) near Maracaibo with a cargo ship full of goods and no gold,
	/// tutorial task 1, neutral reputation everywhere.
	/// </summary>
	static void NewGame()
	{
		EnsureShipData();
		area = newGameArea;
		lastArea = newGameArea;
		day = 0;
		hour = newGameHour;
		maxMap = 0;
		maxBaseArea = -1;
		openWorld = false;
		isSailing = false;
		task = newGameTask;
		subTask = 0;
		lastPaymentDay = 0;
		homeParty = eParty.freelancer;
		party = eParty.player;
		job = new Job();
		special = new Special();
		special.Set(eSpecial.gameRulesVersion, Special.currentGameRulesVersion);
		upgrade = NewUpgrade();
		pirateFlags = NewUpgrade();
		gold = (EncodedInt)0;
		rubiesBought = (EncodedInt)0;
		rubiesOther = (EncodedInt)0;
		skillPoints = (EncodedInt)0;
		experience = (EncodedInt)0;
		reputation = NewReputation();
		reputationSmuggler = 50;
		reputationFerry = 50;
		reputationCaptain = 50;
		attackTown = false;
		attackTownVictory = false;
		missions.Clear();
		independentMissions.Clear();
		independentMissionsReport.Clear();
		shipPlans.Clear();
		treasureMapStep = 0;
		conqueredTowns.Clear();
		extraBases.Clear();
		inAppPurchaseLog.Clear();
		infoMerchantsAutoGold = 0;
		infoMerchantsExtraAutoGold = 0;
		infoMerchantsAutoCargo = new int[(int)eCargo.num];
		netBannedPlayersIDs = new uint[0];
		changesCounter = 0;
		fairnessRating = GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingMaxVal");
		cloudUserId = 0;
		manifest = new Manifest[0];
		spawnedInScene.Clear();
		Manifest first = AddShip(newGameShipTypeID);
		first.activeShip = true;
		GameDate.Init();
	}

	/// <summary>
	/// The gold, skill points and repair kits of a daily reward taken in the main menu (DR1-DR3)
	/// are added to the game once; the pending values are cleared then.
	/// </summary>
	static void GrantDailyReward()
	{
		DailyReward.Load();
		if (DailyReward.rewardGold == 0 && DailyReward.rewardSkillPoint == 0 && DailyReward.rewardRepairKit == 0)
			return;
		AddGold(DailyReward.rewardGold);
		AddSkillPoints(DailyReward.rewardSkillPoint);
		special.AddRepairKit(DailyReward.rewardRepairKit);
		DailyReward.Clear();
		RaiseChangesCounter();
		SaveGame();
	}

	/// <summary>
	/// Starts the game afresh and stores it. With clearPurchases false the premium items bought,
	/// the bought rubies, the purchase log and the cloud owner stay with the new game.
	/// </summary>
	public static void ClearSavegame(bool clearPurchases)
	{
		EnsureLoaded();
		Special oldSpecial = special;
		int oldRubiesBought = rubiesBought.getValue();
		List<string> oldLog = new List<string>(inAppPurchaseLog);
		uint oldCloudUserId = cloudUserId;

		job.Clear();
		NewGame();
		SideQuestsManager.ClearAllMembers();
		if (!clearPurchases)
		{
			if (oldSpecial.HasPremiumTowns()) special.SetPremiumTowns();
			if (oldSpecial.HasPremiumHouses()) special.SetPremiumHouses();
			if (oldSpecial.HasBaseFort()) special.SetBaseFort();
			if (oldSpecial.HasRemovedAds()) special.SetRemovedAds();
			if (oldSpecial.HasPremiumCustomization()) special.SetPremiumCustomization();
			if (oldSpecial.HasPremiumGiftGiver()) special.SetPremiumGiftGiver();
			if (oldSpecial.HasPremiumClanLeader()) special.SetPremiumClanLeader();
			rubiesBought = (EncodedInt)oldRubiesBought;
			inAppPurchaseLog = oldLog;
			cloudUserId = oldCloudUserId;
		}
		initialized = true;
		SaveGame();
	}

	// ---------------------------------------------------------------- where the player is

	/// <summary>
	/// In one of the player's bases, and not fighting there (a base under siege).
	/// </summary>
	public static bool IsInBase()
	{
		return area >= 0 && area < 100 && IsOwnedBase(area) && !IsBaseUnderSiege(area);
	}

	/// <summary>
	/// In a town's port, and not attacking it.
	/// </summary>
	public static bool IsInTown()
	{
		return area >= 100 && area < 200 && !attackTown;
	}

	/// <summary>
	/// A multiplayer match is at sea, whatever place the player sailed from.
	/// </summary>
	public static bool IsInBaseOrTown()
	{
		return !MultiplayerGame.instance && (IsInBase() || IsInTown());
	}

	/// <summary>
	/// In a pirate base that is not the player's yet: the fleet fights for it.
	/// </summary>
	public static bool attackingEnemyBase
	{
		get { return area >= 0 && area < 100 && !IsOwnedBase(area); }
	}

	static bool IsOwnedBase(int a)
	{
		return a <= maxBaseArea || extraBases.Contains(a);
	}

	static bool IsBaseUnderSiege(int a)
	{
		return special != null && special.Get(eSpecial.baseUnderSiege) == a + 1;
	}

	public static bool IsInMultiplayerMode()
	{
		return MultiplayerGame.instance != null;
	}

	// ---------------------------------------------------------------- gold and rubies

	public static int GetGold()
	{
		return gold.getValue();
	}

	public static void SetGold(int val)
	{
		gold = (EncodedInt)val;
	}

	/// <summary>
	/// A negative value pays; callers check the gold first.
	/// </summary>
	public static void AddGold(int val)
	{
		gold = (EncodedInt)(gold.getValue() + val);
	}

	public static int GetRubyCount()
	{
		return rubiesBought.getValue() + rubiesOther.getValue();
	}

	/// <summary>
	/// Spends the rubies got for free first, then the bought ones.
	/// </summary>
	public static void UseRuby(int num)
	{
		int fromOther = Mathf.Min(num, rubiesOther.getValue());
		rubiesOther = (EncodedInt)(rubiesOther.getValue() - fromOther);
		rubiesBought = (EncodedInt)Mathf.Max(0, rubiesBought.getValue() - (num - fromOther));
	}

	public static void PurchaseRubies(int num)
	{
		rubiesBought = (EncodedInt)(rubiesBought.getValue() + num);
	}

	/// <summary>
	/// Rubies given back by the cloud ("rubins=" items) count as bought.
	/// </summary>
	public static void RestoreRubies(int num)
	{
		rubiesBought = (EncodedInt)(rubiesBought.getValue() + num);
	}

	public static void AddRubiesFromOtherSource(int num)
	{
		rubiesOther = (EncodedInt)(rubiesOther.getValue() + num);
	}

	public static void AddInAppPurchaseLog(string base64Info)
	{
		inAppPurchaseLog.Add(base64Info);
	}

	// ---------------------------------------------------------------- reputation

	/// <summary>
	/// 0 to 1; 0.5 is neutral.
	/// </summary>
	public static float GetReputation(eParty p)
	{
		return reputation[(int)p] / 100f;
	}

	/// <summary>
	/// In hundredths: +100 makes it full, -100 zero.
	/// </summary>
	public static void AddReputation(int val, eParty p)
	{
		reputation[(int)p] = Mathf.Clamp(reputation[(int)p] + val, 0, 100);
	}

	/// <summary>
	/// Back to neutral (the parole).
	/// </summary>
	public static void ClearReputation(eParty p)
	{
		reputation[(int)p] = 50;
	}

	/// <summary>
	/// Trading with a town raises the reputation with its owner by a hundredth per 100 gold.
	/// </summary>
	public static void AddReputationFromShopTransaction(int val)
	{
		Location loc = Map.GetLocation(area);
		if (loc && Party.IsNation(loc.party))
			AddReputation(val / 100, loc.party);
	}

	/// <summary>
	/// A noble merchant of the town's owner: its prices are a little better.
	/// </summary>
	public static bool IsNobleMerchant()
	{
		Location loc = Map.GetLocation(area);
		return loc && Party.IsNation(loc.party) && GetReputation(loc.party) > Reputation.nobleMerchant;
	}

	public static void SetHomeParty(eParty p)
	{
		homeParty = p;
	}

	public static void AddReputationSmuggler(int val)
	{
		reputationSmuggler = Mathf.Clamp(reputationSmuggler + val, 0, 100);
	}

	public static float GetReputationSmuggler()
	{
		return reputationSmuggler / 100f;
	}

	/// <summary>
	/// Smugglers pay 0.8 to 1.2 times their price by reputation (1 when neutral).
	/// </summary>
	public static float SmugglerPriceMul()
	{
		return 0.8f + 0.4f * GetReputationSmuggler();
	}

	public static float GetReputationFerry()
	{
		return reputationFerry / 100f;
	}

	/// <summary>
	/// Ferrymen charge 1.2 to 0.8 times their price by reputation (1 when neutral).
	/// </summary>
	public static float FerryPriceMul()
	{
		return 1.2f - 0.4f * GetReputationFerry();
	}

	/// <summary>
	/// +3 for a paid week, -6 for a week left unpaid.
	/// </summary>
	public static void AddReputationCaptain(int val)
	{
		reputationCaptain = Mathf.Clamp(reputationCaptain + val, 0, 100);
	}

	public static float GetReputationCaptain()
	{
		return reputationCaptain / 100f;
	}

	/// <summary>
	/// Sailors ask 1.2 to 0.8 times their pay by the captain's reputation (1 when neutral).
	/// </summary>
	public static float HireCrewMul()
	{
		return 1.2f - 0.4f * GetReputationCaptain();
	}

	/// <summary>
	/// The price of one sailor.
	/// </summary>
	public static int HirePrice()
	{
		return Mathf.RoundToInt(baseHirePrice * HireCrewMul());
	}

	// ---------------------------------------------------------------- level and skills

	/// <summary>
	/// Experience a level needs: 100 for level 2, 300 for 3, 600 for 4 ...
	/// </summary>
	static int LevelExperience(int level)
	{
		return 100 * (level - 1) * level / 2;
	}

	public static int GetLevel()
	{
		int level = 1;
		while (level < maxLevel && experience.getValue() >= LevelExperience(level + 1))
			level++;
		return level;
	}

	/// <summary>
	/// Each level reached gives a skill point.
	/// </summary>
	static void AddExperience(int val)
	{
		int before = GetLevel();
		experience = (EncodedInt)(experience.getValue() + val);
		int after = GetLevel();
		if (after > before)
			AddSkillPoints(after - before);
	}

	public static int GetSkillPoints()
	{
		return skillPoints.getValue();
	}

	public static void AddSkillPoints(int num)
	{
		skillPoints = (EncodedInt)(skillPoints.getValue() + num);
	}

	// ---------------------------------------------------------------- days, crew

	/// <summary>
	/// Moves the date (the calendar follows); the ships on independent missions earn and come back,
	/// and a new week may bring a siege to one of the bases.
	/// </summary>
	public static void AddDays(int num)
	{
		int week = day / 7;
		day += num;
		GameDate.Init();
		ProcessIndependentMissions();
		if (day / 7 > week)
			CheckBaseSiege();
	}

	/// <summary>
	/// The week's pay of the crews of all the player's ships (away ones are paid by their mission).
	/// </summary>
	public static int GetCrewPayment()
	{
		int pay = 0;
		foreach (Manifest m in manifest)
			if (m.IsShip() && m.area != awayArea)
				pay += m.GetCrew() * crewPayPerSailor;
		return pay;
	}

	/// <summary>
	/// Unpaid crews: a tenth of each crew here (at least one sailor) leaves. Returns how many.
	/// </summary>
	public static int Deserters()
	{
		int num = 0;
		foreach (Manifest m in ShipsHere())
		{
			int crew = m.GetCrew();
			if (crew <= 0)
				continue;
			int lost = Mathf.Max(1, crew / 10);
			m.SetCrew(crew - lost);
			m.CheckCrew();
			num += lost;
		}
		return num;
	}

	public static void WeeklyMaintanence()
	{
		foreach (Manifest m in manifest)
			if (m.IsShip())
				m.Maintanence();
	}

	// ---------------------------------------------------------------- flags, treasure, conquests

	/// <summary>
	/// 0 = the own flag, else a pirate party's flag (22 and up).
	/// </summary>
	public static void SetMyFlag(int flag)
	{
		special.Set(eSpecial.flag, flag);
		RaiseChangesCounter();
	}

	public static int GetMyFlag()
	{
		return special == null ? 0 : special.Get(eSpecial.flag);
	}

	/// <summary>
	/// A treasure map is held (one at a time).
	/// </summary>
	public static bool HaveTreasureMap()
	{
		return special != null && special.Get(eSpecial.treasureMap) > 0;
	}

	/// <summary>
	/// The next treasure map of the series is found and held.
	/// </summary>
	public static void FoundNextTreasureMap()
	{
		treasureMapStep++;
		special.Set(eSpecial.treasureMap, treasureMapStep);
		RaiseChangesCounter();
	}

	/// <summary>
	/// A quest gives treasure map number step of the series.
	/// </summary>
	public static void FoundNextTreasureMap_FromQuestReward(int step)
	{
		treasureMapStep = Mathf.Max(treasureMapStep, step);
		special.Set(eSpecial.treasureMap, step);
		RaiseChangesCounter();
	}

	public static bool IsConqueredTown(int a)
	{
		return conqueredTowns.Contains(a);
	}

	public static void RemoveTown(int a)
	{
		conqueredTowns.Remove(a);
	}

	/// <summary>
	/// A quest makes a base the player's beside the conquered ones. Chosen on the map, the choice
	/// comes after the quest's save, so it is saved at once.
	/// </summary>
	public static void AddExtraBaseReward(int a, bool fromMapChoice)
	{
		if (!IsOwnedBase(a))
			extraBases.Add(a);
		RaiseChangesCounter();
		if (fromMapChoice)
			SaveImmediatelyAfterImportantChange();
	}

	/// <summary>
	/// A fleet here that can attack a town: a ship with a mortar (upgrade 24), with activeOnly one
	/// that sails (not anchored).
	/// </summary>
	public static bool HaveFleetToAttackTown(bool activeOnly)
	{
		foreach (Manifest m in ShipsHere())
			if (m.upgrade.Has((int)eUpgrade.mortar1) && (!activeOnly || m.activeShip))
				return true;
		return false;
	}

	public static void AddShipPlans(int typeID, int percent)
	{
		int have;
		shipPlans.TryGetValue(typeID, out have);
		shipPlans[typeID] = Mathf.Min(100, have + percent);
		RaiseChangesCounter();
	}

	/// <summary>
	/// Blueprints given back by the cloud: at least percent of that type.
	/// </summary>
	public static void RestoreShipPlans(int typeID, int percent)
	{
		int have;
		shipPlans.TryGetValue(typeID, out have);
		shipPlans[typeID] = Mathf.Max(have, Mathf.Min(100, percent));
		RaiseChangesCounter();
	}

	// ---------------------------------------------------------------- ships and buildings

	/// <summary>
	/// The player's ships in this area.
	/// </summary>
	static List<Manifest> ShipsHere()
	{
		List<Manifest> list = new List<Manifest>();
		foreach (Manifest m in manifest)
			if (m.IsShip() && m.area == area)
				list.Add(m);
		return list;
	}

	public static void AddManifest(Manifest m)
	{
		Manifest[] a = new Manifest[manifest.Length + 1];
		manifest.CopyTo(a, 0);
		a[manifest.Length] = m;
		manifest = a;
	}

	public static void RemoveManifest(Manifest m)
	{
		List<Manifest> list = new List<Manifest>(manifest);
		list.Remove(m);
		manifest = list.ToArray();
	}

	/// <summary>
	/// A new ship of the type in this area, anchored, not spawned yet.
	/// </summary>
	public static Manifest AddShip(int typeID)
	{
		EnsureShipData();
		Manifest m = new Manifest();
		m.Init(eManifest.ship, typeID);
		AddManifest(m);
		return m;
	}

	/// <summary>
	/// The ship leaves the player (and the scene, when spawned).
	/// </summary>
	public static void RemoveShip(Manifest m)
	{
		RemoveManifest(m);
		spawnedInScene.Remove(m);
		RemoveSpawnedShip(m);
	}

	static void RemoveSpawnedShip(Manifest m)
	{
		if (!m.ship)
			return;
		Ship s = m.ship;
		m.ship = null;
		ShipsManager.Remove(s);
		UnityEngine.Object.Destroy(s.gameObject);
	}

	/// <summary>
	/// A ship bought (or won) joins the player here; in a game scene it is spawned beside the
	/// fleet at once.
	/// </summary>
	public static void CreateBoughtShip(Manifest m)
	{
		m.area = area;
		AddManifest(m);
		if (ShipControl.HasShips())
			SpawnNewShip(m, false);
	}

	public static void CreateBoughtShip(int typeID, string purchaseInfo)
	{
		EnsureShipData();
		Manifest m = new Manifest();
		m.Init(eManifest.ship, typeID);
		m.inAppPurchaseInfo = purchaseInfo;
		CreateBoughtShip(m);
	}

	/// <summary>
	/// A ship another player gave; it gets a uid of its own, so it cannot share one with a ship of
	/// the player's.
	/// </summary>
	public static void CreateGiftShip(Manifest m)
	{
		bool taken = true;
		while (taken)
		{
			taken = false;
			foreach (Manifest o in manifest)
				if (o.IsShip() && o.uid == m.uid)
				{
					taken = true;
					m.uid = (int)(100000 + (Time.time + Random.Range(0f, 1f)) * 10000);
					break;
				}
		}
		CreateBoughtShip(m);
	}

	/// <summary>
	/// Spawns the manifest's ship beside the current ship (or in the fleet's grid) as the player's;
	/// with select it becomes the current ship.
	/// </summary>
	public static void SpawnNewShip(Manifest m, bool select)
	{
		Ship current = ShipControl.GetShip();
		Vector3 pos;
		float heading = 0;
		if (current)
		{
			pos = current.transform.position + current.transform.right * (IsInBaseOrTown() ? spawnspreadportX : spawnspreadX);
			heading = current.transform.eulerAngles.y;
		}
		else
			pos = FleetPosition(GetSpawnedShipsInThisArea().Length);
		m.SpawnShip(pos, heading);
		m.ship.SetParty(party);
		m.ship.gameObject.SendMessage("SetBehaviour", m.aiType);
		AddSpawned(m);
		if (ShipControl.HasShips())
		{
			ShipControl.AddShip(m.ship);
			if (select)
				ShipControl.SelectShip(m.ship);
		}
	}

	/// <summary>
	/// Place i of the fleet's grid around the origin (see spawnspread).
	/// </summary>
	static Vector3 FleetPosition(int i)
	{
		int spacing = IsInBaseOrTown() ? spawnspreadport : spawnspread;
		int spacingX = IsInBaseOrTown() ? spawnspreadportX : spawnspreadX;
		return new Vector3((i / maxspawninrow) * spacingX, 0, (i % maxspawninrow) * spacing);
	}

	static void AddSpawned(Manifest m)
	{
		if (spawnedSceneShipsManager != ShipsManager.inst)
			spawnedInScene.Clear();
		spawnedSceneShipsManager = ShipsManager.inst;
		spawnedInScene.Add(m);
	}

	/// <summary>
	/// An own ship spawned in this scene that is no longer alive has sunk: it leaves the player.
	/// </summary>
	static void DropSunkShips()
	{
		// Another scene (its own ShipsManager) means the ships were unloaded, not sunk.
		if (!spawnedSceneShipsManager || spawnedSceneShipsManager != ShipsManager.inst)
		{
			spawnedInScene.Clear();
			return;
		}
		for (int i = spawnedInScene.Count - 1; i >= 0; i--)
		{
			Manifest m = spawnedInScene[i];
			if (m.ship && m.ship.IsAlive())
				continue;
			spawnedInScene.RemoveAt(i);
			RemoveManifest(m);
		}
	}

	/// <summary>
	/// The player's ships afloat in this area (in a multiplayer game the local player's fleet).
	/// </summary>
	public static Ship[] GetSpawnedShipsInThisArea()
	{
		List<Ship> ships = new List<Ship>();
		if (IsInMultiplayerMode())
		{
			foreach (Manifest m in multiplayerFleet)
				if (m.ship && m.ship.IsAlive())
					ships.Add(m.ship);
			return ships.ToArray();
		}
		DropSunkShips();
		foreach (Manifest m in ShipsHere())
			if (m.ship)
				ships.Add(m.ship);
		return ships.ToArray();
	}

	public static int GetNumberOfCreatedShipsInThisArea()
	{
		return GetSpawnedShipsInThisArea().Length;
	}

	/// <summary>
	/// The player's ship here after m (the first after the last), among those the filter accepts
	/// (all when it is null); m itself when there is no other.
	/// </summary>
	public static Manifest GetNextManifestInThisBase(Manifest m, Predicate<Manifest> filter)
	{
		return StepManifestInThisBase(m, filter, 1);
	}

	public static Manifest GetPrevManifestInThisBase(Manifest m, Predicate<Manifest> filter)
	{
		return StepManifestInThisBase(m, filter, -1);
	}

	static Manifest StepManifestInThisBase(Manifest m, Predicate<Manifest> filter, int step)
	{
		List<Manifest> list = ShipsHere();
		int n = list.Count;
		int i = list.IndexOf(m);
		for (int k = 1; k < n; k++)
		{
			Manifest o = list[((i + step * k) % n + n) % n];
			if (o != m && (filter == null || filter(o)))
				return o;
		}
		return m;
	}

	public static int CountShipOfType(eShipType type)
	{
		int num = 0;
		foreach (Manifest m in manifest)
			if (m.IsShip() && ShipData.Get(m.typeID).type == type)
				num++;
		return num;
	}

	/// <summary>
	/// The good in the holds of the ships here.
	/// </summary>
	public static int CountCargoInAllShips(eCargo cargo)
	{
		int num = 0;
		foreach (Manifest m in ShipsHere())
			num += m.hold.GetCount(cargo);
		return num;
	}

	/// <summary>
	/// Takes amount of the good out of the holds of the ships here.
	/// </summary>
	public static void ClearCargoInAllShips(eCargo cargo, int amount)
	{
		foreach (Manifest m in ShipsHere())
		{
			if (amount <= 0)
				break;
			int take = Mathf.Min(amount, m.hold.GetCount(cargo));
			m.hold.Add(cargo, -take);
			amount -= take;
		}
	}

	/// <summary>
	/// The buildings of this base by eBuilding (null = not built).
	/// </summary>
	public static Manifest[] GetBuildingsInThisBase()
	{
		Manifest[] b = new Manifest[(int)eBuilding.num];
		foreach (Manifest m in manifest)
			if (m.type == eManifest.building && m.area == area && m.typeID >= 0 && m.typeID < b.Length)
				b[m.typeID] = m;
		return b;
	}

	public static Manifest GetBuildingManifestInThisBase(eBuilding type)
	{
		return GetBuildingsInThisBase()[(int)type];
	}

	public static Manifest GetShipyardManifestInThisBase()
	{
		return GetBuildingManifestInThisBase(eBuilding.Shipyard);
	}

	public static Manifest GetShopManifestInThisBase()
	{
		return GetBuildingManifestInThisBase(eBuilding.Shop);
	}

	public static Manifest GetMerchantGuildManifestInThisBase()
	{
		return GetBuildingManifestInThisBase(eBuilding.MerchantGuild);
	}

	/// <summary>
	/// Collects what the buildings of this base produced in the weeks that are over.
	/// </summary>
	public static void ProcessBuildings()
	{
		foreach (Manifest m in GetBuildingsInThisBase())
			if (m != null)
				BData.Process(m);
	}

	/// <summary>
	/// Without its MerchantGuild the base's auto-merchant has nothing more to report.
	/// </summary>
	public static void OnDemolishedBuilding(eBuilding type)
	{
		if (type != eBuilding.MerchantGuild)
			return;
		infoMerchantsAutoGold = 0;
		infoMerchantsExtraAutoGold = 0;
		infoMerchantsAutoCargo = new int[(int)eCargo.num];
	}

	public static int GetFortLevel()
	{
		Manifest m = GetBuildingManifestInThisBase(eBuilding.Fort);
		return m == null ? 0 : m.b_level;
	}

	public static int GetLighthouseLevel()
	{
		Manifest m = GetBuildingManifestInThisBase(eBuilding.Lighthouse);
		return m == null ? 0 : m.b_level;
	}

	// ---------------------------------------------------------------- missions

	/// <summary>
	/// A mission of the type at a free mission area around here; null when there is none.
	/// </summary>
	public static Mission GenerateMission(eMission type)
	{
		int[] areas = Map.GetFreeMissionLocationAround(area, missionRadius);
		if (areas == null)
			return null;
		Mission m = new Mission();
		m.type = type;
		m.area = areas[Random.Range(0, areas.Length)];
		m.startArea = area;
		m.day = day;
		FillMission(m);
		missions.Add(m);
		return m;
	}

	/// <summary>
	/// The tutorial's second mission: cargo to take near Maracaibo.
	/// </summary>
	public static void GenerateSecondMission()
	{
		GenerateMission(eMission.cargo);
	}

	/// <summary>
	/// The side quest's mission lies in area (one at a time).
	/// </summary>
	public static void GenerateSideQuestMission(int a)
	{
		Mission m = FindMission(a, true);
		if (m == null)
		{
			foreach (Mission o in missions)
				if (o.type == eMission.sideQuest)
					m = o;
		}
		if (m == null)
		{
			m = new Mission();
			m.type = eMission.sideQuest;
			m.party = eParty.none;
			m.startArea = area;
			m.day = day;
			missions.Add(m);
		}
		m.area = a;
	}

	/// <summary>
	/// The missions waiting, side quest missions not counted.
	/// </summary>
	public static int GetMissionsNum()
	{
		int num = 0;
		foreach (Mission m in missions)
			if (m.type != eMission.sideQuest)
				num++;
		return num;
	}

	/// <summary>
	/// A generated mission lies in this area.
	/// </summary>
	public static bool IsGeneratedMission()
	{
		return HasMissionInArea(area);
	}

	public static bool HasMissionInArea(int a)
	{
		return FindMission(a, true) != null;
	}

	static Mission FindMission(int a, bool withSideQuest)
	{
		foreach (Mission m in missions)
			if (m.area == a && (withSideQuest || m.type != eMission.sideQuest))
				return m;
		return null;
	}

	/// <summary>
	/// Whose ships and which: merchants of a nation to take (cargo, intercept, taxShip, slaveShip),
	/// a convoy with its escort, pirates to fight (fight, killPirates, helpMerchant). The smuggler
	/// brings his own ship.
	/// </summary>
	static void FillMission(Mission m)
	{
		List<int> ships = new List<int>();
		switch (m.type)
		{
		case eMission.cargo:
		case eMission.taxShip:
		case eMission.slaveShip:
			m.party = Party.GetRandomParty();
			ships.Add(ShipData.GetCivilShip(maxMap));
			break;
		case eMission.intercept:
			m.party = Party.GetRandomParty();
			for (int i = Random.Range(1, 3); i > 0; i--)
				ships.Add(ShipData.GetCivilShip(maxMap));
			break;
		case eMission.convoy:
			m.party = Party.GetRandomParty();
			ships.Add(ShipData.GetCivilShip(maxMap));
			ships.Add(ShipData.GetCivilShip(maxMap));
			ships.Add(ShipData.GetMilitaryShip(maxMap));
			break;
		case eMission.smuggler:
			m.party = eParty.smugglers;
			break;
		case eMission.fight:
		case eMission.killPirates:
		case eMission.helpMerchant:
			m.party = AlivePirate();
			for (int i = 0; i < (m.type == eMission.fight ? 1 : 2); i++)
				ships.Add(ShipData.GetPirateShip(maxMap, i));
			break;
		default:
			m.party = Party.GetRandomParty();
			ships.Add(ShipData.GetMilitaryShip(maxMap));
			break;
		}
		m.ships = ships.ToArray();
		m.reward = 100 * (1 + maxMap) + 50 * ships.Count;
	}

	/// <summary>
	/// One of the seven pirates still alive (by area), else a pirate of the later ones.
	/// </summary>
	static eParty AlivePirate()
	{
		for (int i = 0; i < 7; i++)
		{
			eParty p = eParty.pirate1 + (area + i) % 7;
			if (Party.IsPirateAlive(p))
				return p;
		}
		return eParty.p8;
	}

	/// <summary>
	/// The next wave of the side quest's enemies comes at the player.
	/// </summary>
	public static void StartMissionWave(int wave)
	{
		int[] ships = SideQuestsManager.ActiveQuestJob_GetMissionEnemyShips(wave);
		eParty enemy = SideQuestsManager.ActiveQuestJob_GetMissionEnemyParty();
		eAI ai = SideQuestsManager.ActiveQuestJob_GetMissionEnemyAIBehaviour();
		for (int i = 0; i < ships.Length; i++)
			SpawnEnemy(ships[i], enemy, ai, i);
	}

	/// <summary>
	/// A ship of the party some 300 ahead of the fleet, the i-th of its line, facing it.
	/// </summary>
	static Ship SpawnEnemy(int typeID, eParty p, eAI ai, int i)
	{
		Ship current = ShipControl.GetShip();
		Vector3 center = current ? current.transform.position : Vector3.zero;
		Vector3 pos = center + new Vector3((i - 1) * spawnspreadX, 0, 300);
		Manifest m = new Manifest();
		m.Init(eManifest.ship, typeID);
		m.SpawnShip(pos, 180);
		m.ship.SetParty(p);
		m.ship.gameObject.SendMessage("SetBehaviour", ai);
		if (ShipData.IsMilitary(typeID) && Party.IsNation(p))
			m.ship.SetColor(Mission.GetMilitaryColor(p));
		return m.ship;
	}

	static void AddMissionScript<T>() where T : MonoBehaviour
	{
		new GameObject("Mission").AddComponent<T>();
	}

	// ---------------------------------------------------------------- starting a scene

	/// <summary>
	/// First step of a game scene: the fleet arrives (its sailing ships follow the player from the
	/// area before) and the player's ships here are spawned.
	/// </summary>
	public static void StartMission1()
	{
		if (area != lastArea)
			Arrive();
		// The open world is built around the town here, if this is one.
		OpenWorldGenerator.townLocation = null;
		if (openWorld)
		{
			Location town = Map.GetLocation(area);
			if (town && town.type == eLoc.town)
				OpenWorldGenerator.townLocation = town;
			OpenWorld.Initialize();
		}
		List<Manifest> here = ShipsHere();
		for (int i = 0; i < here.Count; i++)
		{
			Manifest m = here[i];
			if (m.ship)
				continue;
			m.SpawnShip(FleetPosition(i), 0);
			m.ship.SetParty(party);
			AddSpawned(m);
		}
	}

	/// <summary>
	/// The sailing ships of the area left come along; a mission left behind is over; an attack on
	/// a town ends outside towns.
	/// </summary>
	static void Arrive()
	{
		foreach (Manifest m in manifest)
			if (m.IsShip() && m.area == lastArea && m.activeShip)
				m.area = area;
		missions.RemoveAll(m => m.area == lastArea && m.type != eMission.sideQuest);
		if (area < 100 || area >= 200)
			attackTown = false;
		lastArea = area;
	}

	/// <summary>
	/// Second step, once the fleet is in the water: in port the towns task is met and the game is
	/// saved; elsewhere what waits here starts: the attack on a town, the fight for a pirate base, a
	/// siege of a base, the side quest's mission (or escort) or a generated mission.
	/// </summary>
	public static void StartMission2()
	{
		if (IsInBaseOrTown())
		{
			if (IsInTown())
				TaskManager.SolveTownsTask();
			SaveGame();
			return;
		}
		Party.ResetFriends();
		if (attackTown && area >= 100 && area < 200)
		{
			AddMissionScript<Mission_ProtectTown>();
			return;
		}
		if (attackingEnemyBase)
		{
			eParty pirate = AlivePirate();
			for (int i = 0; i < 1 + Mathf.Min(area, 3); i++)
				SpawnEnemy(ShipData.GetPirateShip(maxMap, i), pirate, eAI.attack, i);
			return;
		}
		if (area >= 0 && area < 100 && IsBaseUnderSiege(area))
		{
			eParty nation = Party.GetRandomParty();
			for (int i = 0; i < 2; i++)
				SpawnEnemy(ShipData.GetMilitaryShip(maxMap), nation, eAI.attack, i);
			AddMissionScript<Mission_Siege>();
			return;
		}
		// The side quest's fight: in the job's area for the mission quests, anywhere at sea while a
		// ship is escorted to the target town.
		if (job.GetJobType() == eJob.sideQuest && (job.GetArea() == area && SideQuestsManager.ActiveQuestJob_IsOnMission() && !SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure() || area >= 200 && SideQuestsManager.ActiveQuestJob_QuestType() == eQuestMissionType.escortShip))
		{
			StartMissionWave(0);
			AddMissionScript<Mission_SideQuest>();
			return;
		}
		Mission mission = FindMission(area, false);
		if (mission == null)
			return;
		if (mission.type == eMission.smuggler)
		{
			AddMissionScript<Mission_Smuggler>();
			return;
		}
		if (mission.type == eMission.helpMerchant && Party.IsNation(homeParty))
		{
			Party.SetFriend(party, homeParty);
			SpawnEnemy(ShipData.GetCivilShip(maxMap), homeParty, eAI.stay, -1).transform.position += new Vector3(0, 0, -150);
		}
		for (int i = 0; i < mission.ships.Length; i++)
			SpawnEnemy(mission.ships[i], mission.party, ShipData.IsMilitary(mission.ships[i]) || Party.IsPirate(mission.party) ? eAI.attack : eAI.escape, i);
		if (mission.type == eMission.slaveShip)
			AddMissionScript<Mission_SlaveShip>();
	}

	/// <summary>
	/// First step of a multiplayer game scene: the local player's selected ships (the default ship
	/// in Battleships) are spawned at the start marker of the player's party.
	/// </summary>
	public static void StartMissionMulti1()
	{
		multiplayerFleet.Clear();
		MultiplayerPlayer me = null;
		foreach (MultiplayerPlayer p in MultiplayerGame.instance.GetPlayers())
			if (p.networkNum == MultiplayerGame.instance.LocalPlayerNum())
				me = p;
		if (me == null)
			return;
		party = me.party;
		eMultiGameType gameType = MultiplayerGame.instance.GetGameConfig().gameType;

		Vector3 pos = Vector3.zero;
		float heading = 30;
		foreach (GameObject start in GameObject.FindGameObjectsWithTag("Start_netPlayer"))
			if (start.name == "Start_" + Enum.GetName(typeof(eParty), party))
			{
				pos = start.transform.position;
				if (gameType == eMultiGameType.eMultiGameTypeRacing && start.transform.parent)
					heading = start.transform.parent.eulerAngles.y + 90;
				break;
			}
		pos.y = 0;

		int count = gameType == eMultiGameType.eMultiGameTypeBattleships ? 1 : me.selectedShips.Count;
		int n = 0;
		for (int s = 0; s < count; s++)
		{
			Manifest m = new Manifest();
			if (gameType == eMultiGameType.eMultiGameTypeBattleships)
				m.Init(eManifest.ship, defaultShipTypeID);
			else
				m.LoadFromString(me.selectedShips[s].save);
			if (m.type != eManifest.ship)
				continue;
			m.multiplayerID = n + 1;
			if (gameType == eMultiGameType.eMultiGameTypeRacing)
				m.hold.Clear();
			m.SpawnShip(pos + new Vector3((n / maxspawninrow) * spawnspreadX, 0, (n % maxspawninrow) * spawnspread), heading);
			m.ship.InitMultiplayer(false, false);
			m.ship.SetParty(party);
			multiplayerFleet.Add(m);
			n++;
		}
	}

	/// <summary>
	/// Second step: the multiplayer mission starts (Mission_Multiplayer, which brings the other
	/// players' fleets, the reefs, pickups and computer ships through PlayerMulti.StartMission).
	/// </summary>
	public static void StartMissionMulti2()
	{
		if (!Mission_Multiplayer.instance)
			AddMissionScript<Mission_Multiplayer>();
	}

	// ---------------------------------------------------------------- victory

	/// <summary>
	/// Rewards a won fight: a town attacked is conquered (attackTownGoldReward; it also ends a side
	/// quest to attack it), a pirate base is taken, a generated mission pays its gold and is over. Each gives experience; the tutorial's
	/// cargo mission moves the tutorial on. False when nothing here was won (no victory screen).
	/// </summary>
	public static bool Victory()
	{
		int reward;
		if (attackTown && attackTownVictory && area >= 100 && area < 200)
		{
			reward = attackTownGoldReward;
			if (!conqueredTowns.Contains(area))
				conqueredTowns.Add(area);
			Location loc = Map.GetLocation(area);
			if (loc)
				loc.ChangeTownParty(eParty.player);
			attackTown = false;
			attackTownVictory = false;
			if (SideQuestsManager.ActiveQuestJob_IsMissionAttackTown(area))
				SideQuestsManager.ActiveQuestJob_OnVictory();
		}
		else if (attackingEnemyBase)
		{
			// The bases are taken in order; one taken out of turn is kept as an extra base.
			reward = 0;
			if (area == maxBaseArea + 1)
				maxBaseArea = area;
			else
				extraBases.Add(area);
		}
		else
		{
			Mission m = FindMission(area, false);
			if (m == null)
				return false;
			reward = m.reward;
			missions.Remove(m);
		}
		AddGold(reward);
		AddExperience(victoryExperience);
		if (task == (int)eTask.recoverCargo2)
			TaskManager.NextTask();
		RaiseChangesCounter();
		return true;
	}

	/// <summary>
	/// The siege of this base is lifted.
	/// </summary>
	public static void VictorySiege()
	{
		special.Set(eSpecial.baseUnderSiege, 0);
		AddExperience(victoryExperience);
		RaiseChangesCounter();
	}

	/// <summary>
	/// On a new week, unless side quests stopped it, one base of a player past the first conquests
	/// may come under siege (not the one the player is in).
	/// </summary>
	static void CheckBaseSiege()
	{
		if (special.Get(eSpecial.baseUnderSiege) != 0 || SideQuestsManager.IsDisabledBaseSiege() || task < (int)eTask.base1)
			return;
		List<int> bases = new List<int>();
		for (int a = 0; a <= maxBaseArea && a < 100; a++)
			if (a != area)
				bases.Add(a);
		foreach (int a in extraBases)
			if (a != area && !bases.Contains(a))
				bases.Add(a);
		if (bases.Count == 0 || Random.Range(0, 100) >= siegeChancePercent)
			return;
		special.Set(eSpecial.baseUnderSiege, bases[Random.Range(0, bases.Count)] + 1);
	}

	// ---------------------------------------------------------------- independent missions

	/// <summary>
	/// The ship sails away on its own for four weeks: it leaves the scene and earns each week until
	/// it comes back to this base.
	/// </summary>
	public static void SendShipToIndependentMission(Ship ship, eIndependentMissionType type)
	{
		Manifest m = ship.manifest;
		IndependentMissionShip r = new IndependentMissionShip();
		r.shipUID = m.uid;
		r.missionType = type;
		r.startDay = day;
		r.lastEarningsDay = day;
		r.nextEarningsDay = day + 7;
		r.returnDay = day + independentMissionDays;
		r.returnToArea = m.area;
		r.totalEarningsGold = 0;
		independentMissions.Add(r);
		m.area = awayArea;
		m.activeShip = false;
		spawnedInScene.Remove(m);
		RemoveSpawnedShip(m);
		RaiseChangesCounter();
		SaveImmediatelyAfterImportantChange();
	}

	/// <summary>
	/// A week's earnings of the ship on the mission: the least (max false) or the most. Trade earns
	/// by the hold, safe trade surely and risky trade maybe twice as much; piracy earns by the guns.
	/// </summary>
	public static int GetIndependentMissionEarningsWeekly(Manifest m, eIndependentMissionType type, bool max)
	{
		int cargo = ShipData.GetCargoSize(m);
		switch (type)
		{
		case eIndependentMissionType.safeTrade:
			return max ? cargo / 20 : cargo / 40;
		case eIndependentMissionType.riskyTrade:
			return max ? cargo / 10 : 0;
		default:
			return max ? m.GetTotalGunsCount() * 25 : 0;
		}
	}

	/// <summary>
	/// Percent a week of losing the ship: none on safe trade.
	/// </summary>
	static int IndependentMissionLossPercent(eIndependentMissionType type)
	{
		return type == eIndependentMissionType.safeTrade ? 0 : (type == eIndependentMissionType.riskyTrade ? 5 : 10);
	}

	/// <summary>
	/// Each week that is over pays its earnings (or loses the ship); at its return day the ship
	/// comes back to its base (the first base when that is no longer the player's). Every change
	/// is told in port (independentMissionsReport).
	/// </summary>
	static void ProcessIndependentMissions()
	{
		for (int i = independentMissions.Count - 1; i >= 0; i--)
		{
			IndependentMissionShip r = independentMissions[i];
			Manifest m = FindShipByUid(r.shipUID);
			if (m == null)
			{
				independentMissions.RemoveAt(i);
				continue;
			}
			int earned = 0;
			bool lost = false;
			while (r.nextEarningsDay <= day && r.nextEarningsDay <= r.returnDay)
			{
				if (Random.Range(0, 100) < IndependentMissionLossPercent(r.missionType))
				{
					lost = true;
					break;
				}
				int gain = Random.Range(GetIndependentMissionEarningsWeekly(m, r.missionType, false), GetIndependentMissionEarningsWeekly(m, r.missionType, true) + 1);
				earned += gain;
				r.totalEarningsGold += gain;
				r.lastEarningsDay = r.nextEarningsDay;
				r.nextEarningsDay += 7;
			}
			if (earned > 0)
			{
				AddGold(earned);
				independentMissionsReport.Add(Trl.GetFormat("tIndependentMissionEarnings", m.myName, earned.ToString()));
			}
			if (lost)
			{
				RemoveManifest(m);
				independentMissions.RemoveAt(i);
				independentMissionsReport.Add(Trl.GetFormat("tIndependentMissionShipLost", m.myName));
			}
			else if (day >= r.returnDay)
			{
				m.area = IndependentMissionReturnArea(r.returnToArea);
				independentMissions.RemoveAt(i);
				independentMissionsReport.Add(Trl.GetFormat("tIndependentMissionShipReturned", m.myName, r.totalEarningsGold.ToString(), Map.GetLocationName(m.area)));
			}
		}
	}

	static int IndependentMissionReturnArea(int a)
	{
		if (a >= 0 && a < 100 && IsOwnedBase(a))
			return a;
		if (maxBaseArea >= 0)
			return 0;
		if (extraBases.Count > 0)
			return extraBases[0];
		return a;
	}

	static Manifest FindShipByUid(int uid)
	{
		foreach (Manifest m in manifest)
			if (m.IsShip() && m.uid == uid)
				return m;
		return null;
	}

	// ---------------------------------------------------------------- multiplayer

	/// <summary>
	/// The player owns a ship whose tier lies from minTier to maxTier.
	/// </summary>
	public static bool HaveShipsManifestsAvailableForMultiplayerMatchingTier(int minTier, int maxTier)
	{
		foreach (Manifest m in manifest)
		{
			if (!m.IsShip())
				continue;
			int tier = ShipData.GetTierFromTypeID(m.typeID);
			if (tier >= minTier && tier <= maxTier)
				return true;
		}
		return false;
	}

	public static bool IsLowLevelMultiplayerFairnessRating()
	{
		return fairnessRating < GameConfig.GetConfigValueAsInt("MultiplayerFairnessRatingLowLimit");
	}

	/// <summary>
	/// The list is kept with the game, so it is saved at once.
	/// </summary>
	public static void AddNetBannedPlayerID(uint accountUID, string name)
	{
		if (Array.IndexOf(netBannedPlayersIDs, accountUID) >= 0)
			return;
		uint[] a = new uint[netBannedPlayersIDs.Length + 1];
		netBannedPlayersIDs.CopyTo(a, 0);
		a[netBannedPlayersIDs.Length] = accountUID;
		netBannedPlayersIDs = a;
		SaveGame();
	}

	public static void ClearNetBannedPlayersIDs(bool save)
	{
		netBannedPlayersIDs = new uint[0];
		if (save)
			SaveGame();
	}

	/// <summary>
	/// A purchase in the multiplayer menus changes the game outside any game scene: it is saved at
	/// once.
	/// </summary>
	public static void AfterTransationInMultiplayerShop()
	{
		SaveGame();
	}

	// ---------------------------------------------------------------- saving

	/// <summary>
	/// Counts the changes the player paid for; the cloud compares saves by it.
	/// </summary>
	public static void RaiseChangesCounter()
	{
		changesCounter++;
	}

	public static void SaveImmediatelyAfterImportantChange()
	{
		SaveGame();
	}

	public static void SaveAfterReward()
	{
		SaveGame();
	}

	public static void SaveAfterSolvedQuest()
	{
		SaveGame();
	}

	public static void SaveOnExitToMainMenu()
	{
		SaveGame();
	}

	/// <summary>
	/// Stores the whole game in PlayerPrefs ("Savegame").
	/// </summary>
	public static void SaveGame()
	{
		PlayerPrefs.SetString(saveKey, GetSaveString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The whole game as one string of "key=value" entries separated by ';' (Manifest keeps ';'
	/// out of ship names; free texts are base64). A key that repeats (m: a ship or building,
	/// mission, indep, report) holds one entry each time.
	/// </summary>
	public static string GetSaveString()
	{
		EnsureLoaded();
		DropSunkShips();
		StringBuilder sb = new StringBuilder();
		Put(sb, "save", saveFormat);
		Put(sb, "changes", changesCounter.ToString());
		Put(sb, "cloudUser", cloudUserId.ToString());
		Put(sb, "day", day.ToString());
		Put(sb, "hour", hour.ToString());
		Put(sb, "area", area.ToString());
		Put(sb, "lastArea", lastArea.ToString());
		Put(sb, "openWorld", openWorld ? "1" : "0");
		Put(sb, "task", task.ToString());
		Put(sb, "subTask", subTask.ToString());
		Put(sb, "gold", GetGold().ToString());
		Put(sb, "rubies", GetRubyCount().ToString());
		Put(sb, "rubiesBought", rubiesBought.getValue().ToString());
		Put(sb, "skillPoints", GetSkillPoints().ToString());
		Put(sb, "exp", experience.getValue().ToString());
		Put(sb, "level", GetLevel().ToString());
		Put(sb, "skills", upgrade.GetSaveString());
		Put(sb, "pirateFlags", pirateFlags.GetSaveString());
		Put(sb, "special", special.GetSaveString());
		Put(sb, "homeParty", ((int)homeParty).ToString());
		Put(sb, "reputation", JoinInts(reputation));
		Put(sb, "repSmuggler", reputationSmuggler.ToString());
		Put(sb, "repFerry", reputationFerry.ToString());
		Put(sb, "repCaptain", reputationCaptain.ToString());
		Put(sb, "maxMap", maxMap.ToString());
		Put(sb, "maxBaseArea", maxBaseArea.ToString());
		Put(sb, "lastPaymentDay", lastPaymentDay.ToString());
		Put(sb, "job", job.GetSaveString());
		int ships = 0;
		foreach (Manifest m in manifest)
			if (m.IsShip())
				ships++;
		Put(sb, "ships", ships.ToString());
		foreach (Manifest m in manifest)
			Put(sb, "m", m.GetSaveString());
		foreach (Mission m in missions)
			Put(sb, "mission", m.GetSaveString());
		foreach (IndependentMissionShip r in independentMissions)
			Put(sb, "indep", r.shipUID + "," + (int)r.missionType + "," + r.startDay + "," + r.lastEarningsDay + "," + r.nextEarningsDay + "," + r.returnDay + "," + r.returnToArea + "," + r.totalEarningsGold);
		foreach (string s in independentMissionsReport)
			Put(sb, "report", Convert.ToBase64String(Encoding.UTF8.GetBytes(s)));
		string plans = string.Empty;
		foreach (KeyValuePair<int, int> p in shipPlans)
			plans += (plans.Length > 0 ? "," : "") + p.Key + ":" + p.Value;
		Put(sb, "plans", plans);
		Put(sb, "treasureMap", treasureMapStep.ToString());
		Put(sb, "towns", JoinInts(conqueredTowns.ToArray()));
		Put(sb, "bases", JoinInts(extraBases.ToArray()));
		string banned = string.Empty;
		foreach (uint id in netBannedPlayersIDs)
			banned += (banned.Length > 0 ? "," : "") + id;
		Put(sb, "banned", banned);
		Put(sb, "merchantGold", infoMerchantsAutoGold.ToString());
		Put(sb, "merchantExtraGold", infoMerchantsExtraAutoGold.ToString());
		Put(sb, "merchantCargo", JoinInts(infoMerchantsAutoCargo));
		Put(sb, "iap", string.Join(",", inAppPurchaseLog.ToArray()));
		Put(sb, "fairness", fairnessRating.ToString());
		Put(sb, "quests", SideQuestsManager.GetSaveString());
		return sb.ToString();
	}

	static void Put(StringBuilder sb, string key, string value)
	{
		if (sb.Length > 0)
			sb.Append(';');
		sb.Append(key).Append('=').Append(value);
	}

	static string JoinInts(int[] a)
	{
		string s = string.Empty;
		for (int i = 0; i < a.Length; i++)
			s += (i > 0 ? "," : "") + a[i];
		return s;
	}

	static int[] SplitInts(string s)
	{
		if (s.Length == 0)
			return new int[0];
		string[] t = s.Split(',');
		int[] a = new int[t.Length];
		for (int i = 0; i < t.Length; i++)
			a[i] = int.Parse(t[i]);
		return a;
	}

	/// <summary>
	/// One value of a save string, without loading it (the first entry of a repeated key); empty
	/// when the key is missing.
	/// </summary>
	public static string GetSaveValue(string save, string key)
	{
		if (string.IsNullOrEmpty(save))
			return string.Empty;
		string prefix = key + "=";
		foreach (string entry in save.Split(';'))
			if (entry.StartsWith(prefix))
				return entry.Substring(prefix.Length);
		return string.Empty;
	}

	static List<string> GetSaveValues(string[] entries, string key)
	{
		List<string> list = new List<string>();
		string prefix = key + "=";
		foreach (string entry in entries)
			if (entry.StartsWith(prefix))
				list.Add(entry.Substring(prefix.Length));
		return list;
	}

	/// <summary>
	/// Loads a save string made by GetSaveString as the current game. Returns false, changing
	/// nothing, when it is not one or a value in it is malformed.
	/// </summary>
	public static bool LoadFromSaveString(string save)
	{
		if (string.IsNullOrEmpty(save) || GetSaveValue(save, "save") != saveFormat)
			return false;
		EnsureShipData();
		string[] e = save.Split(';');
		Func<string, string> v = key => {
			List<string> l = GetSaveValues(e, key);
			if (l.Count == 0)
				throw new FormatException("missing " + key);
			return l[0];
		};

		int nChanges, nDay, nHour, nArea, nLastArea, nTask, nSubTask, nGold, nRubiesBought, nRubiesOther, nSkillPoints, nExp;
		int nMaxMap, nMaxBaseArea, nLastPaymentDay, nRepSmuggler, nRepFerry, nRepCaptain, nTreasureMap;
		int nMerchantGold, nMerchantExtraGold, nFairness;
		uint nCloudUser;
		bool nOpenWorld;
		eParty nHomeParty;
		Upgrade nSkills = NewUpgrade();
		Upgrade nPirateFlags = NewUpgrade();
		Special nSpecial = new Special();
		Job nJob = new Job();
		int[] nReputation = NewReputation();
		int[] nMerchantCargo = new int[(int)eCargo.num];
		List<Manifest> nManifest = new List<Manifest>();
		List<Mission> nMissions = new List<Mission>();
		List<IndependentMissionShip> nIndependent = new List<IndependentMissionShip>();
		List<string> nReports = new List<string>();
		Dictionary<int, int> nPlans = new Dictionary<int, int>();
		List<int> nTowns, nBases;
		List<uint> nBanned = new List<uint>();
		List<string> nLog = new List<string>();
		string nQuests;
		try
		{
			nChanges = int.Parse(v("changes"));
			nCloudUser = uint.Parse(v("cloudUser"));
			nDay = int.Parse(v("day"));
			nHour = int.Parse(v("hour"));
			nArea = int.Parse(v("area"));
			nLastArea = int.Parse(v("lastArea"));
			nOpenWorld = v("openWorld") == "1";
			nTask = int.Parse(v("task"));
			nSubTask = int.Parse(v("subTask"));
			nGold = int.Parse(v("gold"));
			nRubiesBought = int.Parse(v("rubiesBought"));
			nRubiesOther = int.Parse(v("rubies")) - nRubiesBought;
			nSkillPoints = int.Parse(v("skillPoints"));
			nExp = int.Parse(v("exp"));
			nSkills.LoadFromString(v("skills"));
			nPirateFlags.LoadFromString(v("pirateFlags"));
			nSpecial.LoadFromString(v("special"));
			nHomeParty = (eParty)int.Parse(v("homeParty"));
			int[] rep = SplitInts(v("reputation"));
			for (int i = 0; i < rep.Length && i < nReputation.Length; i++)
				nReputation[i] = rep[i];
			nRepSmuggler = int.Parse(v("repSmuggler"));
			nRepFerry = int.Parse(v("repFerry"));
			nRepCaptain = int.Parse(v("repCaptain"));
			nMaxMap = int.Parse(v("maxMap"));
			nMaxBaseArea = int.Parse(v("maxBaseArea"));
			nLastPaymentDay = int.Parse(v("lastPaymentDay"));
			nJob.LoadFromString(v("job"));
			foreach (string s in GetSaveValues(e, "m"))
			{
				Manifest m = new Manifest();
				m.LoadFromString(s);
				nManifest.Add(m);
			}
			foreach (string s in GetSaveValues(e, "mission"))
			{
				Mission m = new Mission();
				m.LoadFromString(s);
				nMissions.Add(m);
			}
			foreach (string s in GetSaveValues(e, "indep"))
			{
				int[] a = SplitInts(s);
				IndependentMissionShip r = new IndependentMissionShip();
				r.shipUID = a[0];
				r.missionType = (eIndependentMissionType)a[1];
				r.startDay = a[2];
				r.lastEarningsDay = a[3];
				r.nextEarningsDay = a[4];
				r.returnDay = a[5];
				r.returnToArea = a[6];
				r.totalEarningsGold = a[7];
				nIndependent.Add(r);
			}
			foreach (string s in GetSaveValues(e, "report"))
				nReports.Add(Encoding.UTF8.GetString(Convert.FromBase64String(s)));
			string plans = v("plans");
			if (plans.Length > 0)
				foreach (string p in plans.Split(','))
				{
					string[] kv = p.Split(':');
					nPlans[int.Parse(kv[0])] = int.Parse(kv[1]);
				}
			nTreasureMap = int.Parse(v("treasureMap"));
			nTowns = new List<int>(SplitInts(v("towns")));
			nBases = new List<int>(SplitInts(v("bases")));
			string banned = v("banned");
			if (banned.Length > 0)
				foreach (string id in banned.Split(','))
					nBanned.Add(uint.Parse(id));
			nMerchantGold = int.Parse(v("merchantGold"));
			nMerchantExtraGold = int.Parse(v("merchantExtraGold"));
			int[] cargo = SplitInts(v("merchantCargo"));
			for (int i = 0; i < cargo.Length && i < nMerchantCargo.Length; i++)
				nMerchantCargo[i] = cargo[i];
			string log = v("iap");
			if (log.Length > 0)
				nLog.AddRange(log.Split(','));
			nFairness = int.Parse(v("fairness"));
			nQuests = v("quests");
		}
		catch (Exception ex)
		{
			Debug.LogError("Player: malformed save string: " + ex.Message);
			return false;
		}
		if (!SideQuestsManager.LoadFromSaveString(nQuests))
		{
			Debug.LogError("Player: malformed side quests in the save string");
			return false;
		}

		changesCounter = nChanges;
		cloudUserId = nCloudUser;
		day = nDay;
		hour = nHour;
		area = nArea;
		lastArea = nLastArea;
		openWorld = nOpenWorld;
		task = nTask;
		subTask = nSubTask;
		gold = (EncodedInt)nGold;
		rubiesBought = (EncodedInt)nRubiesBought;
		rubiesOther = (EncodedInt)nRubiesOther;
		skillPoints = (EncodedInt)nSkillPoints;
		experience = (EncodedInt)nExp;
		upgrade = nSkills;
		pirateFlags = nPirateFlags;
		special = nSpecial;
		homeParty = nHomeParty;
		reputation = nReputation;
		reputationSmuggler = nRepSmuggler;
		reputationFerry = nRepFerry;
		reputationCaptain = nRepCaptain;
		maxMap = nMaxMap;
		maxBaseArea = nMaxBaseArea;
		lastPaymentDay = nLastPaymentDay;
		job = nJob;
		manifest = nManifest.ToArray();
		missions = nMissions;
		independentMissions = nIndependent;
		independentMissionsReport = nReports;
		shipPlans = nPlans;
		treasureMapStep = nTreasureMap;
		conqueredTowns = nTowns;
		extraBases = nBases;
		netBannedPlayersIDs = nBanned.ToArray();
		infoMerchantsAutoGold = nMerchantGold;
		infoMerchantsExtraAutoGold = nMerchantExtraGold;
		infoMerchantsAutoCargo = nMerchantCargo;
		inAppPurchaseLog = nLog;
		fairnessRating = nFairness;
		attackTown = false;
		attackTownVictory = false;
		spawnedInScene.Clear();
		if (job.GetJobType() != eJob.sideQuest)
			SideQuestsManager.ActiveQuestJob_Clear();
		initialized = true;
		GameDate.Init();
		return true;
	}
}
