/*
 * Downloads the logged-in user's save for the current game and save name, and exposes the decoded
 * text. Run follows the same order as the other server coroutines: make sure an encryption session
 * exists, post the form, then parse the reply. ParseSaveFromServer cuts out the payload between
 * the <SAVE_DATA> tags and passes it through AES_decrypt. It then checks the result against the
 * salted MD5 in the <DATA_MD5> tags and blanks the save on a mismatch. Read GetResult and
 * GetResultLoadedSave only after CallOnEnd has fired.
 */
using UnityEngine;
using System;
using System.Collections;

public class CloudSave_ServerCoroutine_LoadGameSave : CloudSave_ServerCoroutine {

    protected bool loadSaveResult = false;
    protected string loadedSave = string.Empty;



    public override CoroutineType GetCoroutineType() { return CoroutineType.LoadGameSave; }

    public override bool GetResult() { return loadSaveResult; }

    /// <summary>
    /// When the load failed, this logs an error but still returns the text, which is then the empty
    /// string set at the start of Run.
    /// </summary>
    public string GetResultLoadedSave() { if(!loadSaveResult){Debug.LogError("result is false"); }  return loadedSave; }



    /// <summary>
    /// Returns false only when a tag is missing; an empty payload, or one rejected by the MD5
    /// check, still returns true with outSave empty. Example:
    /// "&lt;SAVE_DATA&gt;abc&lt;/SAVE_DATA&gt;" gives index_start 0+11=11 and index_end 14, so
    /// Substring(11, 3) is "abc" before decryption.
    /// </summary>
    public static bool ParseSaveFromServer(string text, out string outSave) {
        outSave = string.Empty;
        string start_saveTag = "<SAVE_DATA>";
        string end_saveTag = "</SAVE_DATA>";
        int index_start = text.IndexOf(start_saveTag);
        if (index_start < 0) { return false; }
        index_start += start_saveTag.Length;
        // The end tag is searched for from just after the start tag, so a closing tag that appears
        // earlier in the reply is ignored.
        int index_end = text.IndexOf(end_saveTag,index_start);
        if (index_end < 0) { Debug.LogError("server save - " + end_saveTag + " missing" + text); return false; }
        outSave = text.Substring(index_start, index_end - index_start);

        if (outSave.Length > 0) {
            outSave = CloudSave_Utils.AES_decrypt(outSave);
        }

        string md5save;
        // The return value is ignored. If <DATA_MD5> is absent, md5save stays empty, so any
        // non-empty save fails the comparison below because a hex digest is never empty.
        ParseSaveMD5FromServer(text, out md5save);
        string md5get=CloudSave_Utils.MD5_encryptWithSalt(outSave);
        // The digest is computed over the decrypted text plus the salt, so a match needs the
        // stored value to be the salted hash of that same plain text.
        if (outSave.Length>0 && md5save!=md5get) {
            Debug.LogError("Invalid md5 of loaded save - resetting save");
            outSave=string.Empty;
        }


        return true;
    }

    /// <summary>
    /// Uses the same tag scan as ParseSaveFromServer but returns the raw digest text without any
    /// decoding.
    /// </summary>
    public static bool ParseSaveMD5FromServer(string text, out string outMD5) {
        outMD5 = string.Empty;
        string start_saveTag = "<DATA_MD5>";
        string end_saveTag = "</DATA_MD5>";
        int index_start = text.IndexOf(start_saveTag);
        if (index_start < 0) { return false; }
        index_start += start_saveTag.Length;
        int index_end = text.IndexOf(end_saveTag, index_start);
        if (index_end < 0) { Debug.LogError("server save - " + end_saveTag + " missing" + text); return false; }
        outMD5 = text.Substring(index_start, index_end - index_start);
        return true;
    }

    public override IEnumerator Run() {

        CallOnStart();

        // Both results are cleared first, so a failed or skipped request leaves an empty save and
        // a false result.
        loadedSave = string.Empty;
        loadSaveResult = false;

        if (!CloudSave_UserSession.IsEncryptionEstablished()) {
            CloudSave_ServerCoroutine openSSL = CloudSave_ServerCoroutine.Instantiate(CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(this.callback));
            yield return StartCoroutine(openSSL.Run());
            openSSL.Destroy();
        }

        if (CloudSave_UserSession.IsEncryptionEstablished() && CloudSave_UserSession.IsLoggedIn()) {

                ///
                /// LoadGameSave
                /// 

                WWWForm form = new WWWForm();
                form.AddField("Action", "LoadGameSave");
                form.AddField("Hash", CloudSave_Config.gameHashCode);
                form.AddField("GameName", GetGameID());
                form.AddField("GameVersion", GetGameVersion());
                form.AddField("SID", CloudSave_UserSession.session_id);
                form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
                form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
                form.AddField("SaveName", GetSaveName());

                WWW w = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);
                InfoMessage("tCloudInformationSend");

                yield return w;
                if (CloudSave_Debug.debugLog) { Debug.Log(w.text); }

        if (w.error != null) {
            InfoMessage("tCloudServerCantBeReached");
            Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n" + w.error);
            w.Dispose();
            CallOnEnd();
            yield break;
        }
        else {
            // Only the opening tag is tested here; if the closing tag is missing,
            // ParseSaveFromServer logs it and returns false.
            if (w.text.Contains("<SAVE_DATA>")) {
                loadSaveResult = ParseSaveFromServer(w.text, out loadedSave);
            }
            else {
                Debug.Log(w.text);
                InfoMessage(w.text);
            }
            w.Dispose();
        }
        }

        CallOnEnd();
    }

}
