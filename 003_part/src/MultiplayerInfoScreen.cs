using UnityEngine;

[System.Serializable]
public class MultiplayerInfoScreen : MonoBehaviour {

	// How to use:
	// This script allows a screen to accept a informations about the other player's state, like "this player is not in room" etc
	// It contains just the screens related functions
	public MultiplayerSession session;
	public TextMesh infoText;

	// Use this for initialization
	public virtual void Start () {
	}
	
	// Update is called once per frame
	public virtual void Update () {
	}
	
	/// <summary>
	/// Activates the screen first so the text change reaches an enabled object; DontRequireReceiver
	/// avoids an error when no script handles TextChanged.
	/// </summary>
	public virtual void Show (string text) {
		gameObject.SetActive(true);
		infoText.text = text;
		infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void OnBack () {
		session.OnBackFromInfoScreen();
	}
}
