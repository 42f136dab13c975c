using UnityEngine;

/// <summary>
/// Hidden at start, then shown each frame only while the offer wall exists and asks for its button.
/// </summary>
public class OfferWall_OpenButton : MonoBehaviour {
	
	public GameObject button;
	
	// Use this for initialization
	public void Start () {
		button.SetActive(false); 
	}
	
	// Update is called once per frame
	public void Update () {
		var visible = false;
	    if (OfferWall.instance && OfferWall.instance.IsOpenButtonVisible())
			visible = true;

		// Toggling only on change avoids calling SetActive every frame.
		if (visible != button.activeSelf)
			button.SetActive(visible);
	}
}
