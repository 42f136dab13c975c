/*
 * Sends a change-password request to the configured server and records whether the server reported
 * success. Run first opens an encryption session through a nested OpenSSLSession coroutine when
 * none is established. It posts the form only if the session is encrypted, the user is logged in
 * and both passwords set through InitParams are non-empty. GetResult becomes true only when the
 * reply contains <CHANGE_OK>; any other reply text is passed to InfoMessage.
 */
using UnityEngine;
using System;
using System.Collections;

public class CloudSave_ServerCoroutine_ChangePassword : CloudSave_ServerCoroutine {

    protected bool changePasswordResult = false;

    protected string oldPassword = string.Empty;
    protected string newPassword = string.Empty;



    /// <summary>
    /// Must be called before Run; if either value is left empty, Run sends nothing and GetResult
    /// stays false.
    /// </summary>
    public void InitParams(string _oldPassword, string _newPassword) {
        oldPassword = _oldPassword;
        newPassword = _newPassword;
    }



    public override CoroutineType GetCoroutineType() { return CoroutineType.ChangePassword; }

    public override bool GetResult() { return changePasswordResult; }



    public override IEnumerator Run() {

        CallOnStart();

        // Reset on every Run so that a reused instance does not report an earlier success.
        changePasswordResult = false;

        if (!CloudSave_UserSession.IsEncryptionEstablished()) {
            // The nested session coroutine gets a new callback built from this one and runs to
            // completion on this component. It is then destroyed before the session state is
            // checked again below.
            CloudSave_ServerCoroutine openSSL = CloudSave_ServerCoroutine.Instantiate(CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(this.callback));
            yield return StartCoroutine(openSSL.Run());
            openSSL.Destroy();
        }

        if (CloudSave_UserSession.IsEncryptionEstablished() && CloudSave_UserSession.IsLoggedIn() &&
            !oldPassword.Equals(string.Empty) && !newPassword.Equals(string.Empty)) {

                ///
                /// ChangePassword
                /// 

                WWWForm form = new WWWForm();
                form.AddField("Action", "ChangePassword");
                form.AddField("Hash", CloudSave_Config.gameHashCode);
                form.AddField("GameName", GetGameID());
                form.AddField("GameVersion", GetGameVersion());
                form.AddField("SID", CloudSave_UserSession.session_id);
                form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
                // Both passwords go through AES_encrypt with the MD5 flag set, so each is replaced
                // by its MD5 hex digest before being added to the form.
                form.AddField("Password", CloudSave_Utils.AES_encrypt(oldPassword, true));
                form.AddField("NewPassword", CloudSave_Utils.AES_encrypt(newPassword, true));

                WWW w = new WWW(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);
                InfoMessage("tCloudInformationSend");

                yield return w;
                if (CloudSave_Debug.debugLog) { Debug.Log(w.text); }

        // On a transport error, CallOnEnd runs before yield break so that listeners still learn
        // the request has ended.
        if (w.error != null) {
            InfoMessage("tCloudServerCantBeReached");
            Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n" + w.error);
            w.Dispose();
            CallOnEnd();
            yield break;
        }
        else {
            if (w.text.Contains("<CHANGE_OK>")) {
                    changePasswordResult = true;
            } else {
                    Debug.Log(w.text);
                    InfoMessage(w.text);
            }
            w.Dispose();
        }
        }

        CallOnEnd();

    }

}
