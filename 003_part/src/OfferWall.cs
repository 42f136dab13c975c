using UnityEngine;

/// <summary>
/// The offer wall: instance is the one in the scene, null while there is none (OfferWall_OpenButton
/// tests it). Its open button shows only while the wall's service has offers.
/// </summary>
[System.Serializable]
public class OfferWall : MonoBehaviour
{
	[System.NonSerialized]
	public static OfferWall instance = null;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public virtual bool IsOpenButtonVisible()
	{
		return GameAdsController.IsIronSourceOfferWallAvailable();
	}
}
