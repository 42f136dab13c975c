using UnityEngine;
//Removes Popup text when the player is not in Town.
[System.Serializable]
public class HideNotInTown : MonoBehaviour {
	
	// Use this for initialization
	public override void Start () {
		// Checked in the first Start call with no frame delay; Destroy removes the object
		// permanently.
		if(!Player.IsInTown()) GameObject.Destroy(gameObject);
	}
	
	public override void Main () {}
}
