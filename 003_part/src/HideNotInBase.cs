using UnityEngine;

// Removes Popup when the player is not in Base.
[System.Serializable]
public class HideNotInBase : MonoBehaviour {
	
	// Use this for initialization
	public override void Start () {
		// Checked in the first Start call with no frame delay; Destroy removes the object
		// permanently.
		if(!Player.IsInBase()) GameObject.Destroy(gameObject);
	}
	
	// Update is called once per frame
	public override void Update () {
	
	}
	public override void Main () {}
}
