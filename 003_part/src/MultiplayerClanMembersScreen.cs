/*
 * Lists the members of a clan as rows cloned from template objects, with a remove button on each
 * row for the owner, and handles invites and removals. OnEnable hides the templates, clears
 * earlier rows and requests the member list. FillClanMembers then puts the owner first, caches ids
 * and names by row, clones and places the row objects, and grows the background and scroller when
 * the rows pass lastLine. A removal runs through a confirmation, the removal request, an OK
 * message and then a fresh member request. Init must supply the ClanInfo first, because OnEnable
 * reads it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MultiplayerClanMembersScreen : MonoBehaviour 
{
	public MultiplayerSession session;

    public TextMesh labelText;
    public GameObject removeButton;
    public GameObject nameText;
    public GameObject pointsText;
    public GameObject gamesText;
    public GameObject nextLine;
    public GameObject lastLine;
    public GameObject bkg;
    public MUI_Scroll scroller;
	public GameObject inviteButton;

    protected ClanInfo clanInfo;
    protected UIState backToScreen;
	protected MultiplayerWWW request;
    protected int infoBoxId = -1;
    protected float bkgInitScaleY;
    protected float bkgInitPositionY;
    protected List<GameObject> createdItems = new List<GameObject>(); // remove only created items

    /// <summary>
    /// Filled in display order with the owner first, so a row index from a remove button indexes
    /// both arrays directly.
    /// </summary>
    protected uint [] accountsIds;
    protected string [] playersNames;
    /// <summary>
    /// Set in OnRemovePlayer and read when the confirmation comes back, so the chosen id outlives
    /// the message box.
    /// </summary>
    protected uint removePlayerId;

    public virtual void Init(ClanInfo _clanInfo, UIState _backToScreen)
    {
        clanInfo = _clanInfo;
        backToScreen = _backToScreen;
    }

    public virtual void Awake()
    {
    }

    public virtual void OnEnable()
    {
        // An active remove-button template marks the first enable. The background's original y
        // scale and position are captured then and the templates are hidden, so later enables keep
        // those values. The templates must start active in the scene, or the stored values stay 0
        // and ClearList scales the background to zero height.
        if (removeButton.activeSelf)
        {
            bkgInitScaleY = bkg.transform.localScale.y;
            bkgInitPositionY = bkg.transform.localPosition.y;

            removeButton.SetActive(false);
            nameText.SetActive(false);
            pointsText.SetActive(false);
            gamesText.SetActive(false);
            nextLine.SetActive(false);
            lastLine.SetActive(false);
        }

        ClearList();

        // The invite button shows only to the clan owner.
        inviteButton.SetActive(clanInfo.owner_id == CloudSave_UserSession.logged_account_id);

        labelText.text = Trl.GetFormat("tNetMembersOfClanLabel", MultiplayerConfig.ClanTag(clanInfo.tag));
        labelText.gameObject.SendMessage("TextChanged");

		infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        // This request uses the same info box and busy flag as the removal flow.
        request = MultiplayerWWW.GetClanMembers(clanInfo.clan_id, 0, GetClanMembersCallbackResult, GetClanMembersCallbackError);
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
        session.ShowClanMainScreen(clanInfo.clan_id, clanInfo, backToScreen);
    }

    public virtual void OnRemovePlayer(int idx)
    {
        // Remove clicks are ignored while any request is pending, and idx must lie within the
        // cached list.
        if (request)
            return;

        if (accountsIds == null || idx < 0 || idx >=  accountsIds.Length)
            return;

        if (clanInfo.owner_id != CloudSave_UserSession.logged_account_id ||
            accountsIds[idx] == clanInfo.owner_id)
            return; // owner can't remove himself

        // The id is kept for the confirmation callback, and the question names the player from the
        // same row index.
        removePlayerId = accountsIds[idx];

        session.ShowMessageBox(Trl.GetFormat("tNetRemovePlayerFromClanQuestion", playersNames[idx]), MultiMessageBoxButtons.Yes_No, RemovePlayerQuestionMessageBoxCallback); 
    }

    public virtual void RemovePlayerQuestionMessageBoxCallback (bool ret)
    {
        if (!ret) return;

	    infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        request = MultiplayerWWW.RemovePlayerFromClan(removePlayerId, RemovePlayerCallbackResult, RemovePlayerCallbackError);
    }

	public virtual void OnInviteToClan()
	{
		if (clanInfo.owner_id != CloudSave_UserSession.logged_account_id)
		    return;

        // The member limit is checked against the last loaded list. Before any list has arrived,
        // accountsIds is null and the invite screen opens directly.
        if (accountsIds != null && accountsIds.Length >= MultiplayerConfig.GetMaxClanMembersCount())
            session.ShowMessageBox(Trl.GetFormat("tNetMessageCantInviteMaxPlayersReached", MultiplayerConfig.GetMaxClanMembersCount().ToString()), MultiMessageBoxButtons.Close, null);
        else
		    session.ShowInviteToClanScreen(UIState.clanMembersScreen);
	}

    public virtual void FillClanMembers(int type, LeaderboardScore[] leaderboard)
    {
        ClearList();

        // find owner and move him to head of the leaderboard
        for (int i = 0; i < leaderboard.Length; i++)
        {
            // The entries before the owner each move down one place, the owner goes to index 0,
            // and the others keep their order: A, B, Owner, C becomes Owner, A, B, C. This changes
            // the caller's array in place; if the owner is not in the list, the order stays as
            // received.
            if (leaderboard[i].account_id == clanInfo.owner_id)
            {
                if (i != 0)
                {
                    LeaderboardScore tmpRec = leaderboard[i];
                    for (; i > 0; i--) leaderboard[i] = leaderboard[i-1];
                    leaderboard[0] = tmpRec;
                }
                break;
            }
        }

        // Row pitch is the vertical gap between the nextLine and nameText templates. Row i sits at
        // its template's y plus fpY times i.
        float fpY = nextLine.transform.localPosition.y - nameText.transform.localPosition.y;

        accountsIds = new uint[leaderboard.Length];
        playersNames = new string[leaderboard.Length];

        for (int i = 0; i < leaderboard.Length; ++i)
        {
            accountsIds[i] = leaderboard[i].account_id;
            playersNames[i] = leaderboard[i].playerName;

            // Remove buttons are cloned only when the viewer owns the clan, and only for rows
            // other than the owner's. Each gets its row index through MUI_SetParam, the index
            // OnRemovePlayer expects.
            if (clanInfo.owner_id == CloudSave_UserSession.logged_account_id &&
                leaderboard[i].account_id != clanInfo.owner_id)
            {
                Vector3 pos = removeButton.transform.localPosition;
                pos.y += fpY * i;

                // Each clone is parented under its template's parent, given the template's local
                // position offset and scale, and activated explicitly, since the templates are
                // inactive by now.
                GameObject go = (GameObject)Instantiate(removeButton, Vector3.zero, removeButton.transform.rotation);
                go.transform.parent = removeButton.transform.parent;
                go.transform.localPosition = pos;
                go.transform.localScale = removeButton.transform.localScale;
                go.SetActive(true);
                go.SendMessage("MUI_SetParam", i);

                createdItems.Add(go);
            }

            {
                Vector3 pos = nameText.transform.localPosition;
                pos.y += fpY * i;

                GameObject go = (GameObject)Instantiate(nameText, Vector3.zero, nameText.transform.rotation);
                ((TextMesh)go.GetComponent(typeof(TextMesh))).text = leaderboard[i].playerName;
                go.transform.parent = nameText.transform.parent;
                go.transform.localPosition = pos;
                go.transform.localScale = nameText.transform.localScale;
                go.SetActive(true);

                createdItems.Add(go);
            }

            {
                Vector3 pos = pointsText.transform.localPosition;
                pos.y += fpY * i;

                GameObject go = (GameObject)Instantiate(pointsText, Vector3.zero, pointsText.transform.rotation);
                ((TextMesh)go.GetComponent(typeof(TextMesh))).text = leaderboard[i].points.ToString();
                go.transform.parent = pointsText.transform.parent;
                go.transform.localPosition = pos;
                go.transform.localScale = pointsText.transform.localScale;
                go.SetActive(true);

                createdItems.Add(go);
            }

            {
                Vector3 pos = gamesText.transform.localPosition;
                pos.y += fpY * i;

                GameObject go = (GameObject)Instantiate(gamesText, Vector3.zero, gamesText.transform.rotation);
                ((TextMesh)go.GetComponent(typeof(TextMesh))).text = leaderboard[i].gamesCnt.ToString();
                go.transform.parent = gamesText.transform.parent;
                go.transform.localPosition = pos;
                go.transform.localScale = gamesText.transform.localScale;
                go.SetActive(true);

                createdItems.Add(go);
            }
        }

        Vector3 pos1 = nameText.transform.localPosition;

        // pos2 starts at the last row's y. The background and scroller change only when that row
        // reaches or passes lastLine; otherwise they keep the sizes ClearList reset.
        Vector3 pos2 = pos1;
        pos2.y += fpY * (leaderboard.Length - 1);

        if (pos2.y <= lastLine.transform.localPosition.y)
        {
            pos2.y += fpY;
            
            // The background grows by the distance from one row past the last to lastLine, divided
            // by the parent's y scale, and is then moved by half of that growth. Example: nameText
            // at y 0, fpY -1, lastLine at -5, parent scale 1, initial scale 6 and 8 members. pos2
            // goes to -7 and then -8, h is 9, and the position moves 1.5 below its initial value.
            float h = bkgInitScaleY + Mathf.Max(lastLine.transform.localPosition.y - pos2.y, 0) / bkg.transform.parent.transform.localScale.y;
            bkg.transform.localScale = new Vector3(bkg.transform.localScale.x, h, bkg.transform.localScale.z);

            float p = bkgInitPositionY - (bkg.transform.localScale.y - bkgInitScaleY) / 2;
            bkg.transform.localPosition = new Vector3(bkg.transform.localPosition.x, p, bkg.transform.localPosition.z);
            
            bkg.SendMessage("Calculate");
            
            // Two rows further on, the distance left to lastLine sets the scroll height, and
            // SetSize gets twice that. In the example, pos2 becomes -10, s.y is 5 and the scroller
            // gets 10.
            pos2.y += fpY * 2;
            
            Vector2 s = new Vector2();
            s.y = Mathf.Max(lastLine.transform.localPosition.y - pos2.y, 0) / bkg.transform.parent.transform.localScale.y;

            scroller.SetSize(s * 2);
            scroller.SetSizeMinY(0);
        }
    }

    public virtual void ClearList()
    {
        // Only clones are destroyed. Background and scroller go back to their initial size, offset
        // and scroll before every fill and on each enable.
        for (int i = 0; i < createdItems.Count; ++i)
            Destroy(createdItems[i]);

        createdItems.Clear();

        bkg.transform.localScale = new Vector3(bkg.transform.localScale.x, bkgInitScaleY, bkg.transform.localScale.z);
        bkg.transform.localPosition = new Vector3(bkg.transform.localPosition.x, bkgInitPositionY, bkg.transform.localPosition.z);
        bkg.SendMessage("Calculate");

        scroller.SetSize(new Vector2(0, 0));
        scroller.SetOffset(new Vector2(0, 0));
        scroller.ResetScroll();
    }

	public virtual void GetClanMembersCallbackResult(int type, LeaderboardScore[] leaderboard) 
	{ 
        request = null;
        session.HideInfoBox(infoBoxId);

        // A null leaderboard is reported as an error, and the rows already shown stay as they are.
        if (leaderboard != null)
    		FillClanMembers(type, leaderboard);
        else
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

    public virtual void GetClanMembersCallbackError(MultiplayerWWWErrorCode e)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        Debug.Log("GetClanMembersCallbackError: " + e);

        session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }

    public virtual void RemovePlayerCallbackResult(WWWReplyResult result)
	{
        request = null;
        session.HideInfoBox(infoBoxId);

		if (result == WWWReplyResult.OK)
        {
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, RemovedPlayerMessageBoxCallback);
        }
		else
        {
            session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
		}
	}

    public virtual void RemovedPlayerMessageBoxCallback (bool ret)
    {
        // Whatever value the OK box's callback gets, it requests the members again, so the list is
        // rebuilt from the new reply.
        infoBoxId = session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        request = MultiplayerWWW.GetClanMembers(clanInfo.clan_id, 0, GetClanMembersCallbackResult, GetClanMembersCallbackError);
    }

    public virtual void RemovePlayerCallbackError(MultiplayerWWWErrorCode e)
    {
        request = null;
        session.HideInfoBox(infoBoxId);

        Debug.Log("RemovePlayerCallbackError: " + e);

        session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }
}
