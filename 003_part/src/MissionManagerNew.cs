/*
 * Hands out missions when a scene begins: after twelve frames, if the player is in a base or town,
 * holds no missions and has reached task 14, AddMission runs once, or twice below level 6.
 * AddMission picks a rumor index from task progress and level, and Rummors turns that index into a
 * generated mission.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MissionManagerNew : MonoBehaviour
{
	
	public new virtual IEnumerator Start ()
	{
		for (int i = 0; i < 12; i++)
			yield return null;
		if (!Player.IsInBaseOrTown ())
			yield break;
		if (Player.GetMissionsNum () > 0)
			yield break;
		if (Player.task < 14)
			yield break;
		
		AddMission();
		if (Player.GetLevel () < 6) {
			AddMission();
		}
		
		
	}
	
	public static Mission Rummors (int b)
	{
		// Indices 0 to 8 name mission kinds; any other value is cast straight to eMission.
		if(b == 0)
			return Player.GenerateMission (eMission.cargo);
		else if(b == 1)
			return Player.GenerateMission (eMission.intercept);
		else if(b == 2)
			return Player.GenerateMission (eMission.fight);
		else if(b == 3)
			return Player.GenerateMission (eMission.convoy);
		else if(b == 4)
			return Player.GenerateMission (eMission.smuggler);
		else if(b == 5)
			return Player.GenerateMission (eMission.helpMerchant);
		else if (b == 6)
			return Player.GenerateMission (eMission.killPirates);
		else if (b == 7)
			return Player.GenerateMission (eMission.taxShip);
		else if (b == 8)
			return Player.GenerateMission (eMission.slaveShip);
		else
			return Player.GenerateMission ((eMission)b);
	}
	
	public static bool AddMission ()
	{
		Mission m;
		if(Player.task <= 16){
			m = Rummors(0);
		}
		else if(Player.GetLevel() == 1){
			// The upper bound of Random.Range is exclusive, so level 1 draws only cargo or
			// intercept.
			m = Rummors(Random.Range(0, 2));
		}
		else if(Player.GetLevel() == 2){
			m = Rummors(Random.Range(0, 3));
		}
		else {
			int x = Random.Range(0, 9);
			// Without the smuggler skill, smuggler (4) is rerolled into 0 to 3.
			if(x == 4 && !Player.upgrade.Has((int)eSkill.smuggler))
				x = Random.Range(0, 4);
			// Freelancers reroll indices 5 to 7 into intercept, fight or convoy.
			if(x >= 5 && x <= 7 && Player.homeParty == eParty.freelancer)
				x = Random.Range(1, 4);
			m = Rummors(x);
		}
		return m != null;
	}
	
	public virtual void Main ()
	{
	}
}
