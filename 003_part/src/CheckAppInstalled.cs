/*
 * Asks the Android package manager, through the Unity player's current activity, whether a launch
 * intent exists for bundleID. It stores the answer in isInstalled, passes itself to resultCallback
 * if one is set, and then destroys its own GameObject. bundleID and resultCallback must be set
 * before Start runs.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class CheckAppInstalled : MonoBehaviour
{
	public string bundleID;
	public string customParam;
	
	public CheckAppInstalled()
	{
 		bundleID = string.Empty;
 		customParam = string.Empty;
	}
	
	[System.NonSerialized]
	[HideInInspector]
	public bool isInstalled;
	
	[System.NonSerialized]
	[HideInInspector]
	public ICallable resultCallback;
	
	
	public virtual void Start()
	{
		isInstalled = false;
		AndroidJavaObject appObj = null;
		try {
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			// Any exception from the Java calls is swallowed and leaves appObj null, so the app
			// then reads as not installed.
			appObj = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
		} catch (System.Exception) {
		}
		
		if (appObj != null) isInstalled = true;
		if (resultCallback != null)
		{
			resultCallback.Call(new object[] { this });	
		}
		
		// The object is destroyed even without a callback, so the result can only be read through
		// the callback.
		Object.Destroy(gameObject);
	}
	
	public virtual void Main() {}
}
