/*
 * Base MonoBehaviour for cloud-save server requests. The static Instantiate factory creates a new
 * GameObject named after the requested CoroutineType, attaches the matching subclass and stores
 * the caller's callback. A caller then starts Run() as a Unity coroutine, reads GetResult() once
 * it has finished, and calls Destroy() to remove the host GameObject. Subclasses bracket their
 * work with CallOnStart and CallOnEnd, which set the isRunning flag and notify the callback.
 * InfoMessage passes status text on to the callback, and every call to the callback is skipped
 * when it is null.
 */
using System;
using UnityEngine;
using System.Collections;


public class CloudSave_ServerCoroutine : MonoBehaviour {

        /// <summary>
        /// Each value maps to exactly one subclass in Instantiate, and Enum.GetName of the value
        /// also becomes the host GameObject's name.
        /// </summary>
        public enum CoroutineType {
            ChangePassword,
            LoadGameSave,
            Login,
            OpenSSLSession,
            SendResetPassword,
            StoreGameSave,
        }

        protected CloudSave_CoroutineCallback callback;
        /// <summary>
        /// Only CallOnStart and CallOnEnd change this, so it reads true between those two calls
        /// inside a subclass's Run.
        /// </summary>
        protected bool isRunning = false;



        public static CloudSave_ServerCoroutine Instantiate(CoroutineType type, CloudSave_CoroutineCallback callback) {
            return Instantiate(type, callback, false);
        }

        /// <summary>
        /// Without dontDestroyOnLoad the host GameObject is destroyed on a scene load, and
        /// coroutines started on this component stop with it.
        /// </summary>
        public static CloudSave_ServerCoroutine Instantiate(CoroutineType type, CloudSave_CoroutineCallback callback, bool dontDestroyOnLoad) {

            GameObject go = new GameObject(Enum.GetName(typeof(CoroutineType), type));
            if (dontDestroyOnLoad) { DontDestroyOnLoad(go); }

            CloudSave_ServerCoroutine coroutine = null;
            switch (type) {

                case CoroutineType.ChangePassword:
                    coroutine = go.AddComponent<CloudSave_ServerCoroutine_ChangePassword>();
                break;

                case CoroutineType.LoadGameSave:
                    coroutine = go.AddComponent<CloudSave_ServerCoroutine_LoadGameSave>();
                break;

                case CoroutineType.Login:
                    coroutine = go.AddComponent<CloudSave_ServerCoroutine_Login>();
                break;

                case CoroutineType.OpenSSLSession:
                    coroutine = go.AddComponent<CloudSave_ServerCoroutine_OpenSSLSession>();
                break;

                case CoroutineType.SendResetPassword:
                    coroutine = go.AddComponent<CloudSave_ServerCoroutine_SendResetPassword>();
                break;

                case CoroutineType.StoreGameSave:
                    coroutine = go.AddComponent<CloudSave_ServerCoroutine_StoreGameSave>();
                break;

            }

            if (coroutine == null) {
                return null;
            }

            // The callback is assigned after AddComponent returns, so it is still null during the
            // component's Awake and OnEnable.
            coroutine.callback = callback;
            return coroutine;
        }

        /// <summary>
        /// These base versions only log an error and return placeholder values, so each concrete
        /// subclass overrides GetCoroutineType, Run and GetResult.
        /// </summary>
        public virtual CoroutineType GetCoroutineType() { Debug.LogError("must be implemented"); return CoroutineType.Login; }

        public virtual IEnumerator Run() { Debug.LogError("must be implemented"); yield return false; }
        public virtual bool GetResult() { Debug.LogError("must be implemented"); return false; }

        /// <summary>
        /// Destroys the whole host GameObject rather than just this component, and Unity carries
        /// out the destruction at the end of the current frame.
        /// </summary>
        public void Destroy() {
            Destroy(this.gameObject);
        }



        public bool IsRunning() { return isRunning; }

        /// <summary>
        /// Every subclass calls this first in Run, so listeners see the start before any network
        /// request is made.
        /// </summary>
        protected void CallOnStart() {
            isRunning = true;
            if (callback != null) { callback.OnStartCoroutine(this); }
        }

        /// <summary>
        /// Every exit path of Run must reach this, including early yield breaks, or IsRunning stays
        /// true and the callback never receives the end notification.
        /// </summary>
        protected void CallOnEnd() {
            isRunning = false;
            if (callback != null) { callback.OnEndCoroutine(this); }
        }

        protected void InfoMessage(string strMsg) { if (callback != null) { callback.InfoMessage(strMsg); } }
        protected void InfoMessage(string strMsg1, string strMsg2) { if (callback != null) { callback.InfoMessage(strMsg1, strMsg2); } }



        ///
        /// parameters
        /// 

        protected string GetGameID() { return CloudSave_GameInterface.instance.GetGameID(); }
        /// <summary>
        /// Like GetGameID, these read the CloudSave_GameInterface singleton at call time, so the
        /// form carries the game's current values when it is built.
        /// </summary>
        protected string GetGameVersion() { return CloudSave_GameInterface.instance.GetGameVersion(); }
        protected string GetSaveName() { return CloudSave_GameInterface.instance.GetSaveName(); }
}
