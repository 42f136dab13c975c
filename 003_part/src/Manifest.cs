/*
 * Holds the saved record of one player-owned ship or building: encoded stats, per-battery guns,
 * cargo hold, upgrades, colours and sail symbols. Init builds a fresh record from ShipData
 * defaults and the global Player state. GetSaveString writes it as comma-separated text, and
 * LoadFromString reads that text back by field position, then clamps the stats against ShipData
 * and removes blocked upgrades. Prices come from stat totals, and SpawnShip creates the scene Ship
 * and pushes colours and symbols to it. Setters also forward changes to that Ship while it exists.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Manifest
{
	public string myName="name";
	public bool	activeShip;				
	public int area;				
	public int uid;				
	public eManifest type;				

	/// <summary>
	/// These stats start at -1 and are excluded from Unity serialization, so they hold real values
	/// only after Init or LoadFromStringShip sets them. They persist only through the text save
	/// format.
	/// </summary>
	[System.NonSerialized]public EncodedInt crew=(EncodedInt)(-1);				
	[System.NonSerialized]public EncodedInt sail=(EncodedInt)(-1);				
	[System.NonSerialized]public EncodedInt sailBack=(EncodedInt)(-1);				
	[System.NonSerialized]public EncodedInt hull=(EncodedInt)(-1);				
	[System.NonSerialized]public EncodedInt hullLeft=(EncodedInt)(-1);				
	 /// <summary>
	 /// Four battery counts. Index 2 goes with cannonFront and index 3 with cannonBack, because
	 /// Init zeroes those entries when the ship type lacks the upgrade. Only the ship paths
	 /// allocate this array, so buildings leave it null.
	 /// </summary>
	 private int[]	guns;	

	public int typeID;				
	public int color=1;
	public Color[] customColors;			
	public CargoHold hold;			
	public int multiplayerID;	
	public Upgrade upgrade;			
	public SaveSailSymbol[] sailSymbols;	
	/// <summary>
	/// The building-only fields b_day, b_level and b_slot appear only in the building save format.
	/// b_level also sets the workshop hold size on load.
	/// </summary>
	public int b_day;
	public int b_level=1;
	public int b_slot;				
	public string inAppPurchaseInfo=string.Empty;	

	[System.NonSerialized]
	[HideInInspector]
	public bool useInMultiplayer = false;

	public CargoHold holdCopyAtStart;
	public Ship ship;
	public eAI aiType = eAI.stay;
	public bool isShipBook;

	[System.NonSerialized] 
	[HideInInspector]
	public int throwBarrelDir = 0;	

	/// <summary>
	/// Each getter and setter pair converts through the EncodedInt casts. The rest of the class
	/// reads stats through these getters rather than through the fields.
	/// </summary>
	public virtual int GetHull () 
	
	{
		return hull.getValue();
	}


	public virtual void SetHull (int val) 
	
	{
		hull = (EncodedInt)val;
		
	}


	public virtual int GetHullLeft () 
	
	{
		return hullLeft.getValue();
	}
	

	public virtual void SetHullLeft (int val) 
	
	{
		hullLeft = (EncodedInt)val;
		
	}
	

	public virtual int GetSail () 
	
	{
		return sail.getValue();
		
	}
	

	public virtual void SetSail (int val) 
	
	{
		sail = (EncodedInt)val;
		
	}
	

	public virtual int GetSailBack () 
	
	{
		return sailBack.getValue();
		
	}
	

	public virtual void SetSailBack (int val) 
	
	{
		sailBack = (EncodedInt)val;
		
	}
	

	public virtual int GetCrew () 
	
	{
		return crew.getValue();
		
	}
	

	public virtual void SetCrew (int val) 
	
	{
		crew = (EncodedInt)val;
		
	}
	

	public virtual bool IsShip () 
	
	{
		if (type == eManifest.ship)
			return true;
		
		return false;
	}
	

//used when changing language
	public virtual void RestoreBuildingName () 
	
	{
		if (type == eManifest.building)
			myName = BData.GetName((eBuilding)typeID);
		
	}
	

	public virtual int PortFee () 
	
	{
		return ShipData.GetPortFee(typeID);
	}
	

	/// <summary>
	/// Both branches set up a fresh Upgrade. A building gets only its name, plus a four-slot hold
	/// when typeID is 0. A ship gets a unique uid, full stats, guns, default upgrades, a generated
	/// name, filled cargo and a random colour.
	/// </summary>
	public virtual void Init (eManifest t, int tID) 
	
	{
		type=t;
		typeID=tID;
		
		upgrade = new Upgrade();
		upgrade.Init();
		
		area=Player.area;
		
		if (type == eManifest.building)
		{			
			RestoreBuildingName();
			if (typeID == 0)
			{
				hold = new CargoHold();
				hold.Init(4);			
			}
		}else
		{
			//prevent using the same crew twice :)
			CrewManager.Reset();
			//init some data
			uid = (int)((Time.time + Random.Range(0f,1f)) * 1000);
			
			// When a uid collides with another ship's, it is redrawn in a higher range and i is
			// set to -1, so ++i restarts the scan at 0 and every ship is checked again. Example:
			// Time.time 12.3 with random 0.5 gives 12800; after a collision it becomes 100000 +
			// 12.8*10000 = 228000.
			for(int i=0;i< Player.manifest.Length;++i)
			{
				if (Player.manifest[i].type != eManifest.ship)
					continue;
					
				if (Player.manifest[i] == this)
					continue;
					
				if (uid == Player.manifest[i].uid)
				{
					uid = (int)(100000 + (Time.time + Random.Range(0f,1f)) * 10000);
					i=-1;
				}
					
			}
			
			
			hull = (EncodedInt)ShipData.GetHull(this);
			// Both sides start at the same maximum; sailBack copies sail the same way below.
			hullLeft = hull;
			sail = (EncodedInt)ShipData.GetSail(this);
			sailBack = sail;
			
			crew = (EncodedInt)ShipData.GetCrew(this);
			
			
			ShipDataElement data = ShipData.Get(typeID);
			
			guns = new int[4];
			for(int g=0;g<4;++g)
				guns[g] = data.GetGuns(g);
				
				
			// A missing front or back battery upgrade forces that battery's gun count to 0, even
			// when the type data lists guns for it.
			if (data.HasUpgrade(eUpgrade.cannonFront))
				upgrade.Add(eUpgrade.cannonFront.GetHashCode()); 
			else	
				guns[2] = 0;
				
			if (data.HasUpgrade(eUpgrade.cannonBack))
				upgrade.Add(eUpgrade.cannonBack.GetHashCode());	
			else	
				guns[3] = 0;
				
			// Walks the enum from hp1 up to num and adds each upgrade the type data grants, so
			// this depends on those members being contiguous in the enum.
			for (eUpgrade up = eUpgrade.hp1; up < eUpgrade.num; ++up) //iterate
			{
				if (data.HasUpgrade(up))
					upgrade.Add(up.GetHashCode()); 
			}
			
			
			myName = NameGenerator.Get();
			
			
			hold = new CargoHold();
			hold.Init(ShipData.GetCargoSize(this));
			// The hold is given the sum of all four batteries after the front and back entries may
			// have been zeroed.
			hold.SetGuns(guns[0] + guns[1] + guns[2] + guns[3]);
			
			if (ShipData.IsCargo(typeID))
				hold.FillFloatingCargo();
			else
			if (ShipData.IsWhaler(typeID))
				hold.FillWhalerCargo();
			else
				hold.FillMilitary();
				
			
			
			// The integer Random.Range excludes its upper bound, so the colour is 6 to 11.
			color = Random.Range(6,12);
		}
		
				
		area=Player.area;
	}

	public virtual float GetUpgradePriceMul ()
	{
		return ShipData.GetUpgradePriceMul(typeID);
	}
	
	/// <summary>
	/// Example: hull 100, hullLeft 80, sail 50, sailBack 50 and 10 guns give 280 + 25 = 305.
	/// </summary>
	private int GetFlatSellPrice ()
	{
		return (int)(GetHull() + GetHullLeft() + GetSail() + GetSailBack() + GetTotalGunsCount() * 2.5f);
	}
		
	/// <summary>
	/// The price starts from the flat sum and falls by player level from 2x to 1x. The shipSeller
	/// skill raises it by 20%, and the harbour size factor scales it. Example: 305 at level 3 is
	/// 1.7, times 1.2 is 2.04, and a size-0 harbour gives 0.612, so the result is 186.
	/// </summary>
	public virtual int GetSellPrice () 
	{
		var price =  GetFlatSellPrice();
		
		float mul = 1f;
		int level = Player.GetLevel();
		
		if (level ==1)
			mul=2;
		else if (level ==2)
			mul=1.9f;
		else if (level ==3)
			mul=1.7f;
		else if (level ==4)
			mul=1.5f;
		else if (level ==5)
			mul=1.3f;
		else if (level ==6)
			mul=1.1f;
		else
			mul=1f;
			
		if (Player.upgrade.Has((int)eSkill.shipSeller))
			mul*=1.2f;
			
			
		Location location = Map.GetLocation(Player.area);
		
		if (location != null)
		{
	//reduce by harbour size						
			int size = (int)location.size;	//small 2, med 1, big 0
			
			// The factor is 0.3, 0.5 or 0.7 for size 0, 1 or 2. With no location found, it is
			// skipped.
			mul *=   0.3f + (0.2f * size);
		}
			
		return (int)(price * mul);
	}
	

	public virtual int GetBuyPrice () 
	{
		// Military types cost five times the flat sum, others three times; both add the hold size
		// divided by 10 with integer division. Example: 305*3 + 2000/10 = 1115.
		return ShipData.IsMilitary(typeID) ? GetFlatSellPrice() * 5 + hold.GetSize() / 10 : GetFlatSellPrice() * 3 + hold.GetSize() / 10;
	}
	

	public virtual bool In (int a) 
	{
		return (a == area);
	}
	

	/// <summary>
	/// Each roll is skipped for upgrades the type blocks. Sail upgrades have a 30% chance each and
	/// the cannon batteries 20% each.
	/// </summary>
	public virtual void AddRandomUpgrades () 
	{
		ShipDataElement data = ShipData.Get(typeID);
		
		
		
		if (!data.HasBlockedUpgrade(eUpgrade.stay_Sail) && Random.Range(0,100) < 30)
			upgrade.Add(eUpgrade.stay_Sail.GetHashCode());
			
		if (!data.HasBlockedUpgrade(eUpgrade.yard_Sail) && Random.Range(0,100) < 30)
			upgrade.Add(eUpgrade.yard_Sail.GetHashCode() );

		if (!data.HasBlockedUpgrade(eUpgrade.cannonFront) && Random.Range(0,100) < 20)
			upgrade.Add(eUpgrade.cannonFront.GetHashCode());

		if (!data.HasBlockedUpgrade(eUpgrade.cannonBack) && Random.Range(0,100) < 20)
			upgrade.Add(eUpgrade.cannonBack.GetHashCode());
			
			
		

	}
	

	public virtual void SpawnShip (Vector3 pos, float heading) 
	{
		if (type == eManifest.building)
			return;
		
		ship = ShipsManager.SpawnShip(typeID, pos, heading);
		ship.AddManifest(this);	
		ship.SetColor(color);
		
		//new custom pattern will be added if hullExtra has more shader colors (1,2,3) 
		Renderer hExtra = (ship.hullExtra != null) ? ship.hullExtra : ship.hullExtra2;
	
		// Seven saved colours are padded to ten. Slots 7 to 9 come from the hullExtra2 material in
		// the order _Color2, _Color1, _Color3, or otherwise copy slots 1 to 3. Replacing
		// customColors means the next save writes ten entries.
		if (customColors != null && customColors.Length == 7 && hExtra && hExtra.material)
		{ //hullExtra
			Color[] newColors = new Color[10];
			
			for(int i=0;i < customColors.Length; ++i)
				newColors[i] = customColors[i];
				
			//fill the rest of colors from hull Extra texture
			if (ship.hullExtra2)
			{
				newColors[7] = hExtra.material.GetColor("_Color2");
				newColors[8] = hExtra.material.GetColor("_Color1");
				newColors[9] = hExtra.material.GetColor("_Color3");
			}else
			{
				newColors[7] = customColors[1];
				newColors[8] = customColors[2];
				newColors[9] = customColors[3];
			}
			
			customColors = newColors;					
		}else
		if (customColors != null && customColors.Length == 8 && hExtra && hExtra.material)
		{ //hullExtra2
			// With eight saved colours, slot 7 is kept and only slots 8 and 9 are filled from the
			// material. Any other length passes through unchanged.
			Color[] newColors = new Color[10];
			
			for(int i=0;i < customColors.Length; ++i)
				newColors[i] = customColors[i];
				
			//fill the rest of colors from hull Extra texture					
			newColors[8] = hExtra.material.GetColor("_Color1");
			newColors[9] = hExtra.material.GetColor("_Color3");		
			
			customColors = newColors;
		}
			
		
		
		
			
		ship.SetCustomColors(customColors);		
		ship.SetSailSymbols(sailSymbols);	
	}
	

	/// <summary>
	/// Stores the value first, so a later SpawnShip also applies it. The Unity object test skips
	/// forwarding when no ship is spawned.
	/// </summary>
	public virtual void SetCustomColors (Color[] colors) 
	{
		customColors = colors;
		
		if (ship)
			ship.SetCustomColors(customColors);
	}
	

	public virtual void SetSailSymbols (SaveSailSymbol[] symbols) 
	{
		sailSymbols = symbols;
		
		if (ship)
			ship.SetSailSymbols(symbols);
	}
	

	public virtual bool Equal (int a) 
	{
		return (area == a);
	
	}
	

	/// <summary>
	/// b is the battery index (0 to 3) and i the new count; neither is checked against ShipData.
	/// </summary>
	public virtual void SetGuns (int b, int i) 
	
	{
		guns[b] = i;
	
	}
	

	public virtual int GetGunsCount (int i) 
	
	{
		return guns[i];
	
	}
	

	public virtual int GetTotalGunsCount () 
	
	{
		return guns[0] + guns[1] + guns[2] + guns[3];
	
	}
	

	public virtual string GetSaveString () 
	
	{
		if (IsShip())
			return GetSaveStringShip();
		else
			return GetSaveStringBuilding();
	
	}
	

	/// <summary>
	/// The layout is "b,area,typeID,level,day,slot," followed by the hold text, when there is a
	/// hold. LoadFromStringBuilding reads positions 1 to 5 and the hold from 6.
	/// </summary>
	public virtual string GetSaveStringBuilding () 
	
	{
		var str = "b,";
			
		str += area + ",";
		str += typeID + ",";
		str += b_level + ",";
		str += b_day + ",";
		str += b_slot + ",";
		
		
		if (hold!=null)
			str += hold.GetSaveString();
			
		
		return str;
	
	}
	

	/// <summary>
	/// The field order here must match the indices in LoadFromStringShip: flag, area, name, typeID,
	/// crew, sail, sailBack, hull, hullLeft, four guns, colour, then tagged optional sections.
	/// </summary>
	public virtual string GetSaveStringShip () 
	
	{
		var str = "s,";
			
		if (activeShip)
			str += "1" + ",";
		else
			str += "0" + ",";	
		
		
		str += area + ",";
		
//remove , and ; from name
		myName = myName.Replace(";"[0],  " "[0]);
		// A comma left in the name would split it into two tokens and shift every later field
		// index on load. The name is also changed in memory, not only in the output.
		myName = myName.Replace(         ","[0],  " "[0]);		
		
		str += myName + ",";
		
		str += typeID + ",";

		str += GetCrew() + ",";		
		
		str += GetSail() + ",";
		
		str += GetSailBack() + ",";
		
		str += GetHull() + ",";
		
		str += GetHullLeft() + ",";
		
		str += guns[0] + ",";
		str += guns[1] + ",";
		str += guns[2] + ",";
		str += guns[3] + ",";
		
		
		str += color + ",";
		
		if (customColors != null)
		{
			// "cc" plus the count precedes that many packed colour ints, and "cc0" marks none.
			// That lets the loader size the array.
			str += "cc" + customColors.Length + ",";
		
			for(int i=0;i < customColors.Length; ++i)
				str += ColorToInt(customColors[i]) + ",";
		}else
			str += "cc0" + ",";
			
		// The "uid" prefix lets the loader tell this token apart from the upgrade token that
		// follows.
		str += "uid" + uid + ",";
		
			str += upgrade.GetSaveString() + ",";
			
	
		
		str += hold.GetSaveString();
		
	//new additions to manifest file	
		str += inAppPurchaseInfo;	

		str += ",";
		// "ss" plus the count is followed by four values per symbol; "0" stands for no symbols and
		// is skipped by the loader.
		if (sailSymbols != null)
		{
			str += "ss" + sailSymbols.Length;
		
			for(int i=0;i < sailSymbols.Length; ++i)
			{
				str += "," + sailSymbols[i].sailUID;
				str += "," + sailSymbols[i].symbolUID;
				str += "," + ColorToInt(sailSymbols[i].color1);
				str += "," + ColorToInt(sailSymbols[i].color2);
			}
		}else
			str += "0";
	
		str += "," + (!useInMultiplayer ? "0" : "1");
					
		return str;
	
	}
	

	/// <summary>
	/// The upgrade set is reset before parsing so upgrades from a previous load cannot carry over.
	/// The first token picks the building or ship layout.
	/// </summary>
	public virtual void LoadFromString (string str) 
	{
		upgrade = new Upgrade();
		upgrade.Init();
				
		string[] s = str.Split(","[0]);
		
		if (s[0] == "b")
			LoadFromStringBuilding(s);
		else	
			LoadFromStringShip(s);
			
	}
	

	public virtual void LoadFromStringBuilding (string[] s) 
	{
		type = eManifest.building;
		
		activeShip = false;
				
		// int.Parse throws on a missing or non-numeric field, so a truncated building string
		// aborts the load.
		area 	= int.Parse(s[1]);
		typeID 	= int.Parse(s[2]);
		b_level	= int.Parse(s[3]);
		b_day	= int.Parse(s[4]);
		b_slot	= int.Parse(s[5]);
		
		if (typeID == 0) //workshop
		{
			hold = new CargoHold();
			hold.LoadFromStringTable(s, 6);	
			// The saved hold size is overridden by the level; for example, level 2 gives 8000.
			hold.SetSize(b_level * 4000);
		}
		
		RestoreBuildingName();
	}
	

	public virtual void LoadFromStringShip (string[] s) 
	{
		type = eManifest.ship;
		
		activeShip = int.Parse(s[1]) == 1;
				
		area = int.Parse(s[2]);
		myName = s[3];
		typeID = int.Parse(s[4]);
		
		crew = (EncodedInt)int.Parse(s[5]);
		sail = (EncodedInt)int.Parse(s[6]);
		sailBack = (EncodedInt)int.Parse(s[7]);
		hull = (EncodedInt)int.Parse(s[8]);
		hullLeft = (EncodedInt)int.Parse(s[9]);
		
		guns = new int[4];
		
		guns[0] = int.Parse(s[10]);
		guns[1] = int.Parse(s[11]);
		guns[2] = int.Parse(s[12]);
		guns[3] = int.Parse(s[13]);
		
		color = int.Parse(s[14]);
		
		int c = 15;
		int i;
		
		// The colour section is optional; when absent, c stays 15 and the uid check reads s[15].
		// Example: "cc3" reads colours from s[16] to s[18] and leaves c at 19.
		if (s.Length >= 16 && s[15].StartsWith("cc"))
		{						
			int customColorsLength = UnityBuiltins.parseInt(s[15].Substring(2));
			c++;
			
			if (customColorsLength >0)		
			{
				customColors = new Color[customColorsLength];
			
				for(i=0;i < customColors.Length; ++i)
				{
					customColors[i] = IntToColor(UnityBuiltins.parseInt(s[c]));					
					c++;
				}				
			}
		}
		
		

	
		// Without the tag, a uid is made from the current time, with no collision check.
		if (s[c].StartsWith("uid"))
		{
			uid = UnityBuiltins.parseInt(s[c].Substring(3));			
			c++;
		}else
			uid = (int)(Time.time * 1000);
		
		upgrade.LoadFromString(s[c]);	
		c++;
		
		hold = new CargoHold();	

		
		// The hold parses its own fields and returns the index after them, so the fields that
		// follow stay aligned.
		c = hold.LoadFromStringTable(s, c);
		
		// Each trailing field is read only when tokens remain, so shorter strings still load.
		if (c < s.Length)
		{ //in-app purchase info
			
			inAppPurchaseInfo = s[c];	
			c++;
		}
		
		sailSymbols = null;
		// A non-"ss" token is taken as the "0" placeholder and skipped, so the multiplayer flag
		// after it is read from the correct index.
		if (c <s.Length)
		if (s[c].Length > 2 && s[c].Substring(0,2) == "ss")
		{						
			int sailSymbolsLength = UnityBuiltins.parseInt(s[c].Substring(2));
			c++;

			sailSymbols = new SaveSailSymbol[sailSymbolsLength];
			for(i=0;i < sailSymbolsLength; ++i)
			{															
				sailSymbols[i] = new SaveSailSymbol();
				
				sailSymbols[i].sailUID = UnityBuiltins.parseInt(s[c]);
				c++;
				sailSymbols[i].symbolUID = UnityBuiltins.parseInt(s[c]);
				c++;
				sailSymbols[i].color1   = IntToColor(UnityBuiltins.parseInt(s[c]));					
				c++;		
				sailSymbols[i].color2 = IntToColor(UnityBuiltins.parseInt(s[c]));					
				c++;		
			}				
		}else
			c++; //empty symbols "0"
			
	
		if (c< s.Length)
			useInMultiplayer = int.Parse(s[c]) != 0;
		
		
		//check for errors against shipData
		ShipDataElement data = ShipData.Get(typeID);
		
		// Saved gun counts are held to the range 0 to the type's per-battery maximum.
		for(i=0;i<4;++i)
			guns[i] = Mathf.Clamp(guns[i], 0, data.GetGuns(i));
			
		// Crew is clamped to the type maximum, and a value exactly one below it is raised to it.
		// Example: max 40 and saved 39 gives 40.
		int maxCrew = ShipData.GetCrew(this);
		this.crew = (EncodedInt)Mathf.Clamp(GetCrew(), 0, maxCrew);
		if (GetCrew() == maxCrew-1)
			this.crew = (EncodedInt)maxCrew;
			
		int maxHull = ShipData.GetHull(this);
		this.hull = (EncodedInt)Mathf.Clamp(GetHull(), 0, maxHull);
		// Hull is clamped the same way, and a value equal to GetHullBefore72Rebalansing is also
		// raised to the current maximum. Sail and the side values below follow the same rule.
		if (GetHull() == ShipData.GetHullBefore72Rebalansing(this))
			this.hull = (EncodedInt)maxHull;
		if (GetHull() == maxHull-1)
			this.hull = (EncodedInt)maxHull;
		
		this.hullLeft = (EncodedInt)Mathf.Clamp(GetHullLeft(), 0, maxHull);
		if (GetHullLeft() == ShipData.GetHullBefore72Rebalansing(this))
			this.hullLeft = (EncodedInt)maxHull;
		if (GetHullLeft() == maxHull-1)
			this.hullLeft = (EncodedInt)maxHull;
			
		int maxSail = ShipData.GetSail(this);
		this.sail = (EncodedInt)Mathf.Clamp(GetSail(), 0, maxSail);
		if (GetSail() == ShipData.GetSailBefore72Rebalansing(this))
			this.sail = (EncodedInt)maxSail;
		if (GetSail() == maxSail-1)
			this.sail = (EncodedInt)maxSail;
			
		sailBack = (EncodedInt)Mathf.Clamp(GetSailBack(), 0, maxSail);
		if (GetSailBack() == ShipData.GetSailBefore72Rebalansing(this))
			this.sailBack = (EncodedInt)maxSail;
		if (GetSailBack() == maxSail-1)
			this.sailBack = (EncodedInt)maxSail;
			
		// The hold is resized to the current cargo capacity, which depends on the loaded upgrades.
		if (hold != null)
			hold.SetSize(ShipData.GetCargoSize(this));
					
		if (hold != null)
		{
			bool clearCargo = false;
			
			// Slots with negative counts are cleared. If any were cleared and the hold is over
			// capacity, filled slots are cleared from the highest cargo index down until the
			// weight fits.
			for(i=0; i< (int)eCargo.num; ++i)
			if (hold.GetCount((eCargo)i) < 0)
			{
				hold.ClearSlot(i);
				clearCargo = true;
			}						
			
			if (clearCargo && hold.GetTotalWeight() > hold.GetSize())
			{			
				for(i = ((int)eCargo.num - 1); i >= 0; --i)
				if (hold.GetCount((eCargo)i) > 0)
				{
					if (hold.GetTotalWeight() > hold.GetSize())
						hold.ClearSlot(i);
					else									
						break;
				}
					
			}
			
			
			
		}
			
			
			
			
		// Removes each sail or cannon upgrade the type data marks as blocked; other upgrades stay.
		if ((upgrade.Has(eUpgrade.stay_Sail.GetHashCode())  && data.HasBlockedUpgrade(eUpgrade.stay_Sail)) || 
			(upgrade.Has(eUpgrade.yard_Sail.GetHashCode())  && data.HasBlockedUpgrade(eUpgrade.yard_Sail)) ||
			(upgrade.Has(eUpgrade.cannonFront.GetHashCode())  && data.HasBlockedUpgrade(eUpgrade.cannonFront)) || 
			(upgrade.Has(eUpgrade.cannonBack.GetHashCode())  && data.HasBlockedUpgrade(eUpgrade.cannonBack))
		)
		{
			//remove all upgrades the ship type does not support that were saved by error
			if (upgrade.Has(eUpgrade.stay_Sail.GetHashCode())  && data.HasBlockedUpgrade(eUpgrade.stay_Sail)) 
				upgrade.Remove(eUpgrade.stay_Sail.GetHashCode());
				
			if (upgrade.Has(eUpgrade.yard_Sail.GetHashCode()) && data.HasBlockedUpgrade(eUpgrade.yard_Sail))
				upgrade.Remove(eUpgrade.yard_Sail.GetHashCode());

			if (upgrade.Has(eUpgrade.cannonFront.GetHashCode()) && data.HasBlockedUpgrade(eUpgrade.cannonFront))
				upgrade.Remove(eUpgrade.cannonFront.GetHashCode());

			if (upgrade.Has(eUpgrade.cannonBack.GetHashCode()) && data.HasBlockedUpgrade(eUpgrade.cannonBack))
				upgrade.Remove(eUpgrade.cannonBack.GetHashCode());
		}
			
		CheckCrew();
	}
	

	public virtual void CheckCrew () 
	{
		// Falling below the type's minimum crew makes the ship inactive; it is never reactivated
		// here.
		if (GetCrew() < ShipData.GetMinCrew(typeID))
			activeShip = false; //ship kept mostly by pirates who dont have the right to sell it
	}	

	public virtual bool HasSailCrew () {
		return (GetCrew() >= ShipData.GetMinCrew(typeID));	
	}

	public virtual bool HasBattery (batteryDirection b) 
	{
		// Batteries 0 and 1 always exist; front and back exist only with their upgrade.
		if ((int)b < 2 || (b == batteryDirection.front && upgrade.Has(eUpgrade.cannonFront.GetHashCode()))
				|| (b == batteryDirection.back && upgrade.Has(eUpgrade.cannonBack.GetHashCode())))
			return true;
		
		return false;
	
	}
	

	/// <summary>
	/// Adds one gun to the first battery, in index order, that is below its maximum. It returns
	/// false when every battery is full or missing.
	/// </summary>
	public virtual bool AddCannon () 
	{
		bool success = false;
		
		int[] max = new int[4];
		
		ShipDataElement data = ShipData.Get(typeID);
		
		for(int i=0; i<4; ++i)
		{
			if (HasBattery((batteryDirection)i))
				max[i] = data.GetGunsCount(i);
			else
				max[i] = 0;
		}
				
		
		for(int i=0;i<4;++i)
		{
			if (guns[i] < max[i])
			{
				guns[i]++;
				success = true;
				break;	
			}
		}
		
		return success;
	}
	
	public virtual bool AddCannon (batteryDirection b) 
	{
		

		bool success = false;
	
		int max = 0;		
		
		ShipDataElement data = ShipData.Get(typeID);
		
		if (HasBattery(b))	
			max = data.GetGunsCount((int)b);
			
			
		if (guns[(int)b] < max)
		{
			guns[(int)b]++;
			success = true;
		}
		
		return success;
	}

	/// <summary>
	/// The upgrade flag is recorded first, then the matching side effect runs. Each branch touching
	/// ship runs only when one is spawned, and the cargo resize runs either way.
	/// </summary>
	public virtual void AddUpgrade (eUpgrade id) 
	{
		upgrade.Add(id.GetHashCode());
		
		
		
		if (id == eUpgrade.cannonFront)
		{
			if (ship)
				ship.ActivateBattery(2);
				
		}else
		if (id == eUpgrade.cannonBack)
		{
			if (ship)
				ship.ActivateBattery(3);
				
		}else
		if (id == eUpgrade.hp1 || id == eUpgrade.hp2)
		{
			if(ship)
			{
				// Both sides are repaired, by calling with both flag values and an amount of 1000.
				ship.RepairHull(false, 1000);
				ship.RepairHull(true, 1000);
			}
				
		}else
		if (id == eUpgrade.sail1 || id == eUpgrade.sail2)
		{
			if(ship)
			{
				ship.RepairSail(false, 1000);
				ship.RepairSail(true, 1000);
			}				
		}else
		if (id == eUpgrade.cargo1 || id == eUpgrade.cargo2)
		{
			hold.SetSize( ShipData.GetCargoSize(this));				
		}
		
		
		// Passing the manifest to the ship again applies the new upgrade state to it.
		if (ship)
			ship.AddManifest(this);

	}
	

	/// <summary>
	/// Compares the sum of current stats with the full values: hull and sail count twice, and the
	/// gun maximum covers only the installed front and back batteries.
	/// </summary>
	public virtual bool IsShipDamaged () 
	{
		ShipDataElement data = ShipData.Get(typeID);
		
		int left = GetHull() + GetHullLeft() + GetSail() + GetSailBack() + GetTotalGunsCount();
		
		int right = ShipData.GetHull(this) * 2 + ShipData.GetSail(this) * 2  + data.GetTotalGunsCount(this.upgrade.Has(eUpgrade.cannonFront.GetHashCode()), this.upgrade.Has(eUpgrade.cannonBack.GetHashCode()));
		
		return (left < right);
	}
	

	/// <summary>
	/// Each stat drops by the crew shortfall, with a floor of 1. Example: 10 crew needed and 4
	/// aboard is a shortfall of 6, so sail 50 becomes 44 and sail 3 becomes 1.
	/// </summary>
	public virtual void Maintanence () 
	{
		if (type != eManifest.ship)
			return;
		
		var crewMissingForMaintanence = ShipData.GetMaintanenceCrew(typeID);
		
		if (GetCrew() < crewMissingForMaintanence)
		{
			crewMissingForMaintanence -= GetCrew();
			
			sail	= (EncodedInt)Mathf.Max(1, GetSail() - crewMissingForMaintanence);
			sailBack= (EncodedInt)Mathf.Max(1, GetSailBack() - crewMissingForMaintanence);
			hull	= (EncodedInt)Mathf.Max(1, GetHull() - crewMissingForMaintanence);
			hullLeft= (EncodedInt)Mathf.Max(1, GetHullLeft() - crewMissingForMaintanence);
		}
		
	}
	
	/// <summary>
	/// Packs RGBA into one int with red in the low byte and alpha in the high byte. Alpha of 128 or
	/// more makes the int negative; for example, opaque red gives -16776961.
	/// </summary>
	public static int ColorToInt(Color c)
	{		
		return Mathf.RoundToInt(Mathf.Clamp(c.r*255,0,255)) +
				(Mathf.RoundToInt(Mathf.Clamp(c.g*255,0,255))<< 8) +
				(Mathf.RoundToInt(Mathf.Clamp(c.b*255,0,255))<<16) +
				(Mathf.RoundToInt(Mathf.Clamp(c.a*255,0,255))<<24);
	}

	public static Color IntToColor(int c)
	{
		// Masking each shifted value with 255 undoes sign extension, so negative packed values
		// from ColorToInt decode back to the same channels.
		return new Color( ((c & 255)/255f), ((c>>8 & 255) /255f), ((c>>16 & 255) /255f), ((c>>24 & 255) /255f));		
	}	

	public virtual void Main ()
	{
	
	}


}
