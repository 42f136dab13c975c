// Stand-in for the game's cloud-save web API (the Server.php that CloudSave_ServerCoroutine_*
// post their forms to): sessions, accounts by e-mail with the MD5 of the password, one save per
// account with the MD5 the game sent with it, password change, and the password-reset requests
// recorded. Replies are the tags the game parses: "<SID=..>", "<LOGIN_OK>", "<SAVE_DATA>..",
// "<STORE_OK>", "<CHANGE_OK>", "<RESET_OK>", or "<ERROR=key>" (a text key the game translates).
//
// For the other parts of Api (always under lock (Api.Sync)):
//   Api.Account                     one account: Id, Mail, PasswordMD5, Save, SaveMD5, and what
//                                   the log-in reply hands the game, kept by the parts that own
//                                   it: PlayerName, ClanId, ClanTag, PlayerGifts (the game's
//                                   "<ITEM>ID=..,GIVER_ID=..,ITEM=..,MESSAGE=..</ITEM>" records),
//                                   SkuItems ("sku;sku"), TournamentInfo
//   Api.Accounts                    every account by its id
//   Api.FindAccount(mail)           the account of an e-mail (any letter case), or null
//   Api.CheckAccount(form, out err) the account a request signs with (SID, Mail, Password), or
//                                   null and the error reply to give
//   Api.Sessions                    session id -> account id (0 until a log-in in that session)
//   Api.ResetPasswordRequests       the e-mails whose password reset was asked for, in order
//   Api.MinutesBetweenSaves         sent with the log-in: the game's least time between stores
// Account ids start at 1000 and never take one of the ids the game treats as its testers'.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public static partial class Api
    {
        public class Account
        {
            public uint Id;
            public string Mail = string.Empty;
            public string PasswordMD5 = string.Empty;
            public string Save = string.Empty;
            public string SaveMD5 = string.Empty;
            public string PlayerName = string.Empty;
            public uint ClanId;
            public string ClanTag = string.Empty;
            public string PlayerGifts = string.Empty;
            public string SkuItems = string.Empty;
            public string TournamentInfo = string.Empty;
        }

        public static readonly Dictionary<uint, Account> Accounts = new Dictionary<uint, Account>();
        public static readonly Dictionary<string, uint> Sessions = new Dictionary<string, uint>();
        public static readonly List<string> ResetPasswordRequests = new List<string>();
        public static int MinutesBetweenSaves = 5;

        // SideQuestsManager turns its test settings on for these account ids.
        static readonly HashSet<uint> testerAccountIds = new HashSet<uint> { 1, 622480, 1433359, 1597354, 2884878, 2884904, 2884913, 2884918, 2884921 };
        const uint firstAccountId = 1000;

        static readonly Dictionary<string, Account> accountsByMail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        static uint nextAccountId;

        static void ResetCloud()
        {
            Accounts.Clear();
            accountsByMail.Clear();
            Sessions.Clear();
            ResetPasswordRequests.Clear();
            nextAccountId = firstAccountId;
        }

        public static Account FindAccount(string mail)
        {
            Account account;
            return accountsByMail.TryGetValue(mail, out account) ? account : null;
        }

        static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : string.Empty;
        }

        static bool SamePassword(Account account, Dictionary<string, string> form)
        {
            return string.Equals(account.PasswordMD5, Field(form, "Password"), StringComparison.OrdinalIgnoreCase);
        }

        public static Account CheckAccount(Dictionary<string, string> form, out string error)
        {
            uint sessionAccount;
            if (!Sessions.TryGetValue(Field(form, "SID"), out sessionAccount))
            {
                error = "<ERROR=tCloudErrorSessionExpired>";
                return null;
            }
            Account account = FindAccount(Field(form, "Mail"));
            if (account == null)
            {
                error = "<ERROR=tCloudErrorAccountNotFound>";
                return null;
            }
            if (!SamePassword(account, form))
            {
                error = "<ERROR=tCloudErrorWrongPassword>";
                return null;
            }
            if (sessionAccount != account.Id)
            {
                error = "<ERROR=tCloudErrorNotLoggedIn>";
                return null;
            }
            error = string.Empty;
            return account;
        }

        static string SaveReply(Account account)
        {
            return "<SAVE_DATA>" + account.Save + "</SAVE_DATA><DATA_MD5>" + account.SaveMD5 + "</DATA_MD5>";
        }

        static string LoginReply(Account account)
        {
            return "<LOGIN_OK><ACCOUNT_ID=" + account.Id + "><CLAN_ID=" + account.ClanId + "><SAVE_DELAY=" + MinutesBetweenSaves + ">"
                + "<PLAYER_NAME>" + account.PlayerName + "</PLAYER_NAME>"
                + "<CLAN_TAG>" + account.ClanTag + "</CLAN_TAG>"
                + "<PLAYER_GIFTS>" + account.PlayerGifts + "</PLAYER_GIFTS>"
                + "<SKU_ITEMS>" + account.SkuItems + "</SKU_ITEMS>"
                + "<TOURNAMENT>" + account.TournamentInfo + "</TOURNAMENT>"
                + SaveReply(account);
        }

        static string Action_OpenSSLSession(Dictionary<string, string> form)
        {
            string sid = Guid.NewGuid().ToString("N");
            Sessions[sid] = 0;
            return "<SID=" + sid + ">";
        }

        static string Action_Register(Dictionary<string, string> form)
        {
            string sid = Field(form, "SID");
            if (!Sessions.ContainsKey(sid))
            {
                return "<ERROR=tCloudErrorSessionExpired>";
            }
            string mail = Field(form, "Mail");
            string password = Field(form, "Password");
            if (mail.Length == 0 || password.Length == 0)
            {
                return "<ERROR=tCloudErrorMissingMailOrPassword>";
            }
            if (FindAccount(mail) != null)
            {
                return "<ERROR=tCloudErrorAccountExists>";
            }

            while (testerAccountIds.Contains(nextAccountId))
            {
                nextAccountId++;
            }
            Account account = new Account { Id = nextAccountId++, Mail = mail, PasswordMD5 = password };
            Accounts[account.Id] = account;
            accountsByMail[mail] = account;

            Sessions[sid] = account.Id;
            return LoginReply(account);
        }

        static string Action_Login(Dictionary<string, string> form)
        {
            string sid = Field(form, "SID");
            if (!Sessions.ContainsKey(sid))
            {
                return "<ERROR=tCloudErrorSessionExpired>";
            }
            Account account = FindAccount(Field(form, "Mail"));
            if (account == null)
            {
                return "<ERROR=tCloudErrorAccountNotFound>";
            }
            if (!SamePassword(account, form))
            {
                return "<ERROR=tCloudErrorWrongPassword>";
            }

            Sessions[sid] = account.Id;
            return LoginReply(account);
        }

        static string Action_LoadGameSave(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            return SaveReply(account);
        }

        /// <summary>
        /// A blank save removes the account's save.
        /// </summary>
        static string Action_StoreGameSave(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            string save = Field(form, "SaveData");
            if (save.Trim().Length == 0)
            {
                account.Save = string.Empty;
                account.SaveMD5 = string.Empty;
            }
            else
            {
                account.Save = save;
                account.SaveMD5 = Field(form, "SaveMD5");
            }
            return "<STORE_OK>";
        }

        static string Action_ChangePassword(Dictionary<string, string> form)
        {
            string error;
            Account account = CheckAccount(form, out error);
            if (account == null)
            {
                return error;
            }
            string newPassword = Field(form, "NewPassword");
            if (newPassword.Length == 0)
            {
                return "<ERROR=tCloudErrorMissingMailOrPassword>";
            }
            account.PasswordMD5 = newPassword;
            return "<CHANGE_OK>";
        }

        static string Action_SendResetPassword(Dictionary<string, string> form)
        {
            if (!Sessions.ContainsKey(Field(form, "SID")))
            {
                return "<ERROR=tCloudErrorSessionExpired>";
            }
            Account account = FindAccount(Field(form, "Mail"));
            if (account == null)
            {
                return "<ERROR=tCloudErrorAccountNotFound>";
            }
            ResetPasswordRequests.Add(account.Mail);
            return "<RESET_OK>";
        }
    }
}
