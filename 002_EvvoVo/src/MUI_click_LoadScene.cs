/*
 * When Click runs, it loads the scene named by sceneName through SceneManager; an empty name does
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MUI_click_LoadScene : MonoBehaviour {
	public string sceneName = string.Empty;

	void Click() {
		if(sceneName != string.Empty) {
			SceneManager.LoadScene(sceneName);
		}
     }
}
