// Stand-in for the game's multiplayer web API (the same server script the cloud save posts to; the
// game's MultiplayerWWW sends these forms): player names (unique, any letter case), clans (tag,
// name, public and private link, owner, members), clan invitations and their answers, gifts
// between players (kept per receiver until the receiver marks them done), items the game's team
// grants an account (SKU items) and the active tournament. All in memory: what a call returns is
// what earlier calls stored.
//
// Every request signs with SID, Mail and Password as the cloud requests do (Api.CheckAccount);
// the two calls of the game's team (AddSkuItems, SetTournament) name the account instead.
// Replies: "<RESULT=name>" (the names of the game's WWWReplyResult, or another name the game
// takes as a plain failure) and the records the game reads, "k=v,k=v" inside a tag:
//   <CLAN>ID=n,TAG=t,NAME=b64,PUBLIC_WWW=b64,PRIVATE_WWW=b64,OWNER_ID=n</CLAN>  (the private
//       link only to the clan's members)
//   <MEMBER>ID=n,NAME=b64</MEMBER>  one per member, the owner first, then in joining order
// and, kept in the account for the log-in reply (Cloud.cs):
//   PlayerName, ClanId, ClanTag, PlayerGifts ("<ITEM>ID=n,GIVER_ID=n,ITEM=gold=N|ship=b64,
//   MESSAGE=b64</ITEM>..."), SkuItems ("item;item"), TournamentInfo ("ID=n,TYPE=n,NAME=b64,
//   START=yyyy-MM-dd HH:mm:ss,END=..,MIN_TYPE=n,MAX_TYPE=n,PRIZE_1=b64,PRIZE_2=b64,PRIZE_3=b64,
//   ACTIVE=1,FINISHED=0"; dates in UTC).
// Options: maxClanMembers=N (default 30, as the game's MultiplayerMaxClanMembersCount).
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
    public static partial class Api
    {
        public class Clan
        {
            public uint Id;
            public string Tag = string.Empty;
            public string Name = string.Empty;
            public string PublicWWW = string.Empty;
            public string PrivateWWW = string.Empty;
            public uint OwnerId;
            public readonly List<uint> Members = new List<uint>();
            public readonly List<uint> Invited = new List<uint>();
        }

        public class Gift
        {
            public int Id;
            public uint GiverId;
            public uint ReceiverId;
            public string Item = string.Empty;
            public string Message = string.Empty;
        }

        public static readonly Dictionary<uint, Clan> Clans = new Dictionary<uint, Clan>();
        public static readonly List<Gift> Gifts = new List<Gift>();
        public static string ActiveTournament = string.Empty;

        const uint firstClanId = 1;
        const int firstGiftId = 1;
        static uint nextClanId;
        static int nextGiftId;

        static void Start_MultiplayerWeb()
        {
            lock (Sync)
            {
                Clans.Clear();
                Gifts.Clear();
                ActiveTournament = string.Empty;
                nextClanId = firstClanId;
                nextGiftId = firstGiftId;
            }
        }

        static string Result(string name)
        {
            return "<RESULT=" + name + ">";
        }

        static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        static Clan FindClan(uint id)
        {
            Clan clan;
            return Clans.TryGetValue(id, out clan) ? clan : null;
        }

        static Clan FindClanByTag(string tag)
        {
            foreach (Clan clan in Clans.Values)
            {
                if (string.Equals(clan.Tag, tag, StringComparison.OrdinalIgnoreCase))
                {
                    return clan;
                }
            }
            return null;
        }

        static Account FindAccountById(uint id)
        {
            Account account;
            return Accounts.TryGetValue(id, out account) ? account : null;
        }

        static string ClanRecord(Clan clan, Account asker)
        {
            bool member = clan.Members.Contains(asker.Id);
            return "<CLAN>ID=" + clan.Id + ",TAG=" + clan.Tag + ",NAME=" + B64(clan.Name)
                + ",PUBLIC_WWW=" + B64(clan.PublicWWW) + ",PRIVATE_WWW=" + B64(member ? clan.PrivateWWW : string.Empty)
                + ",OWNER_ID=" + clan.OwnerId + "</CLAN>";
        }

        static void JoinClan(Clan clan, Account account)
        {
            clan.Members.Add(account.Id);
            clan.Invited.Remove(account.Id);
            account.ClanId = clan.Id;
            account.ClanTag = clan.Tag;
        }

        /// <summary>
        /// The account leaves its clan; an owner hands the clan to the member who joined next, and
        /// the last member's leaving ends the clan (its tag is free again).
        /// </summary>
        static void LeaveClan(Clan clan, Account account)
        {
            clan.Members.Remove(account.Id);
            account.ClanId = 0;
            account.ClanTag = string.Empty;
            if (clan.Members.Count == 0)
            {
                Clans.Remove(clan.Id);
            }
            else if (clan.OwnerId == account.Id)
            {
                clan.OwnerId = clan.Members[0];
            }
        }

        static void UpdatePlayerGifts(uint receiverId)
        {
            Account receiver = FindAccountById(receiverId);
            if (receiver == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (Gift gift in Gifts)
            {
                if (gift.ReceiverId == receiverId)
                {
                    sb.Append("<ITEM>ID=").Append(gift.Id).Append(",GIVER_ID=").Append(gift.GiverId)
                        .Append(",ITEM=").Append(gift.Item).Append(",MESSAGE=").Append(gift.Message).Append("</ITEM>");
                }
            }
            receiver.PlayerGifts = sb.ToString();
        }

        // ---- player ----

        static string Action_ChangePlayerName(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            string name = Field(form, "PlayerName");
            foreach (Account other in Accounts.Values)
            {
                if (other != account && string.Equals(other.PlayerName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return Result("ChangePlayerName_NameAlreadyUsed");
                }
            }
            account.PlayerName = name;
            return Result("OK");
        }

        // ---- clans ----

        /// <summary>
        /// The clan of ClanId, or (ClanId 0) the clan of ClanTag.
        /// </summary>
        static string Action_GetClanInfo(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            uint id;
            uint.TryParse(Field(form, "ClanId"), out id);
            Clan clan = id != 0 ? FindClan(id) : FindClanByTag(Field(form, "ClanTag"));
            if (clan == null)
            {
                return Result("GetClanInfo_ClanNotFound");
            }
            return Result("OK") + ClanRecord(clan, account);
        }

        static string Action_CreateClan(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            if (FindClan(account.ClanId) != null)
            {
                return Result("CreateClan_AlreadyInClan");
            }
            string tag = Field(form, "ClanTag");
            if (FindClanByTag(tag) != null)
            {
                return Result("CreateClan_TagAlreadyExist");
            }
            Clan clan = new Clan { Id = nextClanId++, Tag = tag, Name = Field(form, "ClanName"), PublicWWW = Field(form, "PublicWWW"), PrivateWWW = Field(form, "PrivateWWW"), OwnerId = account.Id };
            Clans[clan.Id] = clan;
            JoinClan(clan, account);
            return Result("OK") + ClanRecord(clan, account);
        }

        static string Action_ChangeClanConfig(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            Clan clan = FindClan(account.ClanId);
            if (clan == null)
            {
                return Result("ChangeClanConfig_ClanNotFound");
            }
            if (clan.OwnerId != account.Id)
            {
                return Result("ChangeClanConfig_PlayerNotOwner");
            }
            clan.Name = Field(form, "ClanName");
            clan.PublicWWW = Field(form, "PublicWWW");
            clan.PrivateWWW = Field(form, "PrivateWWW");
            return Result("OK");
        }

        static string Action_LeaveClan(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            Clan clan = FindClan(account.ClanId);
            if (clan == null)
            {
                return Result("LeaveClan_ClanNotFound");
            }
            LeaveClan(clan, account);
            return Result("OK");
        }

        static string Action_GetClanMembers(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            uint id;
            uint.TryParse(Field(form, "ClanId"), out id);
            Clan clan = FindClan(id);
            if (clan == null)
            {
                return Result("GetClanMembers_ClanNotFound");
            }
            StringBuilder sb = new StringBuilder(Result("OK"));
            List<uint> ordered = new List<uint>(clan.Members);
            ordered.Remove(clan.OwnerId);
            ordered.Insert(0, clan.OwnerId);
            foreach (uint memberId in ordered)
            {
                Account member = FindAccountById(memberId);
                sb.Append("<MEMBER>ID=").Append(memberId).Append(",NAME=").Append(B64(member != null ? member.PlayerName : string.Empty)).Append("</MEMBER>");
            }
            return sb.ToString();
        }

        static string Action_RemovePlayerFromClan(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            if (account.ClanId == 0)
            {
                return Result("RemovePlayerFromClan_NoClan");
            }
            Clan clan = FindClan(account.ClanId);
            if (clan == null)
            {
                return Result("RemovePlayerFromClan_ClanNotFound");
            }
            if (clan.OwnerId != account.Id)
            {
                return Result("RemovePlayerFromClan_NotClanOwner");
            }
            uint id;
            uint.TryParse(Field(form, "AccountId"), out id);
            Account removed = FindAccountById(id);
            if (removed == null || !clan.Members.Contains(id))
            {
                return Result("RemovePlayerFromClan_PlayerNotInClan");
            }
            LeaveClan(clan, removed);
            return Result("OK");
        }

        /// <summary>
        /// Player: an e-mail, or an account id. The invitation waits for the player's answer
        /// (InviteToClanReply).
        /// </summary>
        static string Action_SendInviteToClan(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            if (account.ClanId == 0)
            {
                return Result("SendInviteToClan_NoClan");
            }
            Clan clan = FindClan(account.ClanId);
            if (clan == null)
            {
                return Result("SendInviteToClan_ClanNotFound");
            }
            if (clan.OwnerId != account.Id)
            {
                return Result("SendInviteToClan_NotClanOwner");
            }
            string player = Field(form, "Player");
            uint id;
            Account invited = player.IndexOf('@') >= 0 ? FindAccount(player) : (uint.TryParse(player, out id) ? FindAccountById(id) : null);
            if (invited == null)
            {
                return Result("SendInviteToClan_PlayerNotFound");
            }
            if (invited.ClanId == clan.Id)
            {
                return Result("SendInviteToClan_PlayerAlreadyInThisClan");
            }
            if (invited.ClanId != 0)
            {
                return Result("SendInviteToClan_PlayerAlreadyInOtherClan");
            }
            if (clan.Members.Count >= Option("maxClanMembers", 30))
            {
                return Result("SendInviteToClan_ReachedMaximumNumberOfMembers");
            }
            if (!clan.Invited.Contains(invited.Id))
            {
                clan.Invited.Add(invited.Id);
            }
            return Result("OK");
        }

        /// <summary>
        /// The invited player's answer to the invitation of ClanId (the link of the invitation):
        /// Accept=1 joins the clan, anything else drops the invitation.
        /// </summary>
        static string Action_InviteToClanReply(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            uint id;
            uint.TryParse(Field(form, "ClanId"), out id);
            Clan clan = FindClan(id);
            if (clan == null || !clan.Invited.Contains(account.Id))
            {
                return Result("InviteToClanReply_ClanNotFound");
            }
            if (Field(form, "Accept") != "1")
            {
                clan.Invited.Remove(account.Id);
                return Result("OK");
            }
            if (account.ClanId == clan.Id)
            {
                return Result("InviteToClanReply_PlayerAlreadyInThisClan");
            }
            if (account.ClanId != 0)
            {
                return Result("InviteToClanReply_PlayerAlreadyInOtherClan");
            }
            if (clan.Members.Count >= Option("maxClanMembers", 30))
            {
                return Result("InviteToClanReply_ReachedMaximumNumberOfMembers");
            }
            JoinClan(clan, account);
            return Result("OK");
        }

        // ---- gifts ----

        /// <summary>
        /// ReceiverId: the receiver's account id; Item "gold=N" or "ship=b64"; Message b64.
        /// </summary>
        static string Action_AddPlayerGift(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            uint id;
            uint.TryParse(Field(form, "ReceiverId"), out id);
            if (FindAccountById(id) == null)
            {
                return Result("AddPlayerGift_PlayerNotFound");
            }
            Gifts.Add(new Gift { Id = nextGiftId++, GiverId = account.Id, ReceiverId = id, Item = Field(form, "Item"), Message = Field(form, "Message") });
            UpdatePlayerGifts(id);
            return Result("OK");
        }

        /// <summary>
        /// GiftIds "id;id": the signed account's gifts it has taken (accepted or sent back).
        /// </summary>
        static string Action_DonePlayerGift(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            List<string> ids = new List<string>(Field(form, "GiftIds").Split(';'));
            Gifts.RemoveAll(g => g.ReceiverId == account.Id && ids.Contains(g.Id.ToString()));
            UpdatePlayerGifts(account.Id);
            return Result("OK");
        }

        // ---- items granted by the game's team, tournaments ----

        static string Action_ResetAddSkuItems(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            account.SkuItems = string.Empty;
            return Result("OK");
        }

        /// <summary>
        /// The game's team grants items to the account of Mail (or AccountId): Items "item;item"
        /// ("*", "plans=type-percent", "rubins=N", "gold=N", a SKU; "(prize)" before one marks a
        /// tournament prize). They wait in the account until the game resets them.
        /// </summary>
        static string Action_AddSkuItems(Dictionary<string, string> form)
        {
            uint id;
            Account account = Field(form, "Mail").Length > 0 ? FindAccount(Field(form, "Mail")) : (uint.TryParse(Field(form, "AccountId"), out id) ? FindAccountById(id) : null);
            if (account == null)
            {
                return "<ERROR=tCloudErrorAccountNotFound>";
            }
            string items = Field(form, "Items").Trim(';');
            if (items.Length > 0)
            {
                account.SkuItems = account.SkuItems.Length > 0 ? account.SkuItems + ";" + items : items;
            }
            return Result("OK");
        }

        /// <summary>
        /// The game's team sets the active tournament (Id, Type, Name, Start, End, MinType,
        /// MaxType, Prize1..3; dates as yyyy-MM-dd HH:mm:ss UTC); an empty Id ends it. Every account
        /// gets it with its next log-in.
        /// </summary>
        static string Action_SetTournament(Dictionary<string, string> form)
        {
            int id;
            if (!int.TryParse(Field(form, "Id"), out id))
            {
                ActiveTournament = string.Empty;
            }
            else
            {
                ActiveTournament = "ID=" + id + ",TYPE=" + Field(form, "Type") + ",NAME=" + B64(Field(form, "Name"))
                    + ",START=" + Field(form, "Start") + ",END=" + Field(form, "End")
                    + ",MIN_TYPE=" + Field(form, "MinType") + ",MAX_TYPE=" + Field(form, "MaxType")
                    + ",PRIZE_1=" + B64(Field(form, "Prize1")) + ",PRIZE_2=" + B64(Field(form, "Prize2")) + ",PRIZE_3=" + B64(Field(form, "Prize3"))
                    + ",ACTIVE=1,FINISHED=0";
            }
            foreach (Account account in Accounts.Values)
            {
                account.TournamentInfo = ActiveTournament;
            }
            return Result("OK");
        }
    }
}
