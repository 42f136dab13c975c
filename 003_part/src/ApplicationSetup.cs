/*
 * On Awake, targets 100 fps on desktop and Windows Store builds, 30 otherwise, and disables screen
 * sleep.
 */
using UnityEngine;

[System.Serializable]
public class ApplicationSetup : MonoBehaviour {
	public virtual void Awake() {
		if (Platform.winStore || Platform.winStandalone || Platform.macOsStandalone || Platform.linuxStandalone)
			Application.targetFrameRate = 100;
		else
			Application.targetFrameRate = 30;
		Screen.sleepTimeout = -1;
	}
}
