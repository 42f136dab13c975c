/*
 * Shows one clan's tag, name and web links and offers leave, manage and member-list actions. Init
 * must run before the object is enabled; it sets the clan id, an optional ClanInfo that is already
 * loaded, and the screen to return to. OnEnable sets what is visible by whether this is the
 * logged-in player's own clan, blanks the fields, and then fills them at once or fetches ClanInfo
 * behind a processing info box. The request field also acts as a busy flag: while it is set, the
 * leave, manage and member-list actions do nothing, and disabling the screen cancels it.
 */
using UnityEngine;

[System.Serializable]
public class MultiplayerClanMainScreen : MonoBehaviour 
{
	public MultiplayerSession session;

    public TextMesh tagValue;
    public TextMesh nameValue;
    public TextMesh publicWWWValue;
    public TextMesh publicWWWUnderscore;
    public TextMesh privateWWWValue;
    public TextMesh privateWWWUnderscore;
    public TextMesh privateWWWLabel;
    public GameObject leaveClanButton;
    public GameObject manageClanButton;
    public GameObject clanMembersButton;

    protected uint clan_id;
    protected UIState backToScreen;
    protected MultiplayerWWW request;
    protected int infoBoxId = -1;
    /// <summary>
    /// Null until set by Init or by a successful fetch; while it is null, the link and member-list
    /// handlers do nothing.
    /// </summary>
    protected ClanInfo clanInfo;

    public virtual void Init(uint clanId, ClanInfo _clanInfo, UIState _backToScreen)
    {
        clan_id = clanId;
        clanInfo = _clanInfo;
        backToScreen = _backToScreen;
    }

    public virtual void OnEnable()
    {
        // The leave button and the private link show only for the player's own clan. FillClanInfo
        // checks the same activeSelf state before it writes the private link.
        if (clan_id == CloudSave_UserSession.logged_clan_id)
        {
            leaveClanButton.SetActive(true);
            privateWWWValue.gameObject.SetActive(true);
            privateWWWLabel.gameObject.SetActive(true);
        }
        else
        {
            leaveClanButton.SetActive(false);
            privateWWWValue.gameObject.SetActive(false);
            privateWWWLabel.gameObject.SetActive(false);
        }

        // The manage button stays hidden until FillClanInfo knows the owner, and then it shows
        // only to the owner's account.
        manageClanButton.gameObject.SetActive(false);
        clanMembersButton.gameObject.SetActive(true);

        tagValue.text = "";
        nameValue.text = "";
        publicWWWValue.text = "";
        publicWWWUnderscore.text = "";
        privateWWWValue.text = "";
        privateWWWUnderscore.text = "";

        // A ClanInfo passed to Init is shown without a request; otherwise the info box stays up
        // until a callback hides it.
        if (clanInfo != null)
            FillClanInfo(clanInfo);
        else
        {
            infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
            request = MultiplayerWWW.GetClanInfo(clan_id, "", GetClanInfoCallbackResult, GetClanInfoCallbackError);
        }
    }

    public virtual void OnDisable()
    {
        if (request)
        {
            request.CancelRequest();
            request = null;
        }

        session.HideInfoBox(infoBoxId);
    }

    public virtual void OnBack()
    {
        session.OnBackFromClanMainScreen(backToScreen);
    }

    public virtual void OnManageClan()
    {
        if (request)
            return;

        session.OnShowSetupClanScreen();
    }

    public virtual void OnLeaveClan()
    {
        if (request)
            return;

        session.ShowMessageBox(Trl.Get("tNetLeaveClanQuestion"), MultiMessageBoxButtons.Yes_No, LeaveClanConfirmResult);
    }

    public virtual void LeaveClanConfirmResult (bool ret)
    {
        // Declining does nothing. Confirming starts the leave request with the same busy flag and
        // info box as the other requests.
        if (!ret) return;

        infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        request = MultiplayerWWW.LeaveClan(LeaveClanCallbackResult, LeaveClanCallbackError);
    }

    public virtual void OnClickPublicWWW()
    {
        if (clanInfo != null && clanInfo.public_www.Length > 0)
        {
            // On a Linux standalone build with the Steam flag set, clicking a link does nothing;
            // elsewhere the stored address is opened with Application.OpenURL.
            if (Platform.linuxStandalone && Platform.steam)
                return;

            Application.OpenURL(clanInfo.public_www);
        }
    }

    public virtual void OnClickPrivateWWW()
    {
        if (clanInfo != null && clanInfo.private_www.Length > 0)
        {
            if (Platform.linuxStandalone && Platform.steam)
                return;

            Application.OpenURL(clanInfo.private_www);
        }
    }

    public virtual void OnShowMembersList()
    {
        if (request)
            return;

        if (clanInfo != null)
            session.ShowClanMembersListScreen(clanInfo, backToScreen);
    }

    /// <summary>
    /// Adds '_' characters under a text until the underscore's rendered width reaches the text's
    /// width, with at most three per character. For "abc", at most 9 are added even if the widths
    /// never meet. Nothing happens if the underscore is missing or inactive, and an empty text
    /// leaves it blank.
    /// </summary>
    public virtual void FillUnderscore(TextMesh text, TextMesh underscore)
    {
        if (underscore && underscore.gameObject.activeSelf)
        {
            underscore.text = "";
            if (text.text.Length > 0)
            {
                int i = 0;
                Renderer renderUnd = underscore.GetComponent<Renderer>();
                Renderer renderCmp = text.GetComponent<Renderer>();
                while (renderUnd.bounds.size.x < renderCmp.bounds.size.x && i < text.text.Length * 3)
                {
                    i++;
                    underscore.text += "_";
                }
            }
        }
	}

    public virtual void FillClanInfo(ClanInfo _clanInfo)
    {
		// The info is kept so the link handlers and the member list can use it later.
		clanInfo = _clanInfo;

        tagValue.text = MultiplayerConfig.ClanTag(clanInfo.tag);
        nameValue.text = clanInfo.name;

        publicWWWValue.text = clanInfo.public_www;
        // TextChanged is sent before FillUnderscore, which measures this label's rendered width.
        publicWWWValue.gameObject.SendMessage("TextChanged");
        FillUnderscore(publicWWWValue, publicWWWUnderscore);

        if (privateWWWValue.gameObject.activeSelf)
        {
            privateWWWValue.text = clanInfo.private_www;
            privateWWWValue.gameObject.SendMessage("TextChanged");
            FillUnderscore(privateWWWValue, privateWWWUnderscore);
        }

        manageClanButton.gameObject.SetActive(clanInfo.owner_id == CloudSave_UserSession.logged_account_id);
    }

    public virtual void GetClanInfoCallbackResult(WWWReplyResult result, ClanInfo _clanInfo)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

		// A null ClanInfo is handled like a failed result.
		if (result == WWWReplyResult.OK && _clanInfo != null)
			FillClanInfo(_clanInfo);
        else
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }

    public virtual void GetClanInfoCallbackError(MultiplayerWWWErrorCode e)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        Debug.Log("GetClanInfoCallbackError: " + e);

        session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }

    public virtual void LeaveClanCallbackResult(WWWReplyResult result)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        if (result == WWWReplyResult.OK)
        {
            // On success the start screen is shown first, and then the OK message.
            session.OnBackToStartScreen();

            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, null);
        }
        else
        {
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
        }
    }

    public virtual void LeaveClanCallbackError(MultiplayerWWWErrorCode e)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        Debug.Log("LeaveClanCallbackError: " + e);

        session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }
}
