/*
 * Keeps one lighthouse model active to match the player's lighthouse level, refreshed through a
 * static instance set in Start, and holds the camera's town anchor on it while it is viewed.
 */
using UnityEngine;

[System.Serializable]
public class BaseLighthouse : MonoBehaviour {
	public GameObject[] lighthouse;

	[System.NonSerialized]
	public static BaseLighthouse instance;

	public virtual void Start() {
		instance = this;

		UpdateLighthouseInternal();
	}

	public static void UpdateLighthouse() {
		if (instance)
			instance.UpdateLighthouseInternal();
	}

	public static void DemolishLighthouse() {
		if (instance)
			instance.UpdateLighthouseInternal();
	}

	public virtual void UpdateLighthouseInternal() {
		for (var i = 0; i < lighthouse.Length; i++)	lighthouse[i].SetActive(false);
		// Level 0 hides all; level n shows element n-1.
		if (Player.GetLighthouseLevel() > 0)	lighthouse[Player.GetLighthouseLevel()-1].SetActive(true);
	}

	public virtual void Update() {
		if (CameraMovement.lookAtBuilding == eBuilding.Lighthouse && CameraMovement.town) {
			CameraMovement.town.position = lighthouse[0].transform.position;
		}
	}
}
