using UnityEngine;
using System;

/// <summary>
/// The colour effects settings window of the game scene (Mission_UI.windowSettingsCustomColorFX).
/// To show a colour style the scene is loaded again with that style's ambient; the window then
/// opens again by itself after the load (SceneBuilder reads openOnLevelLoad).
/// </summary>
[Serializable]
public class Window_CustomColorFX : MonoBehaviour
{
	/// <summary>
	/// Set while the scene reloads for a preview; the window opening again clears it.
	/// </summary>
	[NonSerialized] public static bool openOnLevelLoad;

	public virtual void OnEnable()
	{
		openOnLevelLoad = false;
	}

	/// <summary>
	/// Reloads the game scene with the ambient of the colour style (an eColorSetupMaterial, sent
	/// by the style buttons).
	/// </summary>
	public virtual void ShowColorStyle(int style)
	{
		SceneBuilder.forceNextLoadColorSetup = (eColorSetupMaterial)style;
		openOnLevelLoad = true;
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, false);
	}
}
