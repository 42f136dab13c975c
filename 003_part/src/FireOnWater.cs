/*
 * Applies sail and hull damage to the nearest ship in range on a timer, credited to the party
 * given through InitParty. After a first check one second after Start, it checks every second
 * while a ship is hit and every 2.12 seconds otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class FireOnWater : MonoBehaviour
{
	public float range;
	public float sailDamage;
	public float hullDamage;
	
	private float time;
	private eParty party;
	
	public FireOnWater (){
		this.range = 20.0f;
		this.sailDamage = 1.0f;
		this.hullDamage = 0.5f;
		// Damage is credited to eParty.num unless InitParty is called.
		this.party = eParty.num;
	}
	
	public virtual void  Start (){
		time = Time.time + 1.0f;
	}
	public virtual void InitParty ( eParty p ){
		party = p;
	}
	
	public virtual void Update (){
		if(time <= Time.time){
			Ship ship = ShipsManager.FindNearestShip(this.transform.position, range);
			if(!ship)
				time = Time.time + 2.12f;
			else{
				time = Time.time + 1.0f;
				
				CannonBall.hitPos = this.transform.position;
				
				ship.HitSail(sailDamage, party);
				ship.HitHull(hullDamage, party);
			}
		}
	}
	
	public virtual void  Main (){
	}
}
