/*
 * Sends a clan invitation to a player named by the email or account name typed into emailInput.
 * OnSendInvitation turns entered text that has no '@' into a numeric account id when
 * GetAccountIDFromStringUID recognizes it, and drops a repeat of the last target. It then shows a
 * processing info box and starts the web request; the result or error callback clears the request,
 * hides the box and shows a message. Init sets the screen that OnBack returns to, and disabling
 * the screen cancels a pending request.
 */
using UnityEngine;

[System.Serializable]
public class MultiplayerClanInviteScreen : MonoBehaviour 
{
	public MultiplayerSession session;
    public TextMesh titleText;
    public MUI_InputText emailInput;

    protected UIState backToScreen;

    protected MultiplayerWWW request;
    protected int infoBoxId = -1;
    /// <summary>
    /// Holds the last target sent. It is cleared only in OnEnable, so sending the same target
    /// again, even after an error, is ignored until the screen is shown again.
    /// </summary>
    protected string lastSendEmail = "";

    public virtual void Init(UIState _backToScreen)
    {
        backToScreen = _backToScreen;
    }

    public virtual void OnEnable()
    {
        // The title shows the logged-in player's clan tag, formatted through
        // MultiplayerConfig.ClanTag.
        titleText.text = Trl.GetFormat("tNetInviteToClanTitle", MultiplayerConfig.ClanTag(CloudSave_UserSession.logged_clan_tag));
        titleText.SendMessage("TextChanged");
        emailInput.text = "";
        lastSendEmail = "";
    }

    public virtual void OnDisable()
    {
        // A request still pending when the screen closes is cancelled and dropped; the info box is
        // hidden in every case.
        if (request)
        {
            request.CancelRequest();
            request = null;
        }

        session.HideInfoBox(infoBoxId);
    }

    public virtual void OnBack()
    {
        session.OnBackFromClanInviteScreen(backToScreen);
    }

    public virtual void OnSendInvitation()
    {
        string playerAccNameOrEmail = emailInput.text;
        if (playerAccNameOrEmail.Length == 0) return;

        // Only text without an '@' is tried as an account name. If the lookup fails, the typed
        // text is sent unchanged; an account name that resolves to id 42 is sent as "42".
        if (playerAccNameOrEmail.IndexOf("@", System.StringComparison.Ordinal) < 0)
        {
            uint accountId = 0;
            if (CloudSave_UserSession.GetAccountIDFromStringUID(playerAccNameOrEmail, ref accountId))
                playerAccNameOrEmail = accountId.ToString();
        }
        
        // The compare runs after the conversion, so an account name and its numeric id count as
        // the same target.
        if (playerAccNameOrEmail == lastSendEmail) return;
        lastSendEmail = playerAccNameOrEmail;

        infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        request = MultiplayerWWW.SendInviteToClan(playerAccNameOrEmail, SendInviteCallbackResult, SendInviteCallbackError);
    }

    public virtual void SendInviteCallbackResult(WWWReplyResult result)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        // Each known invite result gets its own localized message, and the member-limit message is
        // formatted with the current maximum. Any other result gets the generic error.
        if (result == WWWReplyResult.OK)
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, null);
        else if (result == WWWReplyResult.SendInviteToClan_PlayerNotFound)
            session.ShowMessageBox(Trl.Get("tNetInviteToClanResultPlayerNotFound"), MultiMessageBoxButtons.Close, null);
        else if (result == WWWReplyResult.SendInviteToClan_PlayerAlreadyInThisClan)
            session.ShowMessageBox(Trl.Get("tNetInviteToClanResultPlayerAlreadyInThisClan"), MultiMessageBoxButtons.Close, null);
        else if (result == WWWReplyResult.SendInviteToClan_PlayerAlreadyInOtherClan)
            session.ShowMessageBox(Trl.Get("tNetInviteToClanResultPlayerAlreadyInOtherClan"), MultiMessageBoxButtons.Close, null);
        else if (result == WWWReplyResult.SendInviteToClan_ReachedMaximumNumberOfMembers)
            session.ShowMessageBox(Trl.GetFormat("tNetMessageCantInviteMaxPlayersReached", MultiplayerConfig.GetMaxClanMembersCount().ToString()), MultiMessageBoxButtons.Close, null);

        else
        {
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
        }
    }

    public virtual void SendInviteCallbackError(MultiplayerWWWErrorCode e)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        Debug.Log("SendInviteCallbackError: " + e);

        session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }
}
