using UnityEngine;
using System.Collections;

//Removes popup when the player is in Base or Town.
[System.Serializable]
public class HideWhenNoRepairKit : MonoBehaviour {
	
	public new virtual IEnumerator Start () {
		yield return null;
		// Waits one frame first; the object is destroyed in base or town and stays on missions.
		if(Player.IsInBaseOrTown()) GameObject.Destroy(gameObject);
	}
	public override void Main () {}
}
