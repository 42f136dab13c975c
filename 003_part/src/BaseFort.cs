/*
 * Shows the fort model for the player's fort level through a static instance set in Start, and
 * moves the camera's town anchor onto the fort while it is viewed.
 */
using UnityEngine;

[System.Serializable]
public class BaseFort : MonoBehaviour {
	public GameObject[] fort;

	[System.NonSerialized]
	public static BaseFort instance;

	public virtual void Start() {
		instance = this;

		UpdateFortInternal();
	}

	public static void UpdateFort() {
		if (instance)
			instance.UpdateFortInternal();
	}

	public static void DemolishFort() {
		if (instance)
			instance.UpdateFortInternal();
	}

	public virtual void UpdateFortInternal() {
		for (var i = 0; i < fort.Length; i++)	fort[i].SetActive(false);
		// Level 0 leaves every model hidden; level n shows element n-1.
		if (Player.GetFortLevel() > 0)	fort[Player.GetFortLevel()-1].SetActive(true);
	}

	public virtual void Update() {
		if (CameraMovement.lookAtBuilding == eBuilding.Fort && CameraMovement.town) {
			CameraMovement.town.position = fort[0].transform.position;
		}
	}
}
