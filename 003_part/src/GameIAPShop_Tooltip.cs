/*
 * Drives two blink timers for the shop screen, both advanced in Update. The free-gold tooltip
 * waits an initial delay, then asks the shop script whether it may show; if so it blinks for
 * showTooltipTimeSec, hides, and waits nextShowTooltipTimeSec, otherwise it asks again each
 * second. The sale info blinks only while saleDelayTime is positive and hides when that runs out.
 */
using UnityEngine;

[System.Serializable]
public class GameIAPShop_Tooltip:MonoBehaviour
{
	public GameIAPShop shopScript=null;
	public GameObject shopScreen=null;
	public GameObject freeGoldTooltipItem=null;
	public float startShowTooltipDelaySec=5f;
	public float showTooltipTimeSec=15f;
	public float blinkTooltipOnTimeSec=0.8f;
	public float blinkTooltipOffTimeSec=0.5f;
	public float nextShowTooltipTimeSec=300f;
	public GameObject saleInfo=null;
	public float saleStartBlinkingTimeSec=5f;

	protected float delayTime=0;
	protected float blinkTime=0;
	protected bool isBlinking=false;

	protected float saleDelayTime=0f;
	protected float saleBlinkTime=0f;

	public virtual void Start()
	{
		delayTime=startShowTooltipDelaySec;
		freeGoldTooltipItem.SetActive(false);

		saleInfo.SetActive(false);
		saleDelayTime=0;
	}
	public virtual void OnDisable()
	{
		if(isBlinking)
			delayTime=0;
		if(saleDelayTime>0)
			saleDelayTime=0.01f;
	}

	public virtual void Update()
	{
		if(delayTime>0)
		{
			delayTime-=Time.deltaTime;
			if(delayTime<=0)
				delayTime=0;
		}
		if(delayTime==0)
		{
			if(isBlinking)
			{
				isBlinking=false;
				blinkTime=0;
				freeGoldTooltipItem.SetActive(false);
				delayTime=nextShowTooltipTimeSec;
			}
			else
			{
				if(shopScript.CanShowFreeGoldTooltip())
				{
					isBlinking=true;
					blinkTime=0;
					// With blinkTime zero and the tooltip hidden, the next blink step toggles it
					// on at once.
					freeGoldTooltipItem.SetActive(false);
					delayTime=showTooltipTimeSec;
				}
				else
				{
					delayTime=1f;
				}
			}
		}

		if(isBlinking)
		{
			blinkTime-=Time.deltaTime;
			if(blinkTime<=0)
			{
				freeGoldTooltipItem.SetActive(!freeGoldTooltipItem.activeSelf);
				// Adding rather than assigning keeps any overshoot, so the tooltip stays on 0.8s
				// and off 0.5s on average with default values.
				blinkTime+=freeGoldTooltipItem.activeSelf?blinkTooltipOnTimeSec:blinkTooltipOffTimeSec;
			}
		}


		if(saleDelayTime>0)
		{
			saleDelayTime-=Time.deltaTime;
			if(saleDelayTime<=0)
			{
				saleDelayTime=0;
				saleInfo.SetActive(false);
			}
			else
			{
				saleBlinkTime-=Time.deltaTime;
				if(saleBlinkTime<=0)
				{
					saleInfo.SetActive(!saleInfo.activeSelf);
					saleBlinkTime+=saleInfo.activeSelf?blinkTooltipOnTimeSec:blinkTooltipOffTimeSec;
				}
			}
		}
	}
}
