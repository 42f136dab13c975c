/*
 * Runs a smuggler trade mission. Start makes the player and the smugglers friends and starts three
 * coroutines that share the smuggler and myShip references and the fight and dealDone flags.
 * SmugglersShip spawns an emptied smuggler ship near the player and marks it with a circle. Idle
 * polls for a slow, close approach and calls MakeDeal. OtherShip later spawns two hostile patrol
 * ships, which blocks any further deal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

[Serializable]
public class Mission_Smuggler : MonoBehaviour 
{
	public GameObject	circle;
	
	private Ship		smuggler;
	private Ship		myShip;
	private bool		dealDone;
	private bool		fight;
	private Renderer	cr;
	
	public virtual void Awake () 
	{
		if (circle) {
			circle.SetActive(false);
			cr = (Renderer)circle.GetComponent(typeof(Renderer));
		}
	}
	
	public virtual void Start () 
	{
		// Friendships are cleared first so that only the player–smuggler pairing holds for this
		// mission.
		Party.ResetFriends();
		Party.SetFriend(eParty.player, eParty.smugglers);
		
		StartCoroutine(SmugglersShip());
		StartCoroutine(Idle());
		StartCoroutine(OtherShip());

		Mission_UI.MessageBox("tMeetSmuggler" , false, null);
	}
	
	public virtual IEnumerator Idle ()
	{
		for(;;) {
			yield return new WaitForSeconds(0.1f);
			
			if (MUI_Fade.IsFading()) continue;
			if (!IngameUI.IsVisible()) continue;
			
			if (!fight && smuggler) {
				// The sum of both hull conditions and the sail condition falling below 3 counts as
				// the player attacking the smuggler: reputation drops, friendship is cleared and
				// the smuggler flees.
				if (smuggler.HullCondition(true) + smuggler.HullCondition(false) + smuggler.SailCondition() < 3) {
					Mission_UI.MessageBox("tSmugglersAttacked", false, null);
					Player.AddReputationSmuggler(-5);
					fight = true;
					Party.ResetFriends();
					smuggler.gameObject.SendMessage("SetBehaviour", eAI.escape);
					if (circle) circle.SetActive(false);
					SoundManager.Play(eSoundFX.mission_failed);
				}
			}
			
			myShip = ShipControl.GetShip();
			// 2500 is a squared distance, so the deal needs the ships within 50 units and the
			// player below 40 knots.
			if (!fight && !dealDone && myShip && smuggler)
				if ((smuggler.transform.position - myShip.transform.position).sqrMagnitude < 2500)
					if (myShip.GetSpeedKN() < 40)
						MakeDeal();
			
			// The marker's renderer is toggled every tick to follow the explMarker setting, while
			// the circle object itself stays active.
			if (circle && cr) cr.enabled = MUI_data.Get(eCheck.explMarker);
		}
	}
	
	public virtual void MakeDeal ()
	{
		// Guards against a second call after the mission has resolved either way.
		if (fight || dealDone) return;
		if (!myShip || !smuggler) return;
		
		eCargo	cargo = Cargo.GetSmugglerCargo(Player.area);
		int		qty = myShip.manifest.hold.GetCount(cargo);

		// The cap is never below 5, even if the smuggler has less room. For example, 12 held with
		// 3 free space sells 5.
		int maxQty = Mathf.Max(5, smuggler.manifest.hold.GetFreeSpaceFor(cargo));
		qty  = Mathf.Min(qty, maxQty);
		if (qty > 0) {
			int price = qty * Cargo.SellPriceSmuggler((int)cargo);
			Player.AddGold(price);
			Player.AddReputationSmuggler(1);
			myShip.manifest.hold.Add(cargo, -qty);
			smuggler.manifest.hold.Add(cargo, qty);
			string message = Trl.Get("tSmugglerDealDone") +" "+ price +" "+ Trl.Get("tcoins");
			Mission_UI.MessageBoxNoTranslate(message, false, null);
			smuggler.gameObject.SendMessage("SetBehaviour", eAI.sailAway);
			dealDone = true;
			GameAnalytics.LogMissionVictory("ship");
			SoundManager.Play(eSoundFX.mission_succeed);
		} else {
			// Arriving with none of the area's smuggler cargo turns the meeting into a fight.
			Mission_UI.MessageBox("tSmugglersNotHappy", false, null);
			Player.AddReputationSmuggler(-1);
			fight = true;
			Party.ResetFriends();
			smuggler.gameObject.SendMessage("SetBehaviour", eAI.escape);
			SoundManager.Play(eSoundFX.mission_failed);
		}
		
		//circle
		if (circle) circle.SetActive(false);
	}
	
	public virtual IEnumerator SmugglersShip ()
	{
		// Waits three frames before polling for the player's ship, then keeps polling each frame
		// until it exists.
		yield return null;
		yield return null;
		yield return null;
		myShip = ShipControl.GetShip();
		while(!myShip) {
			yield return null;
			myShip = ShipControl.GetShip();
		}
	
		int 		shipType = ShipData.GetSmugglerShip(Player.maxMap);
		eParty		party = eParty.smugglers;
		Manifest	manifest = new Manifest();
		manifest.Init(eManifest.ship, shipType);
		Vector3		pos = GetFreeRandomPointAround(myShip.transform.position, 200, 40);
		manifest.SpawnShip(pos, 0);
		smuggler = manifest.ship;
		manifest.ship.SetParty(party);
		// The smuggler holds position until a deal, an attack or a patrol changes its behaviour.
		manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.stay);
		manifest.ship.SetColor(Mission.GetMilitaryColor(party));
		
		//clear cargo
		for (eCargo i = eCargo.chainball; i < eCargo.num; i++)
			manifest.hold.ClearCargo(i);
		
		//circle
		if (circle && smuggler) {
			circle.SetActive(true);
			circle.transform.position = pos;
			// Parenting makes the marker follow the smuggler ship.
			circle.transform.parent = smuggler.transform;
		}
		
		//wind direction
		Vector3	pos1 = ShipControl.GetShip().transform.position;
		// The wind points from the smuggler's spawn point toward the player.
		Weather.SetWindDirection(pos1 - pos);
	}
	
	public virtual IEnumerator OtherShip ()
	{
		// The integer Range gives 4 to 9, so the patrol arrives after 60 to 135 seconds.
		yield return new WaitForSeconds(15 * UnityEngine.Random.Range(4, 10));
	
		while(!IngameUI.IsVisible()) yield return null;
				
		myShip = ShipControl.GetShip();
		while(!myShip) {
			yield return null;
			myShip = ShipControl.GetShip();
		}
		
		int 		shipType = ShipData.GetMilitaryShip(Player.maxMap);
		eParty 		party = Party.GetRandomParty();
		// The player's reputation with the patrol's party drops by 3.
		Player.AddReputation(-3, party);
		
		Manifest 	manifest = new Manifest();
		manifest.Init(eManifest.ship, shipType);

		Vector3		pos = GetFreeRandomPointAround(myShip.transform.position, 400, 60);
		manifest.SpawnShip(pos, 0);
		manifest.ship.SetParty(party);
		manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
		manifest.ship.SetColor(Mission.GetMilitaryColor(party));
		
		// The second patrol ship reuses the same ship type and party and spawns 500 units out.
		pos = GetFreeRandomPointAround(myShip.transform.position, 500, 60);
		manifest = new Manifest();
		manifest.Init(eManifest.ship, shipType);
		manifest.SpawnShip(pos, 0);
	
		manifest.ship.SetParty(party);
		manifest.ship.gameObject.SendMessage("SetBehaviour", eAI.attackWeaker);
		manifest.ship.SetColor(Mission.GetMilitaryColor(party));
		
		Mission_UI.MessageBox("tSmugglersPatrol" , false, null);
		
		// Setting fight stops Idle and MakeDeal from completing a trade.
		fight = true;
		if (smuggler)
			smuggler.gameObject.SendMessage("SetBehaviour", eAI.escape);
		if (circle) circle.SetActive(false);
	}
	
	/// <summary>
	/// Tries up to 100 random directions at exactly searchRadius from pos. Each try sphere-casts
	/// down from sphereRadius+500 over a further 100 past ground level, and the first spot with no
	/// hit is returned with y set to 0. If all tries hit, pos itself is returned. For example, a
	/// sphereRadius of 40 casts from a height of 540 over a distance of 640.
	/// </summary>
	public virtual Vector3 GetFreeRandomPointAround (Vector3 pos, float searchRadius, float sphereRadius)
	{
		Vector3	ret = pos;
		int		tries = 100;
		
		float	maxHeight = sphereRadius + 500;
		float	checkHeight = maxHeight + 100;
		while (tries > 0) {
			tries--;
			RaycastHit	hit = new RaycastHit();
			Vector3		p = pos +  new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)).normalized * searchRadius;
			p.y = maxHeight;
	        if ( !Physics.SphereCast(p, sphereRadius, -Vector3.up, out hit, checkHeight)) {
	        	p.y = 0;
	        	ret = p;
	        	break;
	        }
		}
				
		return ret;
	}
}
