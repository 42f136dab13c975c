/*
 * Holds one offer-wall entry: its descriptive strings and gold reward, plus runtime flags for
 * install checks, reward state and icon download.
 */
using UnityEngine;

[System.Serializable]
public class OfferWallItem{
	public string id="";
	public string bundleID="";
	public string installLink="";
	public string name="";
	public string description="";
	public string iconFile="";
	public int goldReward=0;

	public bool installedCheckReceived=false;
	public bool installed=false;
	public bool rewarded=false;
	public Texture iconTexture=null;
	public bool iconTextureDownloadFailed=false;
	public bool wwwClick=false;
	public bool gyroscopeRequired=false;
}
