/*
 * While this object is enabled, tells GameAdsController that a banner-off zone is entered, and
 * that it is left on disable.
 */
using UnityEngine;

[System.Serializable]
public class GameAdsBannerOff : MonoBehaviour
{
	public virtual void Start()
	{
	}
	
	public virtual void OnEnable()
	{
		GameAdsController.OnEnterBannerOff();
	}
	
	public virtual void OnDisable()
	{
		GameAdsController.OnLeaveBannerOff();
	}
	
	public virtual void Main() {}
}
