/*
 * Freezes and restores game time through Time.timeScale, but only outside multiplayer; pausing is
 * skipped during a fade, and destroying the component unpauses.
 */
using UnityEngine;
using System;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class Pause : MonoBehaviour
{
	public virtual void PauseOn()
	{
		if (!MultiplayerGame.instance)
		{
			if (MUI_Fade.IsFading())
			{
				return;
			}

			Time.timeScale = 0;
		}
	}

	public virtual void PauseOff()
	{
		if (!MultiplayerGame.instance)
		{
			Time.timeScale = 1f;
		}
	}

	public virtual void OnDestroy()
	{
		PauseOff();
	}

	public virtual void Main()
	{
	}
}
