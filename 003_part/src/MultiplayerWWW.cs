using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One web request of the multiplayer menus to the game's server (the cloud save's server, signed
/// in with the cloud account): each static call makes one on an object of its own, which is
/// destroyed once the callback has run. A pending request is dropped by CancelRequest, and no
/// callback comes after it. The callbacks always come later than the call returns.
/// Errors: CloudSaveNotInitialized (no CloudSave_GameInterface), CloudSaveNotLoggedIn (no cloud
/// account, or the server refused its sign-in), ErrorConnectingServer (the server was not reached
/// or gave no answer to the request). Results are the server's WWWReplyResult names; a name the
/// game does not know is Unknown. On success the cloud session learns what changed (the player's
/// name, a created or left clan).
/// </summary>
[System.Serializable]
public class MultiplayerWWW : MonoBehaviour
{
	protected string action = string.Empty;
	protected List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
	protected Action<string> onReply;
	protected Action<MultiplayerWWWErrorCode> onError;

	protected static MultiplayerWWW Send(string action, Action<string> onReply, Action<MultiplayerWWWErrorCode> onError, params string[] namesAndValues)
	{
		GameObject go = new GameObject("MultiplayerWWW_" + action);
		DontDestroyOnLoad(go);
		MultiplayerWWW request = go.AddComponent<MultiplayerWWW>();
		request.action = action;
		request.onReply = onReply;
		request.onError = onError;
		for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
			request.fields.Add(new KeyValuePair<string, string>(namesAndValues[i], namesAndValues[i + 1]));
		request.StartCoroutine(request.Run());
		return request;
	}

	public virtual IEnumerator Run()
	{
		// The caller keeps the returned object before any callback can clear it.
		yield return null;

		if (!CloudSave_GameInterface.instance)
		{
			Finish(null, MultiplayerWWWErrorCode.CloudSaveNotInitialized);
			yield break;
		}
		if (!CloudSave_UserSession.IsLoggedIn())
		{
			Finish(null, MultiplayerWWWErrorCode.CloudSaveNotLoggedIn);
			yield break;
		}

		WWWForm form = new WWWForm();
		form.AddField("Action", action);
		form.AddField("Hash", CloudSave_Config.gameHashCode);
		form.AddField("GameName", CloudSave_GameInterface.instance.GetGameID());
		form.AddField("GameVersion", CloudSave_GameInterface.instance.GetGameVersion());
		form.AddField("SID", CloudSave_UserSession.session_id);
		form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
		form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
		for (int i = 0; i < fields.Count; i++)
			form.AddField(fields[i].Key, fields[i].Value);

		WWW w = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);
		yield return w;
		if (CloudSave_Debug.debugLog) Debug.Log(action + ": " + w.text);

		if (w.error != null)
		{
			Debug.Log("MultiplayerWWW " + action + ": server can't be reached: " + w.error);
			Finish(null, MultiplayerWWWErrorCode.ErrorConnectingServer);
		}
		else if (w.text.Contains("<RESULT="))
			Finish(w.text, MultiplayerWWWErrorCode.ErrorConnectingServer);
		else
		{
			// An error reply without a result: the server did not take the account's sign-in.
			Debug.Log("MultiplayerWWW " + action + ": " + w.text);
			string errorText, errorCode;
			Finish(null, CloudSave_Utils.ParseErrorCode(w.text, out errorText, out errorCode) ? MultiplayerWWWErrorCode.CloudSaveNotLoggedIn : MultiplayerWWWErrorCode.ErrorConnectingServer);
		}
		w.Dispose();
	}

	/// <summary>
	/// Runs the reply's callback (reply not null) or the error callback, then removes the request.
	/// </summary>
	protected virtual void Finish(string reply, MultiplayerWWWErrorCode error)
	{
		Destroy(gameObject);
		if (reply != null)
		{
			if (onReply != null) onReply(reply);
		}
		else if (onError != null)
			onError(error);
	}

	/// <summary>
	/// Drops the request: the reply, if it still comes, is ignored and no callback is run.
	/// </summary>
	public virtual void CancelRequest()
	{
		onReply = null;
		onError = null;
		Destroy(gameObject);
	}

	// ---- replies ----

	protected static WWWReplyResult ParseResult(string reply)
	{
		string name;
		if (CloudSave_Utils.GetValueOfTag(reply, "<RESULT=", out name) && Enum.IsDefined(typeof(WWWReplyResult), name))
			return (WWWReplyResult)Enum.Parse(typeof(WWWReplyResult), name);
		return WWWReplyResult.Unknown;
	}

	protected static string GetText(Dictionary<string, string> values, string key)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : string.Empty;
	}

	protected static string GetBase64Text(Dictionary<string, string> values, string key)
	{
		return CloudSave_Utils.DecodeBase64(GetText(values, key));
	}

	protected static uint GetUInt(Dictionary<string, string> values, string key)
	{
		uint value;
		uint.TryParse(GetText(values, key), out value);
		return value;
	}

	protected static int GetInt(Dictionary<string, string> values, string key)
	{
		int value;
		int.TryParse(GetText(values, key), out value);
		return value;
	}

	/// <summary>
	/// The clan record of a reply: "&lt;CLAN&gt;ID=n,TAG=t,NAME=b64,PUBLIC_WWW=b64,PRIVATE_WWW=b64,
	/// OWNER_ID=n&lt;/CLAN&gt;", or null.
	/// </summary>
	protected static ClanInfo ParseClanInfo(string reply)
	{
		string record;
		if (!CloudSave_Utils.GetValueInsideTag(reply, "CLAN", out record))
			return null;
		Dictionary<string, string> values = CloudSave_Utils.ParseKeysAssignedValues(record, ',');
		ClanInfo info = new ClanInfo();
		info.clan_id = GetUInt(values, "ID");
		info.tag = GetText(values, "TAG");
		info.name = GetBase64Text(values, "NAME");
		info.public_www = GetBase64Text(values, "PUBLIC_WWW");
		info.private_www = GetBase64Text(values, "PRIVATE_WWW");
		info.owner_id = GetUInt(values, "OWNER_ID");
		return info;
	}

	/// <summary>
	/// The active tournament as the log-in gives it: "ID=n,TYPE=n,NAME=b64,START=yyyy-MM-dd
	/// HH:mm:ss,END=..,MIN_TYPE=n,MAX_TYPE=n,PRIZE_1=b64,PRIZE_2=b64,PRIZE_3=b64,ACTIVE=1,FINISHED=0"
	/// (dates in UTC); null when there is none.
	/// </summary>
	public static TournamentInfo ParseTournamentInfo(string text)
	{
		if (text == null || text.Length == 0)
			return null;
		Dictionary<string, string> values = CloudSave_Utils.ParseKeysAssignedValues(text, ',');
		int id;
		if (!int.TryParse(GetText(values, "ID"), out id))
			return null;
		TournamentInfo info = new TournamentInfo();
		info.tournament_id = id;
		info.type = GetInt(values, "TYPE");
		info.official_name = GetBase64Text(values, "NAME");
		DateTime date;
		if (DateTime.TryParseExact(GetText(values, "START"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
			info.start_date = date;
		if (DateTime.TryParseExact(GetText(values, "END"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
			info.end_date = date;
		info.min_type = GetInt(values, "MIN_TYPE");
		info.max_type = GetInt(values, "MAX_TYPE");
		info.prize_1 = GetBase64Text(values, "PRIZE_1");
		info.prize_2 = GetBase64Text(values, "PRIZE_2");
		info.prize_3 = GetBase64Text(values, "PRIZE_3");
		info.isactive = GetText(values, "ACTIVE") == "1";
		info.isfinished = GetText(values, "FINISHED") == "1";
		return info;
	}

	// ---- player ----

	/// <summary>
	/// changed is false when another player has the name.
	/// </summary>
	public static MultiplayerWWW ChangePlayerName(string name, Action<bool> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("ChangePlayerName", reply =>
		{
			bool changed = ParseResult(reply) == WWWReplyResult.OK;
			if (changed) CloudSave_UserSession.logged_player_name = name;
			if (callback != null) callback(changed);
		}, error, "PlayerName", name);
	}

	// ---- clans ----

	/// <summary>
	/// The clan of clanId, or (clanId 0) the clan of clanTag.
	/// </summary>
	public static MultiplayerWWW GetClanInfo(uint clanId, string clanTag, Action<WWWReplyResult, ClanInfo> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("GetClanInfo", reply =>
		{
			if (callback != null) callback(ParseResult(reply), ParseClanInfo(reply));
		}, error, "ClanId", clanId.ToString(), "ClanTag", clanTag);
	}

	/// <summary>
	/// The player founds a clan and owns it.
	/// </summary>
	public static MultiplayerWWW CreateClan(string tag, string name, string publicWWW, string privateWWW, Action<WWWReplyResult, ClanInfo> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("CreateClan", reply =>
		{
			WWWReplyResult result = ParseResult(reply);
			ClanInfo info = ParseClanInfo(reply);
			if (result == WWWReplyResult.OK && info != null)
			{
				CloudSave_UserSession.logged_clan_id = info.clan_id;
				CloudSave_UserSession.logged_clan_tag = info.tag;
			}
			if (callback != null) callback(result, info);
		}, error, "ClanTag", tag, "ClanName", name, "PublicWWW", publicWWW, "PrivateWWW", privateWWW);
	}

	/// <summary>
	/// The owner changes the name and links of the player's clan.
	/// </summary>
	public static MultiplayerWWW ChangeClanConfig(string name, string publicWWW, string privateWWW, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("ChangeClanConfig", reply =>
		{
			if (callback != null) callback(ParseResult(reply));
		}, error, "ClanName", name, "PublicWWW", publicWWW, "PrivateWWW", privateWWW);
	}

	public static MultiplayerWWW LeaveClan(Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("LeaveClan", reply =>
		{
			WWWReplyResult result = ParseResult(reply);
			if (result == WWWReplyResult.OK)
			{
				CloudSave_UserSession.logged_clan_id = 0;
				CloudSave_UserSession.logged_clan_tag = string.Empty;
			}
			if (callback != null) callback(result);
		}, error);
	}

	/// <summary>
	/// The members of a clan, the owner first (position from 1); the callback gets the type back
	/// and null when the list could not be had.
	/// </summary>
	public static MultiplayerWWW GetClanMembers(uint clanId, int type, Action<int, LeaderboardScore[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("GetClanMembers", reply =>
		{
			LeaderboardScore[] members = null;
			if (ParseResult(reply) == WWWReplyResult.OK)
			{
				string[] records = CloudSave_Utils.GetValuesInsideTags(reply, "MEMBER");
				members = new LeaderboardScore[records.Length];
				for (int i = 0; i < records.Length; i++)
				{
					Dictionary<string, string> values = CloudSave_Utils.ParseKeysAssignedValues(records[i], ',');
					members[i] = new LeaderboardScore();
					members[i].account_id = GetUInt(values, "ID");
					members[i].playerName = GetBase64Text(values, "NAME");
					members[i].position = i + 1;
				}
			}
			if (callback != null) callback(type, members);
		}, error, "ClanId", clanId.ToString(), "Type", type.ToString());
	}

	/// <summary>
	/// The owner removes a member of the player's clan.
	/// </summary>
	public static MultiplayerWWW RemovePlayerFromClan(uint accountId, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("RemovePlayerFromClan", reply =>
		{
			if (callback != null) callback(ParseResult(reply));
		}, error, "AccountId", accountId.ToString());
	}

	/// <summary>
	/// The owner invites a player (an e-mail, or an account id) to the player's clan.
	/// </summary>
	public static MultiplayerWWW SendInviteToClan(string player, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("SendInviteToClan", reply =>
		{
			if (callback != null) callback(ParseResult(reply));
		}, error, "Player", player);
	}

	// ---- gifts and items ----

	/// <summary>
	/// A gift to the player of that account id: item "gold=N" or "ship=base64 of a ship's save",
	/// message base64. The receiver finds it with the next log-in.
	/// </summary>
	public static MultiplayerWWW AddPlayerGift(string receiverId, string item, string message, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("AddPlayerGift", reply =>
		{
			if (callback != null) callback(ParseResult(reply));
		}, error, "ReceiverId", receiverId, "Item", item, "Message", message);
	}

	/// <summary>
	/// The gifts "id;id" were taken by the player (kept or sent back); the server drops them.
	/// </summary>
	public static MultiplayerWWW DonePlayerGift(string giftIds, Action<bool> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Send("DonePlayerGift", reply =>
		{
			if (callback != null) callback(ParseResult(reply) == WWWReplyResult.OK);
		}, error, "GiftIds", giftIds);
	}

	/// <summary>
	/// The items granted to the account were given to the player; the server drops them.
	/// </summary>
	public static MultiplayerWWW ResetAddSkuItems()
	{
		return Send("ResetAddSkuItems", null, null);
	}
}
