/*
 * Drives the detail panel for one building slot in the player's current base. It shows the slot's
 * name, description, level, price and the player's gold or ruby balance, and it decides whether
 * the build or upgrade button is visible. InitInt stores the slot's type, manifest and price in
 * fields. OnBuild and the demolish handlers later act on those fields, so InitInt must run first.
 * Closing the panel after any action reactivates hideWindow and hideWindow2, which OnEnable
 * deactivates while the panel is open.
 */
using UnityEngine;

using System;


[Serializable]
public class Ship_UI_Building : MonoBehaviour
{
	public TextMesh bName;
	public TextMesh bDescr;
	public TextMesh bPrice;
	public TextMesh bLevel;
	public TextMesh buttonText;
	public GameObject button;
	public GameObject hideWindow;
	public GameObject hideWindow2;
	public GameObject windowShopPremium;
	public GameObject buttonOpenShop;
	public Ship_UI_Shop windowShopCargo;
	public GameObject buttonDemolish;
	public TextMesh goldValue;
	public TextMesh rubyValue;
	
	/// <summary>
	/// These three fields are set by InitInt and read by the button handlers. A null m means
	/// nothing is built in this slot yet.
	/// </summary>
	eBuilding type;
	Manifest m;
	int price;
	
	[System.NonSerialized]
	public static Ship_UI_Building instance;
	
	public static void Init (eBuilding btype, Manifest bm)
	{
		instance.InitInt (btype, bm);
	}

	public virtual void InitInt (eBuilding btype, Manifest bm)
	{
		gameObject.SetActive (true);
		
		type = btype;
		m = bm;
		
		// This flag is true only in the new-construction branch. There it skips the affordability
		// check below, so the Build or Unlock button stays visible even when the player cannot
		// pay, and OnBuild rejects the purchase instead.
		bool enableBuildForFreeAgain = false;
		
		bDescr.text = BuildingDescription (type, m);
		// DontRequireReceiver avoids an error when no component on the description object handles
		// TextChanged.
		bDescr.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);
		
		// eBuilding.num stands for "no prerequisite" throughout these comparisons.
		var prevBuilding = BData.PrevRequired (btype);
		if (m != null) {
			bName.text = m.myName;
			bLevel.text = Trl.Get ("tLevel") + " " + m.b_level;
			if (BData.CanUpgrade (type, m.b_level)) {
				button.SetActive (true);
				buttonText.text = Trl.Get ("tUpgrade");
				
				// Ruby-priced buildings always cost 1 ruby per upgrade; gold buildings cost UCost
				// at the current level.
				if (BData.uRubinPrice [(int)type])
					price = 1;
				else
					price = BData.UCost (type, m.b_level);
			} else {
				button.SetActive (false);
				// A price of 0 later clears the price label.
				price = 0;
			}
			buttonDemolish.SetActive (true);
		} else if (prevBuilding == eBuilding.num || Player.GetBuildingsInThisBase () [(int)prevBuilding] != null) {
			// This branch covers a slot with nothing built whose prerequisite is absent or already
			// built in this base.
			if (BData.uRubinPrice [(int)type])
				price = 1;
			else
				price = BData.BCost (type);
			bName.text = BData.GetName (type);
			button.SetActive (true);
			// Locked premium houses and the fort get an Unlock label; OnBuild then opens the
			// premium shop instead of charging.
			if ((type == eBuilding.Church || type == eBuilding.Brothel || type == eBuilding.Casino) && !Player.special.HasPremiumHouses() ||
				type == eBuilding.Fort && !Player.special.HasBaseFort())
				buttonText.text = Trl.Get ("tUnlock");
			else
				buttonText.text = Trl.Get ("tBuild");				
			bLevel.text = string.Empty;
			enableBuildForFreeAgain = true;
			buttonDemolish.SetActive (false);
		} else {
			// The prerequisite is missing: no action is offered, and BuildingDescription appends
			// the requirement note.
			price = 0;
			bName.text = BData.GetName (type);
			button.SetActive (false);
			bLevel.text = string.Empty;
			enableBuildForFreeAgain = false;
			buttonDemolish.SetActive (false);
		}
		
		if (BData.uRubinPrice [(int)type]) {
			if (price > 0)
				bPrice.text = Trl.GetFormat ("tPriceRuby", price.ToString ());
			else
				bPrice.text = string.Empty;
			// For example, with 50 gold and an upgrade costing 80, the button is hidden.
			if (Player.GetRubyCount () < price && !enableBuildForFreeAgain)
				button.SetActive (false);
			goldValue.gameObject.SetActive (false);
			rubyValue.gameObject.SetActive (true);
			rubyValue.text = string.Empty + Player.GetRubyCount ();			
		} else {
			if (price > 0)
				bPrice.text = Trl.Get ("tPrice") + " " + price;
			else
				bPrice.text = string.Empty;
			if (Player.GetGold () < price && !enableBuildForFreeAgain)
				button.SetActive (false);			
			goldValue.gameObject.SetActive (true);
			rubyValue.gameObject.SetActive (false);				
			goldValue.text = string.Empty + Player.GetGold ();
		}
	}


	public virtual void OnEnable ()
	{
		// Unity's boolean check also treats a destroyed instance as missing. The first enable
		// registers this panel and hides it at once, so the panel starts closed. Later enables,
		// triggered by InitInt, hide the background windows.
		if (!instance) {
			instance = this;
			gameObject.SetActive (false);
		} else {
			if (hideWindow)
				hideWindow.SetActive (false);
			if (hideWindow2)
				hideWindow2.SetActive (false);		
		}
	}
	
	public virtual void OnBuild ()
	{
		// New construction. The balance is checked again here because it may have changed since
		// InitInt computed the price.
		if (m == null) {
			if ((type == eBuilding.Church || type == eBuilding.Brothel || type == eBuilding.Casino) && !Player.special.HasPremiumHouses() ||
				type == eBuilding.Fort && !Player.special.HasBaseFort()) {
				gameObject.SetActive (false);
				IngameUI.GetWindow().SetActive(false);
				windowShopPremium.SetActive (true);
				return;
			} 
			
			if (BData.uRubinPrice [(int)type]) {
				// When the player cannot afford it, the method returns with the panel still open
				// and nothing changed.
				if (price > Player.GetRubyCount ())
					return;
				Player.UseRuby (price);
				rubyValue.text = string.Empty + Player.GetRubyCount ();				
			} else {
				if (price > Player.GetGold ())
					return;
				Player.AddGold (-price);
			}

			// Fort and Lighthouse also refresh their in-base objects after the manifest is added.
			Player.AddManifest (BData.Construct (type));
			if (type == eBuilding.Fort)
				BaseFort.UpdateFort();
			if (type == eBuilding.Lighthouse)
				BaseLighthouse.UpdateLighthouse();
			gameObject.SetActive (false);
			if (hideWindow)
				hideWindow.SetActive (true);
			if (hideWindow2)
				hideWindow2.SetActive (true);		
		} else {
			// Upgrade of the existing manifest, using the same charging rules.
			if (BData.uRubinPrice [(int)type]) {
				if (price > Player.GetRubyCount ())
					return;
				Player.UseRuby (price);
				rubyValue.text = string.Empty + Player.GetRubyCount ();				
			} else {
				if (price > Player.GetGold ())
					return;
				Player.AddGold (-price);
			}

			BData.Upgrade (m);
			if (type == eBuilding.Fort)
				BaseFort.UpdateFort();
			if (type == eBuilding.Lighthouse)
				BaseLighthouse.UpdateLighthouse();
			gameObject.SetActive (false);
			if (hideWindow)
				hideWindow.SetActive (true);
			if (hideWindow2)
				hideWindow2.SetActive (true);		
		}
		// Reached only after a successful build or upgrade; the early returns skip it.
		Player.RaiseChangesCounter ();
	}
	
	public virtual string BuildingDescription (eBuilding type, Manifest m)
	{
		var pre = BData.PrevRequired(type);
		var s = Trl.Get ("t" + type + "_Descr");
		if (!MUI_setup_LineBreak.dontRemoveLineBreaks)
			s = s.Replace ("\n", " ");
		switch (type) {
		case eBuilding.Warehouse:
			if (m != null)
				s += " " + m.hold.GetTotalWeight () + "/" + m.hold.GetSize ();
			else
				s += " 0";
			break;
		case eBuilding.Shipyard:
			break;
		case eBuilding.Fort:
			// Cannons equal 8 + 3 × level, so level 2 gives 14. An unbuilt fort shows 11, which is
			// the level-1 value.
			if (m != null)
				s += "\n" + Trl.Get ("tFortCannons") + " " + (8 + m.b_level * 3);
			else
				s += "\n" + Trl.Get ("tFortCannons") + " 11";
			break;
		case eBuilding.Tavern:
		case eBuilding.Shop:
		case eBuilding.Church:
		case eBuilding.Casino:
		case eBuilding.Brothel:
		case eBuilding.Lighthouse:
			if (m != null)
				s += "\n" + Trl.Get ("tGold") + ": " + BData.Production (m) + Trl.Get ("tPerWeek");
			else
				s += "\n" + Trl.Get ("tGold") + ": " + BData.Production (type) + Trl.Get ("tPerWeek");		
			break;
		case eBuilding.MerchantGuild:
			// prod is scoped to the whole switch, which lets the ConstructionOffice case reuse it.
			int prod;
			if (m != null)
				prod = BData.Production(m);
			else
				prod = BData.Production(type);
			s += "\n" + Trl.GetFormat ("tMerchantGuildExtraCashPercentFormat", prod.ToString());	
			break;
		case eBuilding.ConstructionOffice:
			if (m != null)
				prod = BData.Production(m);
			else
				prod = BData.Production(type);
			s += "\n" + Trl.GetFormat ("tConstructionOfficeLowerPercentFormat", prod.ToString());			
			break;
		default:
			if (m != null)
				s += "\n" + Trl.Get ("tProduction") + " " + BData.Production (m) + Trl.Get ("tPerWeek");
			else
				s += "\n" + Trl.Get ("tProduction") + " " + BData.Production (type) + Trl.Get ("tPerWeek");				
			break;
		}
		// The note appears only for an unbuilt slot whose prerequisite is still missing.
		if (m == null && pre != eBuilding.num && Player.GetBuildingsInThisBase () [(int)pre] == null)
			s += "\n\n" + Trl.GetFormat ("tBuildPrevBuildingRequired", BData.GetName (pre));
		return s;
	}
	
	public virtual void OnDemolish ()
	{
		string s = Trl.GetFormat ("tDemolishConfirmMsg", BData.GetName (type));
		if (BData.uRubinPrice[(int)type])
			s += "\n" + Trl.Get ("tDemolishRubinsNotReturnedWarning");
		// The confirmation box calls OnDemolishConfirmMsg with the player's answer.
		Mission_UI.MessageBoxNoTranslate (s, true, OnDemolishConfirmMsg, false, false);
	}

	public virtual void OnDemolishConfirmMsg (bool result)
	{    
		if (result) {
			// Uses the manifest from the last InitInt; the demolish button is shown only when that
			// manifest exists.
			Player.RemoveManifest (m);
			BData.Demolish (m);
			if (type == eBuilding.Fort)
				BaseFort.DemolishFort();
			if (type == eBuilding.Lighthouse)
				BaseLighthouse.DemolishLighthouse();
			Player.OnDemolishedBuilding (type);
			Player.RaiseChangesCounter ();
			gameObject.SetActive (false);
			if (hideWindow)
				hideWindow.SetActive (true);
			if (hideWindow2)
				hideWindow2.SetActive (true);		
		}
	}	
	
	public virtual bool CanShowSwitchToConfigAutoMerchant ()
	{
		return Player.IsInBase() && type == eBuilding.MerchantGuild && 
					Player.GetMerchantGuildManifestInThisBase() != null && Player.GetShopManifestInThisBase() != null;
	}

	public virtual void GameCondition_CanShowSwitchToConfigAutoMerchant (GameConditionResult result)
	{
		// Sets the result only to true and never resets it to false.
		if (CanShowSwitchToConfigAutoMerchant())
			result.result = true;
	}
	
	public virtual void OnSwitchToConfigAutoMerchant ()
	{
		if (!CanShowSwitchToConfigAutoMerchant())
			return;
		
		// Closes this panel, reopens the in-game window, simulates a click on the shop button and,
		// if the cargo shop opened, jumps to the warehouse auto-merchant settings.
		gameObject.SetActive (false);		
		IngameUI.GetWindow ().SetActive (true);
		if (buttonOpenShop) {
			buttonOpenShop.SendMessage ("Click");
			if (windowShopCargo.gameObject.activeSelf)
				windowShopCargo.OpenWarehouseConfigAutoMerchantAfterShow ();
		}
	}
}
