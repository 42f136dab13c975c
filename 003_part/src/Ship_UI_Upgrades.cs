/*
 * Drives the ship-upgrade panel for the current ship. OnEnable loads the ship's manifest and
 * writes the title. OpenDescripion stores the chosen upgrade id, its price and whether it can be
 * bought, fills the description and picks which buttons to show. UpgradeNow, or the rewarded-video
 * chain (OnFreeUpgradeForVideoAd, then OnResultFreeUpgradeForVideoAd, then
 * RewardVideoAdWatchedCallback), later applies that stored upgrade through DoUpdate. For this
 * reason OpenDescripion must run before any of them.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Ship_UI_Upgrades : MonoBehaviour
{
	public TextMesh title;
	public GameObject buttons;
	public GameObject descriptionWindow;
	public TextMesh descriptionTitle;
	public TextMesh descriptionText;
	public GameObject upgradeButton;
	public GameObject getGoldButton;
	public Renderer icon;

	/// <summary>
	/// Manifest of the ship returned by ShipControl.GetShip(); when it is null, OnEnable writes a
	/// fixed title and skips UpdateText.
	/// </summary>
	private Manifest m;
	private int uid;
	private int uprice;
	private bool uCanUpgrage;

	public virtual void OnEnable()
	{
		buttons.SetActive(true);
	
		descriptionWindow.SetActive(false);

		m = ShipControl.GetShip().manifest;
		if (m == null)
			title.text = "No active ship";
		else
			UpdateText();
	}

	public virtual void UpdateText()
	{
		title.text = Trl.Get("tShipUpgrades");
		title.text = RuntimeServices.op_Addition(
			title.text,
			RuntimeServices.op_Addition(
				RuntimeServices.op_Addition(
					RuntimeServices.op_Addition("\n", ShipData.GetTypeName(m.typeID)),
					"   "),
				m.myName));
	}

	public virtual void OpenDescripion(int i, int prev, int price, Material mat)
	{
		uid = i;
		uprice = price;

		// An upgrade can be bought only when it is not yet owned and its prerequisite prev is
		// owned. If i is already owned, this is false and both buttons stay hidden.
		uCanUpgrage = !m.upgrade.Has(i) &&
                  m.upgrade.Has(prev);

		icon.material = mat;

		descriptionWindow.SetActive(true);
		descriptionTitle.text = Trl.Get(RuntimeServices.op_Addition("tUpgrade", i));
		descriptionText.text = RuntimeServices.op_Addition(
			Trl.Get(RuntimeServices.op_Addition("tUpgradeD", i)),
			"\n\n");

		if (!m.upgrade.Has(i))
		{
			descriptionText.text = RuntimeServices.op_Addition(
				descriptionText.text,
				RuntimeServices.op_Addition(
					RuntimeServices.op_Addition(
						RuntimeServices.op_Addition(Trl.Get("tPrice"), ": "),
						price),
					"\n"));

			if (!m.upgrade.Has(prev))
				descriptionText.text = RuntimeServices.op_Addition(
					descriptionText.text,
					RuntimeServices.op_Addition(
						RuntimeServices.op_Addition(Trl.Get("tNeedUpgrade"), " "),
						Trl.Get(RuntimeServices.op_Addition("tUpgrade", prev))));
			else if (Player.GetGold() < price)
				descriptionText.text = RuntimeServices.op_Addition(
					descriptionText.text,
					Trl.Get("tNotEnoughGold"));
		}

		// Sent only after the description text has been fully assembled.
		descriptionText.gameObject.SendMessage("BreakNow");

		// At most one of the two buttons is shown: upgrade when gold covers the price, get-gold
		// when it does not and the player is in a base or town.
		upgradeButton.SetActive(
			uCanUpgrage &&
			Player.GetGold() >= price);

		getGoldButton.SetActive(
			uCanUpgrage &&
			Player.GetGold() < price &&
			Player.IsInBaseOrTown());

		// The upgrade list stays hidden while the description is open.
		// UpgradeNow and RewardVideoAdWatchedCallback turn it back on.
		buttons.SetActive(false);
	}

	public virtual void UpgradeNow()
	{
		DoUpdate(false);
		descriptionWindow.SetActive(false);
		buttons.SetActive(true);
	}

	public virtual void DoUpdate(bool forFree)
	{
		// uprice and uid come from the last OpenDescripion call; the free video path passes true
		// and keeps the gold.
		if (!forFree)
			Player.AddGold(-uprice);

		m.AddUpgrade((eUpgrade)uid);

		Player.RaiseChangesCounter();
		UpdateText();
	}

	public virtual void GameCondition_CanShowFreeUpgradeForVideo(GameConditionResult result)
	{
		// The result is only ever set to true, so a false result supplied by the caller stays
		// false when any test fails.
		if (uCanUpgrage &&
            uprice <= GameConfig.GetConfigValueAsInt("RewardFreeShipUpgradePriceLimit") &&
			GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeShipUpgrade) &&
            GameAdsController.IsAvailableRewardVideoAd()) 
            result.result = true;
	}

	public virtual void OnFreeUpgradeForVideoAd()
	{

		Mission_UI.MessageBoxNoTranslate(
            Trl.Get("tFreeShipUpgradeForVideoQuestion"),
			true,
			new CompilerGenerated.MessageBoxAnswer(this.OnResultFreeUpgradeForVideoAd),
			false,
			false);

		SoundManager.Play(eSoundFX.check_out);
	}

	public virtual void OnResultFreeUpgradeForVideoAd(bool yes)
	{
		if (!yes) return;

        GameAdsController.ShowRewardVideoAd(
            this.RewardVideoAdWatchedCallback,                //rewardCallback
            GameAdsController.eVideoAdRewardType.freeShipUpgrade);  //type
	}

	public virtual void RewardVideoAdWatchedCallback()
	{
		// The watch time is recorded before the upgrade is applied and the panels are swapped
		// back.
		GameAdsController.SetVideoRewardLastWatchTime(GameAdsController.eVideoAdRewardType.freeShipUpgrade);
		DoUpdate(true);
		descriptionWindow.SetActive(false);
		buttons.SetActive(true);
	}
}
