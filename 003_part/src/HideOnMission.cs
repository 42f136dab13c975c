using UnityEngine;
using System.Collections;

//Removes popup text while the player is on a mission (not in Base or Town).
[System.Serializable]
public class HideOnMission : MonoBehaviour {
	
	public new virtual IEnumerator Start () {
		yield return null;
		// Waits one frame first; the object stays only while in base or town.
		if(!Player.IsInBaseOrTown()) GameObject.Destroy(gameObject);
	}
	public override void Main () {}
}
