/*
 * Drives the clan setup form, used both to create a new clan and to edit the name and links of the
 * player's existing clan. OnEnable picks the mode from CloudSave_UserSession.logged_clan_id, where
 * zero means no clan, and in edit mode requests the current clan info to prefill the form.
 * OnSetupClan trims and validates the inputs, then starts a create or change request through
 * MultiplayerWWW. The matching result or error callback clears the pending request, hides the info
 * box and reports the outcome. The curr fields hold the last values known to be stored, so an edit
 * submission with no changes is skipped.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class MultiplayerClanSetupScreen : MonoBehaviour
{
	public MultiplayerClanSetupScreen()
	{
		this.infoBoxId = -1;
		this.currName = string.Empty;
		this.currPublicWWW = string.Empty;
		this.currPrivateWWW = string.Empty;
	}

	public MultiplayerSession session;

	public MUI_InputText tagInput;

	public TextMesh tagValue;

	public TextMesh tagRequiredLabel;

	public MUI_InputText nameInput;

	public TextMesh nameRequiredLabel;

	public MUI_InputText publicWWWInput;

	public MUI_InputText privateWWWInput;

	public TextMesh setupButtonText;

	/// <summary>
	/// Pending server request. While it is non-null OnSetupClan ignores new submissions, and every
	/// callback sets it back to null.
	/// </summary>
	protected MultiplayerWWW request;

	/// <summary>
	/// True when the form creates a clan; OnBack uses it to choose between the start screen and the
	/// clan screen.
	/// </summary>
	protected bool creatingClanScreen;

	/// <summary>
	/// Handle of the info box shown while a request runs, passed to HideInfoBox by the callbacks
	/// and by OnDisable.
	/// </summary>
	protected int infoBoxId;

	/// <summary>
	/// Last name and links known to match the server, filled from fetched clan info or after a
	/// successful request; in edit mode OnSetupClan compares the inputs against them.
	/// </summary>
	protected string currName;

	protected string currPublicWWW;

	protected string currPrivateWWW;

	public virtual void OnEnable()
	{
		// A logged clan id of zero means the player has no clan, so the tag can be typed.
		// Otherwise the existing tag is shown read-only and the current config is fetched.
		if (CloudSave_UserSession.logged_clan_id == 0u)
		{
			this.creatingClanScreen = true;
			this.setupButtonText.text = Trl.Get("tNetClanCreateButton");
			this.tagInput.gameObject.SetActive(true);
			this.tagValue.gameObject.SetActive(false);
			this.tagRequiredLabel.gameObject.SetActive(true);
		}
		else
		{
			this.creatingClanScreen = false;
			this.setupButtonText.text = Trl.Get("tNetClanUpdateButton");
			this.tagInput.gameObject.SetActive(false);
			this.tagValue.gameObject.SetActive(true);
			this.tagRequiredLabel.gameObject.SetActive(false);
			this.tagValue.text = MultiplayerConfig.ClanTag(CloudSave_UserSession.logged_clan_tag);
			this.infoBoxId = this.session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
			this.request = MultiplayerWWW.GetClanInfo(CloudSave_UserSession.logged_clan_id, string.Empty, new Action<WWWReplyResult, ClanInfo>(this.GetClanInfoCallbackResult), new Action<MultiplayerWWWErrorCode>(this.GetClanInfoCallbackError));
		}
		// Inputs and cached values are reset on each enable so nothing from an earlier visit
		// carries over.
		this.tagInput.text = string.Empty;
		this.nameInput.text = string.Empty;
		this.publicWWWInput.text = string.Empty;
		this.privateWWWInput.text = string.Empty;
		this.currName = string.Empty;
		this.currPublicWWW = string.Empty;
		this.currPrivateWWW = string.Empty;
	}

	public virtual void OnDisable()
	{
		// When the screen closes, a pending request is cancelled and dropped, and the info box is
		// hidden.
		if (this.request)
		{
			this.request.CancelRequest();
			this.request = null;
		}
		this.session.HideInfoBox(this.infoBoxId);
	}

	public virtual void OnBack()
	{
		if (this.creatingClanScreen)
		{
			this.session.OnBackToStartScreen();
		}
		else
		{
			this.session.OnShowClanScreen();
		}
	}

	public virtual void OnShowClanRulesScreen()
	{
		this.session.OnShowClanRulesScreen();
	}

	/// <summary>
	/// Accepts a tag only if its length is within the configured bounds and every character appears
	/// in allowedClanTagCharacters. For example, a tag of valid length with one character missing
	/// from that list returns false at that character.
	/// </summary>
	public virtual bool CheckClanTag(string tag)
	{
		int i;
		if (tag.Length >= MultiplayerConfig.clanTagLengthMin && tag.Length <= MultiplayerConfig.clanTagLengthMax)
		{
			i = 0;
			while (i < tag.Length)
			{
				if (MultiplayerConfig.allowedClanTagCharacters.IndexOf(tag[i]) < 0)
				{
					return false;
				}
				i++;
			}
			return true;
		}
		return false;
	}

	public virtual bool CheckClanName(string name)
	{
		return name.Length >= MultiplayerConfig.clanNameLengthMin && name.Length <= MultiplayerConfig.clanNameLengthMax;
	}

	/// <summary>
	/// Only an upper length bound is checked; OnSetupClan skips empty links before calling this.
	/// </summary>
	public virtual bool CheckWWWLink(string link)
	{
		return link.Length <= MultiplayerConfig.clanWWWLengthMax;
	}

	public virtual void OnSetupClan()
	{
		// Presses are ignored while a request is still pending.
		if (this.request != null)
		{
			return;
		}
		// Trimmed values are written back to the inputs because the result callbacks copy the
		// input texts into the curr fields, which must match what was sent.
		string clanTag = this.tagInput.text.Trim();
		if (clanTag != this.tagInput.text)
		{
			this.tagInput.text = clanTag;
		}
		string clanName = this.nameInput.text.Trim();
		if (clanName != this.nameInput.text)
		{
			this.nameInput.text = clanName;
		}
		string publicLink = this.publicWWWInput.text.Trim();
		if (publicLink != this.publicWWWInput.text)
		{
			this.publicWWWInput.text = publicLink;
		}
		string privateLink = this.privateWWWInput.text.Trim();
		if (privateLink != this.privateWWWInput.text)
		{
			this.privateWWWInput.text = privateLink;
		}
		// Tag checks run only when creating. In edit mode, an unchanged name and unchanged links
		// return silently without a request.
		if (CloudSave_UserSession.logged_clan_id == 0u)
		{
			if (!this.CheckClanTag(clanTag))
			{
				this.session.ShowMessageBox(Trl.Get("tNetWrongClanTag"), MultiMessageBoxButtons.Close, null);
				return;
			}
			if (!MultiplayerSession.FilterBadWordClanTag(clanTag))
			{
				this.session.ShowMessageBox(Trl.Get("tNetInapropriateClanTag"), MultiMessageBoxButtons.Close, null);
				return;
			}
		}
		else if (clanName == this.currName && publicLink == this.currPublicWWW && privateLink == this.currPrivateWWW)
		{
			return;
		}
		// Checks run in the order name, public link, private link; the first failure shows its
		// message and stops before any request is made.
		if (!this.CheckClanName(clanName))
		{
			this.session.ShowMessageBox(Trl.Get("tNetWrongClanName"), MultiMessageBoxButtons.Close, null);
			return;
		}
		if (!MultiplayerSession.FilterBadWordClanTag(clanName))
		{
			this.session.ShowMessageBox(Trl.Get("tNetInapropriateClanName"), MultiMessageBoxButtons.Close, null);
			return;
		}
		// Links are optional, so an empty link skips both its length check and its word check.
		if (publicLink.Length > 0)
		{
			if (!this.CheckWWWLink(publicLink))
			{
				this.session.ShowMessageBox(Trl.Get("tNetWrongClanPublicWWW"), MultiMessageBoxButtons.Close, null);
				return;
			}
			if (!MultiplayerSession.FilterBadWordClanWWW(publicLink))
			{
				this.session.ShowMessageBox(Trl.Get("tNetInapropriateClanPublicWWW"), MultiMessageBoxButtons.Close, null);
				return;
			}
		}
		if (privateLink.Length > 0)
		{
			if (!this.CheckWWWLink(privateLink))
			{
				this.session.ShowMessageBox(Trl.Get("tNetWrongClanPrivateWWW"), MultiMessageBoxButtons.Close, null);
				return;
			}
			if (!MultiplayerSession.FilterBadWordClanWWW(privateLink))
			{
				this.session.ShowMessageBox(Trl.Get("tNetInapropriateClanPrivateWWW"), MultiMessageBoxButtons.Close, null);
				return;
			}
		}
		// The info box opens before the request so that the callbacks can hide it by infoBoxId.
		this.infoBoxId = this.session.ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
		if (CloudSave_UserSession.logged_clan_id == 0u)
		{
			// publicWWWInput.text was trimmed above, so it holds the same value as publicLink.
			this.request = MultiplayerWWW.CreateClan(clanTag, clanName, this.publicWWWInput.text, privateLink, new Action<WWWReplyResult, ClanInfo>(this.CreateClanCallbackResult), new Action<MultiplayerWWWErrorCode>(this.CreateClanCallbackError));
		}
		else
		{
			this.request = MultiplayerWWW.ChangeClanConfig(clanName, publicLink, privateLink, new Action<WWWReplyResult>(this.ChangeClanConfigCallbackResult), new Action<MultiplayerWWWErrorCode>(this.ChangeClanConfigCallbackError));
		}
	}

	public virtual void GetClanInfoCallbackResult(WWWReplyResult result, ClanInfo clanInfo)
	{
		this.request = null;
		this.session.HideInfoBox(this.infoBoxId);
		// Both the inputs and the curr fields get the fetched values, so a submission made before
		// any edit counts as unchanged.
		if (result == WWWReplyResult.OK && clanInfo != null)
		{
			this.nameInput.text = (this.currName = clanInfo.name);
			this.publicWWWInput.text = (this.currPublicWWW = clanInfo.public_www);
			this.privateWWWInput.text = (this.currPrivateWWW = clanInfo.private_www);
		}
		else
		{
			this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
		}
	}

	/// <summary>
	/// Network-level failures log the error code and show the generic error message.
	/// </summary>
	public virtual void GetClanInfoCallbackError(MultiplayerWWWErrorCode e)
	{
		this.request = null;
		this.session.HideInfoBox(this.infoBoxId);
		Debug.Log(RuntimeServices.op_Addition("GetClanInfoCallbackError: ", e));
		this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void CreateClanCallbackResult(WWWReplyResult result, ClanInfo clanInfo)
	{
		this.request = null;
		this.session.HideInfoBox(this.infoBoxId);
		// On success, the submitted input texts become the known stored values.
		if (result == WWWReplyResult.OK)
		{
			this.currName = this.nameInput.text;
			this.currPublicWWW = this.publicWWWInput.text;
			this.currPrivateWWW = this.privateWWWInput.text;
			this.session.ShowMessageBox(Trl.Get("tNetClanCreatedInfo"), MultiMessageBoxButtons.Close, new Action<bool>(this.CloseClanCreatedInfoCallback));
		}
		else if (result == WWWReplyResult.CreateClan_TagAlreadyExist)
		{
			// A duplicate tag gets its own message; any other result shows the generic error.
			this.session.ShowMessageBox(Trl.Get("tNetClanTagAlreadyExist"), MultiMessageBoxButtons.Close, null);
		}
		else
		{
			this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
		}
	}

	/// <summary>
	/// The button result is ignored; the session returns to the start screen and then opens the
	/// clan screen.
	/// </summary>
	public virtual void CloseClanCreatedInfoCallback(bool ret)
	{
		this.session.OnBackToStartScreen();
		this.session.OnShowClanScreen();
	}

	public virtual void CreateClanCallbackError(MultiplayerWWWErrorCode e)
	{
		this.request = null;
		this.session.HideInfoBox(this.infoBoxId);
		Debug.Log(RuntimeServices.op_Addition("CreateClanCallbackError: ", e));
		this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void ChangeClanConfigCallbackResult(WWWReplyResult result)
	{
		this.request = null;
		this.session.HideInfoBox(this.infoBoxId);
		if (result == WWWReplyResult.OK)
		{
			this.currName = this.nameInput.text;
			this.currPublicWWW = this.publicWWWInput.text;
			this.currPrivateWWW = this.privateWWWInput.text;
			this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, null);
		}
		else
		{
			this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
		}
	}

	public virtual void ChangeClanConfigCallbackError(MultiplayerWWWErrorCode e)
	{
		this.request = null;
		this.session.HideInfoBox(this.infoBoxId);
		Debug.Log(RuntimeServices.op_Addition("ChangeClanConfigCallbackError: ", e));
		this.session.ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
	}

	public virtual void Main()
	{
	}
}
