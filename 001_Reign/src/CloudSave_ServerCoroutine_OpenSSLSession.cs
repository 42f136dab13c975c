using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Opens the session with the server before any other request: the server answers "&lt;SID=id&gt;"
/// and the id goes with every later request. The key exchange that would follow is off
/// (CloudSave_Utils' AES/RSA give their input back), so nothing more is sent.
/// </summary>
public class CloudSave_ServerCoroutine_OpenSSLSession : CloudSave_ServerCoroutine {

    protected bool openSessionResult = false;



    public override CoroutineType GetCoroutineType() { return CoroutineType.OpenSSLSession; }

    public override bool GetResult() { return openSessionResult; }



    public override IEnumerator Run() {

        CallOnStart();

        openSessionResult = false;

        ///
        /// OpenSSLSession
        /// 

        WWWForm form = new WWWForm();
        form.AddField("Action", "OpenSSLSession");
        form.AddField("Hash", CloudSave_Config.gameHashCode);
        form.AddField("GameName", GetGameID());
        form.AddField("GameVersion", GetGameVersion());

        WWW w = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);

        yield return w;
        if (CloudSave_Debug.debugLog) { Debug.Log(w.text); }

        if (w.error != null) {
            InfoMessage("tCloudServerCantBeReached");
            Debug.LogError("Server can't be reached: " + CloudSave_Config.URLtoServer + "\n" + w.error);
            w.Dispose();
            CallOnEnd();
            yield break;
        }

        string sid;
        if (CloudSave_Utils.GetValueOfTag(w.text, "<SID=", out sid) && sid.Length > 0) {
            CloudSave_UserSession.session_id = sid;
            openSessionResult = true;
        } else {
            Debug.Log(w.text);
            InfoMessage(w.text);
        }
        w.Dispose();

        CallOnEnd();
    }

}
