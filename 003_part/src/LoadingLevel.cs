using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Loads the game's scenes by name. With fade the screen fades out first (MUI_Fade) and the scene
/// loads when the fade is done, through a short-lived object that carries this component.
/// </summary>
[System.Serializable]
public class LoadingLevel : MonoBehaviour
{
	[System.NonSerialized]
	public static string levelMainMenu = "MainMenu";
	[System.NonSerialized]
	public static string levelGame = "Game";
	/// <summary>
	/// The treasure island, where the sailor walks and digs (TreasureIsland).
	/// </summary>
	[System.NonSerialized]
	public static string levelTreasureIsland = "TreasureIsland";
	private const float fadeTime = 1f;
	private string level;

	public static void LoadLevel(string level, bool fade)
	{
		if (!fade)
		{
			SceneManager.LoadScene(level);
			return;
		}
		// WaitForSeconds runs on scaled time and would never end while the game is paused.
		if (Time.timeScale == 0f) Time.timeScale = 1f;
		MUI_Fade.Out(fadeTime);
		LoadingLevel loader = new GameObject("LoadingLevel").AddComponent<LoadingLevel>();
		loader.level = level;
	}

	public virtual IEnumerator Start()
	{
		yield return new WaitForSeconds(fadeTime);
		SceneManager.LoadScene(level);
	}
}
