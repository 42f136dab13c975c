using UnityEngine;
//Hides the object while the game is paused.
[System.Serializable]
public class HideInPauseMode : MonoBehaviour {

	public GameObject objectToHide;
	
	// Update is called once per frame
	public override void Update () {
		// Checked every frame so the object reappears on resume; an empty field does nothing.
		if(objectToHide) objectToHide.SetActive(Time.timeScale > 0);
	}
	public override void Main () {}
}
