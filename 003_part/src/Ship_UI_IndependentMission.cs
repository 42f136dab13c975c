/*
 * Unity panel for sending the current ship on one of three independent mission types, or for
 * reading a description of each type. Each button handler passes a fixed type to OnSendTo or
 * OnShowInfo. Both of those get the ship from ShipControl.GetShip() and pick a translation key by
 * type.
 */
using Boo.Lang;
using System;
using UnityEngine;


[Serializable]
public class Ship_UI_IndependentMission : MonoBehaviour
{
	public GameObject infoWindow;

	public TextMesh infoText;

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
		// Hides the description window every time the panel is enabled, so a previously opened
		// description is not still showing.
		infoWindow.SetActive(false);
	}

	public virtual void OnSendToSafeTrade()
	{
		OnSendTo(eIndependentMissionType.safeTrade);
	}

	public virtual void OnShowSafeTradeInfo()
	{
		OnShowInfo(eIndependentMissionType.safeTrade);
	}

	public virtual void OnSendToRiskyTrade()
	{
		OnSendTo(eIndependentMissionType.riskyTrade);
	}

	public virtual void OnShowRiskyTradeInfo()
	{
		OnShowInfo(eIndependentMissionType.riskyTrade);
	}

	public virtual void OnSendToPiracy()
	{
		OnSendTo(eIndependentMissionType.piracy);
	}

	public virtual void OnShowPiracyInfo()
	{
		OnShowInfo(eIndependentMissionType.piracy);
	}

	public virtual void OnSendTo(eIndependentMissionType type)
	{
		Player.SendShipToIndependentMission(ShipControl.GetShip(), type);
		// Hides this panel once the ship is dispatched, then shows the translated confirmation for
		// the chosen type.
		gameObject.SetActive(false);
		string text = string.Empty;

		switch (type)
		{
			case eIndependentMissionType.safeTrade:
				text = "tShipSendToIndependentMissionInfo_SafeTrade";
				break;
			case eIndependentMissionType.riskyTrade:
				text = "tShipSendToIndependentMissionInfo_RiskyTrade";
				break;
			case eIndependentMissionType.piracy:
				text = "tShipSendToIndependentMissionInfo_Piracy";
				break;
		}

		Mission_UI.MessageBoxNoTranslate(Trl.Get(text), false, (ICallable)null);
	}

	public virtual void OnShowInfo(eIndependentMissionType type)
	{
		infoWindow.SetActive(true);
		string text = string.Empty;

		switch (type)
		{
			case eIndependentMissionType.safeTrade:
				text = "tIndependentMissionSafeTradeDescr";
				break;
			case eIndependentMissionType.riskyTrade:
				text = "tIndependentMissionRiskyTradeDescr";
				break;
			case eIndependentMissionType.piracy:
				text = "tIndependentMissionPiracyDescr";
				break;
		}

		// The format string gets two weekly earnings figures for the ship's manifest, computed
		// first with false and then with true as the last argument.
		infoText.text = Trl.GetFormat(text, Player.GetIndependentMissionEarningsWeekly(ShipControl.GetShip().manifest, type, false).ToString(), Player.GetIndependentMissionEarningsWeekly(ShipControl.GetShip().manifest, type, true).ToString());
		// Notifies components on the text object that the text changed, without an error if no
		// component handles the message.
		infoText.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Main()
	{
	}
}
