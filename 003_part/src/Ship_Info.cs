/*
 * Runs a ship information panel for the ship currently selected in ShipControl. On enable it sets
 * up the navigation, crew, sail and repair buttons, fills the TextMesh labels with hull, sail,
 * crew, gun, cargo and speed figures, and shows the ship's hold at cargoAnchor one frame later.
 * Update reprints the figures at most about once per second, and at once when the selection
 * changes. The static Text and TextNum helpers turn a Manifest into strings, with or without a
 * translated label, and PrintShip uses several of them. Next/Prev switch ships and then run
 * OnDisable and OnEnable by hand so the hold display and labels are rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Ship_Info : MonoBehaviour
{
	public GameObject nextButton;
	public GameObject prevButton;
	public Transform cargoAnchor;
	public TextMesh title;
	public TextMesh textType;
	public TextMesh weight;
	public TextMesh text;
	public TextMesh text2;
	public TextMesh text3;
	public TextMesh text3b;
	public TextMesh text4;
	public TextMesh text4b;
	public TextMesh text5;
	public TextMesh text5b;
	public TextMesh textOpis;
	public TextMesh textHelpDeadAngle;
	public GameObject stayButton;
	public GameObject sailButton;
	public GameObject noCrewInfo;
	public GameObject repairButton;
	public Window_GiftGiver windowGiftGiver;
	public GameObject windowIndependentMission;
	public CloudSave_Checkbox useInMultiplayer;
	
	Ship ship;
	/// <summary>
	/// Whole seconds of Time.time at the last PrintShip, which Update uses to limit reprints;
	/// Update sets it to -100 to force an immediate reprint.
	/// </summary>
	int time;
	
	 public virtual void  OnEnable (){
		// The arrows appear only when this area holds two or more created ships.
		var canSwitch = Player.GetNumberOfCreatedShipsInThisArea()>1;
		nextButton.SetActive(canSwitch);
		prevButton.SetActive(canSwitch);
		// The anchor is hidden and serves only as the position where the hold is displayed.
		cargoAnchor.GetComponent<Renderer>().enabled = false;
		ship = ShipControl.GetShip();
		textOpis.gameObject.SetActive(false);
		
		// The checkbox is optional and is shown only when the AdvancedMultiplayer check is set.
		if(useInMultiplayer)
			useInMultiplayer.gameObject.SetActive(MUI_data.Get(eCheck.AdvancedMultiplayer));
		
		UpdateButtons();
		
		PrintShip();
		
		StartCoroutine(ShowCargo());
	}
	
	public virtual void NextManifest()
	{
		// Hide the hold of the ship being left before SelectShip changes what GetShip returns.
		ShipControl.GetShip().manifest.hold.Hide();
		
		// Step from the current manifest, skipping manifests whose ship is not set.
		var m = Player.GetNextManifestInThisBase(ship.manifest, null);
		while(!m.ship) m = Player.GetNextManifestInThisBase(m, null);
		
		ShipControl.SelectShip(m.ship);
		
		// Running the handlers by hand refreshes the panel for the newly selected ship, including
		// the one-frame delayed cargo display.
		OnDisable();
		OnEnable();
	}
	
	public virtual void PrevManifest()
	{
		ShipControl.GetShip().manifest.hold.Hide();
		
		var m = Player.GetPrevManifestInThisBase(ship.manifest, null);
		while(!m.ship) m = Player.GetPrevManifestInThisBase(m, null);
		
		ShipControl.SelectShip(m.ship);
		
		OnDisable();
		OnEnable();
	}
	
	public virtual void UpdateButtons()
	{
		// Below the minimum crew, both stay and sail are hidden and the no-crew info is shown;
		// otherwise exactly one of stay or sail appears, depending on activeShip.
		if(ship.manifest.GetCrew() < ShipData.GetMinCrew(ship.manifest.typeID))
		{
			ship.manifest.CheckCrew();
			if(noCrewInfo) noCrewInfo.SetActive(true);
			if(stayButton) stayButton.SetActive(false);
			if(sailButton) sailButton.SetActive(false);
		}
		else
		{
			if(noCrewInfo) noCrewInfo.SetActive(false);
			if(stayButton) stayButton.SetActive(!ship.manifest.activeShip);
			if(sailButton) sailButton.SetActive(ship.manifest.activeShip);
		}
		
		// Repair needs a damaged ship, a shipyard in this base, and the player being in base.
		if(repairButton)
			repairButton.SetActive(ship.manifest.IsShipDamaged() && Player.GetShipyardManifestInThisBase()!=null && Player.IsInBase());
	}
	
	public virtual void StayInPort()
	{
		// Clearing activeShip makes UpdateButtons show the sail button instead of stay; SetSail
		// does the reverse.
		ship.manifest.activeShip = false;
		 UpdateButtons();
	}
	
	public virtual void SetSail()
	{
		ship.manifest.activeShip = true;
		UpdateButtons();
	}
	
	public virtual IEnumerator ShowCargo()
	{
		yield return null; // Wait some time - fix for load form menu
		// The ship may be unset by now. "ShowOpis" names the method below, which takes an int cast
		// to eCargo.
		if(ship)
			ship.manifest.hold.Show(cargoAnchor.position, this.gameObject, "ShowOpis", false);
	}
	
	
	
	public virtual void  OnDisable (){
		if(ShipControl.GetShip()) ShipControl.GetShip().manifest.hold.Hide();
	}
		
	public virtual void  Update (){
		// The selection is compared by reference. Setting time to -100 makes the check below pass
		// at once.
		if(ship != ShipControl.GetShip())
		{
			ship = ShipControl.GetShip();
			time = -100;
		}
		
		// Example: if PrintShip ran at Time.time 12.7, time is 12, so the next reprint comes once
		// Time.time passes 13, about 0.3 s later.
		if(time + 1 < Time.time)
			PrintShip();
	}
	
	public virtual void ShowOpis(int i)
	{
		textOpis.gameObject.SetActive(true);
		textOpis.text = Cargo.GetDescription((eCargo)i);
		// Other components on the text object receive TextChanged and can react to the new text.
		textOpis.gameObject.SendMessage("TextChanged");
	}
	
	public virtual void PrintShip()
	{
		time = (int)Time.time;
		
		var td = ShipData.Get(ship.manifest.typeID);
		title.text = ship.manifest.myName;
		title.gameObject.SendMessage("TextChanged");
		textType.text = ShipData.GetTypeName(ship.manifest.typeID);
		// Used weight / capacity, then the broadside ratio on a second line.
		weight.text = string.Empty + ship.manifest.hold.GetTotalWeight() + " / " + ship.manifest.hold.GetSize();
		weight.text += "\n" + BroadsideRatioTextNum(ship.manifest);
		text.text = SailTextNum(ship.manifest);
		text.text += "\n" + HullTextNum(ship.manifest);
		
		text2.text = CrewTextNum(ship.manifest);
		text2.text += "\n" + GunsTextNum(ship.manifest);
		
		PrintSpeed(ship.manifest);
		
		// The checkbox mirrors the manifest flag here, and OnClickUseInMultiplayer writes it back.
		if(MUI_data.Get(eCheck.AdvancedMultiplayer) && useInMultiplayer)
			useInMultiplayer.isChecked = ship.manifest.useInMultiplayer;
		
	}
	
	public static string HullText(Manifest m)
	{
		return Trl.Get("tHull") + " " + HullTextNum(m);
	}
	
	public static string HullTextNum(Manifest m)
	{
		var hull = ShipData.GetHull(m);
		// Printed as "hullLeft + hull", for example "120 + 30".
		return string.Empty + m.hullLeft + " + " + m.hull;
	}
	
	public static string SailText(Manifest m)
	{
		return Trl.Get("tSail") + " " + SailTextNum(m);
	}
	
	public static string SailTextNum(Manifest m)
	{
		var td = ShipData.Get(m.typeID);
		return string.Empty + m.sail + " + " + m.sailBack;
	}
	
	public static string CrewText(Manifest m)
	{
		return Trl.Get("tCrew") + " " + CrewTextNum(m);
	}
	
	public static string CrewTextNum(Manifest m)
	{
		var td = ShipData.Get(m.typeID);
		// Only the count is shown when the crew equals ShipData.GetCrew; otherwise "current /
		// full", for example "40 / 60".
		if(m.crew == ShipData.GetCrew(m))
			return string.Empty + m.crew;
		else
			return string.Empty + m.crew + " / " + ShipData.GetCrew(m);
	}
	
	public static string MinCrewText(Manifest m)
	{
		return Trl.Get("tMinCrew") + " " + ShipData.GetMinCrew(m.typeID);
	}
	
	public static string GunsText(Manifest m)
	{
		var td = ShipData.Get(m.typeID);
		return Trl.Get("tGunsE") + " " + GunsTextNum(m);
	}
	
	public static string GunsTextNum(Manifest m)
	{
		var td = ShipData.Get(m.typeID);
		
		// The expected gun count depends on whether the front and back cannon upgrades are
		// installed.
		bool frontGuns = m.upgrade.Has((int)eUpgrade.cannonFront);
		bool backGuns = m.upgrade.Has((int)eUpgrade.cannonBack);
		var g = m.GetTotalGunsCount();
		var g2 = td.GetTotalGunsCount(frontGuns,backGuns);
		
		// When the count matches, it is split into base and upgrade guns. Example: base 20 and
		// total 24 gives g2 = 4 and g = 20, so "20 + 4"; without upgrades it gives "20". A
		// mismatch prints "current / expected", for example "18 / 24".
		if(g==g2)
		{
			g2 = g - td.GetTotalGunsCount(false,false);
			g -= g2;
				
			if(g2==0)
				return string.Empty + g;
			else
				return string.Empty + g + " + " + g2;
		}
		else
			return string.Empty + m.GetTotalGunsCount() + " / " + td.GetTotalGunsCount(frontGuns,backGuns);
	}
	
	public static string CargoText(Manifest m, bool addcurr)
	{
		var td = ShipData.Get(m.typeID);
		// addcurr chooses between capacity alone and "weight / capacity".
		if(!addcurr)
			return Trl.Get("tCargoE") + " " + m.hold.GetSize();
		else
			return Trl.Get("tCargoE") + " " + m.hold.GetTotalWeight() + " / " + m.hold.GetSize();
	}
	
	public static string CargoTextNum(Manifest m, bool addcurr)
	{
		var td = ShipData.Get(m.typeID);
		if(!addcurr)
			return string.Empty + m.hold.GetSize();
		else
			return string.Empty + m.hold.GetTotalWeight() + " / " + m.hold.GetSize();
	}
	
	public static string CargoTextNum(Manifest m)
	{
		var td = ShipData.Get(m.typeID);
		return string.Empty + m.hold.GetTotalWeight() + " / " + m.hold.GetSize();
	}
	
	public static string BroadsideRatioTextNum(Manifest m)
	{
		return ShipData.GetBroadsideRatioText(m);
	}
	
	public static string CargoText(Manifest m)
	{
		return CargoText(m,true);
	}
	
	public static string SpeedText(Manifest m)
	{
		return SpeedText(m,true);
	}
	
	public static string SpeedText(Manifest m, bool widespace)
	{
		var td = ShipData.Get(m.typeID);
		int speedX;
		int speedY;
		// A live ship supplies its nominal speed; otherwise the type's base speed is used.
		if(m.ship)
		{
			Vector3 s = m.ship.GetNominalSpeed();
			// Speeds are scaled by 10 and truncated, so 7.36 becomes 73 and prints "7.3", while
			// 8.0 prints "8".
			speedX = (int)(s.x*10);
			speedY = (int)(s.y*10);
		}
		else
		{
			speedX = (int)(td.speed.x*10);
			speedY = (int)(td.speed.y*10);
		}
		
		string sx;
		if(speedX%10==0)
			sx = string.Empty + (speedX/10);
		else
			sx = string.Empty + (speedX/10) + "." + (speedX%10);
		
		
		string sy;
		if(speedY%10==0)
			sy = string.Empty + (speedY/10);
		else
			sy = string.Empty + (speedY/10) + "." + (speedY%10);
		
		// widespace puts three spaces after the label instead of one.
		return (Trl.Get("tSpeed") + (widespace ? "   " : " ") + sx + " / " + sy +" kn");
	}
	
	public virtual void PrintSpeed(Manifest m)
	{
		var td = ShipData.Get(m.typeID);
		int speedX;
		int speedY;
		if(m.ship)
		{
			Vector3 s = m.ship.GetNominalSpeed();
			// Unlike SpeedText, this rounds, so 7.36 becomes 74 and prints "7.4"; the two can
			// differ by 0.1.
			speedX = Mathf.RoundToInt(s.x*10);
			speedY = Mathf.RoundToInt(s.y*10);
		}
		else
		{
			speedX = Mathf.RoundToInt(td.speed.x*10);
			speedY = Mathf.RoundToInt(td.speed.y*10);
		}
		
		string sx;
		if(speedX%10==0)
			sx = string.Empty + (speedX/10);
		else
			sx = string.Empty + (speedX/10) + "." + (speedX%10);
		
		string sy;
		if(speedY%10==0)
			sy = string.Empty + (speedY/10);
		else
			sy = string.Empty + (speedY/10) + "." + (speedY%10);
		
		// The dead angle is doubled and rounded, for example 22.4 gives 45. text3 shows it unless
		// the type has a steam speed, which is shown there instead.
		var da = Mathf.RoundToInt(td.GetDeadAngle(m)*2);
		var das = string.Empty + da;
		
		if(td.steamSpeed > 0)
		{
			text3.text = string.Empty + td.steamSpeed + " kn";
			if(text3b)text3b.text = string.Empty + td.steamSpeed + " kn";
		}
		else
		{
			text3.text = " " + das + "°";
			if(text3b)text3b.text = " " + das + "°";
		}
		// text4 gets the y speed and text5 the x speed with "kn"; the b labels are optional
		// copies.
		text4.text = string.Empty + sy;
		if(text4b)text4b.text = string.Empty + sy;
		
		text5.text = string.Empty + sx + " kn";
		if(text5b)text5b.text = string.Empty + sx + " kn";
		
		if(textHelpDeadAngle)
		{
			// Unity does not send messages to inactive objects, so the parent is switched on for
			// TextChanged and then returned to its earlier state.
			var wasActive = textHelpDeadAngle.transform.parent.gameObject.activeSelf;
			textHelpDeadAngle.transform.parent.gameObject.SetActive(true);
			if(td.steamSpeed > 0)
				textHelpDeadAngle.text = Trl.Get("tStatInfoSteamSpeed");
			else
				textHelpDeadAngle.text = Trl.Get("tStatInfoDeadAngle");
			textHelpDeadAngle.SendMessage("TextChanged");
			textHelpDeadAngle.transform.parent.gameObject.SetActive(wasActive);
		}
	}
	
	public virtual void OnShowGiftGiverWindow()
	{
		// Passes the displayed ship to the gift giver window if one is assigned.
		if(windowGiftGiver) windowGiftGiver.SetGivingShip(ship);
	}
	
	public virtual void OnShowNoGiftGiverInfoWindow()
	{
		StartCoroutine(Mission_UI.Instance().MessageBoxNoTranslate3(Trl.Get("tGiftGiverBuyGiftGiverInfo"), false,
			Mission_UI.Instance().ShowIAPShopCallback, false, false, false, true, true));
		// The panel closes after the message box coroutine starts.
		this.gameObject.SetActive(false);
	}
	
	public virtual void GameCondition_CanShowSendShipToMission(GameConditionResult result) {result.result = true;}
	
	public virtual void OnClickSendShipToMission()
	{
		// The panel closes first; then a message or the independent mission window follows.
		this.gameObject.SetActive(false);
		
		if(ShipData.IsPremium(ship.manifest, true) && !Player.indepMiss_AllowPremiumShips)
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tPremiumShipsCannotBeSendToIndependentMissionInfo"), false, null);
		else
		{
			// The required crew is a percentage of the full crew, truncated: 45% of 25 gives
			// 11.25, so 11.
			var crew = (int)(Player.indepMiss_RequiredCrewPercent * ShipData.GetCrew(ship.manifest)/100.0f); 
			if(ship.manifest.GetCrew() < crew)
				Mission_UI.MessageBoxNoTranslate(Trl.GetFormat("tSendToIndependentMissionNoCrew", crew.ToString()), false, null);
			else
				windowIndependentMission.SetActive(true);
		}
	}
	
	public virtual void OnClickUseInMultiplayer()
	{
		// Writes the checkbox state back to the manifest, but only when both a ship and the
		// checkbox exist.
		if(ship && useInMultiplayer)
			ship.manifest.useInMultiplayer = useInMultiplayer.isChecked;
	}
	
	public virtual void Main(){}
}
