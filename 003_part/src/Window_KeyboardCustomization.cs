using UnityEngine;
using System;

/// <summary>
/// The keyboard shortcuts screen. Opened at sea by its shortcut (KeyboardHelp), which hides the
/// in-game panel, it brings that panel back however it is closed.
/// </summary>
[Serializable]
public class Window_KeyboardCustomization : MonoBehaviour
{
	[NonSerialized] private static bool openedFromShortcut;

	/// <summary>
	/// Called by ShipControl just before it opens the screen from the shortcut.
	/// </summary>
	public static void OnOpeningFromShortcut()
	{
		openedFromShortcut = true;
	}

	public virtual void OnDisable()
	{
		if (!openedFromShortcut)
			return;
		openedFromShortcut = false;
		if (IngameUI.GetWindow())
			IngameUI.Show();
	}
}
