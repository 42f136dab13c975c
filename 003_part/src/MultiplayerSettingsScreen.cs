/*
 * Drives a multiplayer settings panel: when shown it fills the name field, shows or hides the
 * banned-players reset button, and syncs the selected-ships checkbox. A new player name is checked
 * locally, then sent to the server. Back navigation and info messages go through a
 * MultiplayerSession when one is assigned; otherwise this object and an in-game window are
 * toggled. nameBeforeInfo keeps a rejected name so OnEnable can put it back into the field.
 * request marks a pending name change.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MultiplayerSettingsScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public MUI_InputText playerNameInput;

	public GameObject resetBannedPlayersButton;

	public GameObject ingameBackWindow;

	public CloudSave_Checkbox useSelectedShips;

	protected string nameBeforeInfo;

	protected MultiplayerWWW request;

	public MultiplayerSettingsScreen()
	{
		nameBeforeInfo = string.Empty;
	}

	public virtual void OnEnable()
	{
		// A name kept from a rejected attempt is shown once instead of the logged-in name, then
		// cleared so later openings show the stored name again.
		if (nameBeforeInfo.Length > 0)
		{
			playerNameInput.text = nameBeforeInfo;
			nameBeforeInfo = string.Empty;
		}
		else
		{
			playerNameInput.text = CloudSave_UserSession.logged_player_name;
		}
		if ((bool)resetBannedPlayersButton)
		{
			if (Player.netBannedPlayersIDs != null && ((Array)Player.netBannedPlayersIDs).Length > 0)
			{
				resetBannedPlayersButton.SetActive(true);
			}
			else
			{
				resetBannedPlayersButton.SetActive(false);
			}
		}
		if ((bool)useSelectedShips)
		{
			useSelectedShips.isChecked = MUI_data.Get(eCheck.USE_SELECTED_SHIPS);
		}
	}

	public virtual void OnDisable()
	{
		// Clearing request here lets a new name change start after the panel is reopened, since
		// OnChangePlayerName ignores calls while request is set.
		if ((bool)request)
		{
			request.CancelRequest();
			request = null;
		}
	}

	public virtual void OnBack()
	{
		if ((bool)session)
		{
			// An empty name, or one containing either clan tag marker, takes the no-player-name
			// path instead of returning to the start screen.
			if (CloudSave_UserSession.logged_player_name.Length == 0 || CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkBeg) >= 0 || CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkEnd) >= 0)
			{
				session.OnBackFromSettingsNoPlayerName();
			}
			else
			{
				session.OnBackToStartScreen();
			}
		}
		else
		{
			base.gameObject.SetActive(false);
			ingameBackWindow.SetActive(true);
		}
	}

	public virtual void ShowInfoPlayerNameMessage(string msg)
	{
		if ((bool)session)
		{
			session.ShowInfoPlayerNameMessage(msg);
			return;
		}
		base.gameObject.SetActive(false);
		Mission_UI.MessageBoxNoTranslate(msg, false, OnCloseIngameInfoPlayerNameMessage, false, false);
	}

	public virtual void OnCloseIngameInfoPlayerNameMessage(bool ret)
	{
		base.gameObject.SetActive(true);
	}

	public virtual void OnChangePlayerName()
	{
		// Only one name change may be pending, so further submits are ignored until a callback
		// clears request.
		if ((bool)request)
		{
			return;
		}
		playerNameInput.text = playerNameInput.text.Trim();
		// A non-empty name equal to the current one just goes back without contacting the server.
		if (playerNameInput.text.Length > 0 && playerNameInput.text == CloudSave_UserSession.logged_player_name)
		{
			OnBack();
			return;
		}
		// Checks run in order (characters, minimum length, maximum length, bad words), and the
		// first failure shows its message and keeps the typed name for OnEnable.
		string text = CheckValidNameLetters(playerNameInput.text);
		if (text.Length > 0)
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.Get("tNetInvalidCharacterInPlayerNameMessage") + " " + text);
		}
		else if (playerNameInput.text.Length < MultiplayerConfig.minNameLength)
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.GetFormat("tNetTooShortPlayerNameMessageFormat", MultiplayerConfig.minNameLength.ToString()));
		}
		else if (playerNameInput.text.Length > MultiplayerConfig.maxNameLength)
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.GetFormat("tNetTooLongPlayerNameMessageFormat", MultiplayerConfig.maxNameLength.ToString()));
		}
		else if (!MultiplayerSession.FilterBadWordPlayerName(playerNameInput.text))
		{
			nameBeforeInfo = playerNameInput.text;
			ShowInfoPlayerNameMessage(Trl.Get("tNetInaapropriatePlayerNameMessage"));
		}
		else
		{
			request = MultiplayerWWW.ChangePlayerName(playerNameInput.text, CallbackChangePlayerName, CallbackChangePlayerNameError);
		}
	}

	public virtual void CallbackChangePlayerName(bool changed)
	{
		request = null;
		if (changed)
		{
			OnBack();
			return;
		}
		// The server did not change the name, which is reported as the name already being taken.
		nameBeforeInfo = playerNameInput.text;
		ShowInfoPlayerNameMessage(Trl.Get("tNetPlayerNameAlreadyUsed"));
	}

	public virtual void CallbackChangePlayerNameError(MultiplayerWWWErrorCode e)
	{
		// Clearing request allows another attempt; the user is shown no message for this error.
		request = null;
		Debug.Log(RuntimeServices.op_Addition("CallbackGetScoreLeaderboardError: ", e));
	}

	public virtual string CheckValidNameLetters(string name)
	{
		int i = 0;
		string invalid = string.Empty;
		// Example: for "ab#c#", with '#' not among the allowed characters, the result is "##", one
		// entry per occurrence. An empty result means every character passed.
		for (i = 0; i < name.Length; i++)
		{
			if ((name[i] >= 'a' && name[i] <= 'z') || (name[i] >= 'A' && name[i] <= 'Z') || (name[i] >= '0' && name[i] <= '9') || MultiplayerConfig.allowedCharactersInNames.IndexOf(name[i]) >= 0)
			{
				continue;
			}
			invalid = RuntimeServices.op_Addition(invalid, name[i]);
		}
		return invalid;
	}

	public virtual void OnResetBannedPlayers()
	{
		Player.ClearNetBannedPlayersIDs(true);
		if ((bool)resetBannedPlayersButton)
		{
			resetBannedPlayersButton.SetActive(false);
		}
	}

	public virtual void OnSwitchUseSelectedShips(bool on)
	{
		// Saved at once so the choice persists.
		MUI_data.Set((int)eCheck.USE_SELECTED_SHIPS, on);
		MUI_data.Save();
	}

	public virtual void Main()
	{
	}
}
