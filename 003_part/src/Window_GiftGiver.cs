using UnityEngine;

/// <summary>
/// Window of the port for giving gold (from Window_Gift_SelectGold) or a ship (from the ship's
/// panel) to another player, named by the account ID the cloud menu shows, with a message. Giving
/// needs the premium gift giver; without it the window does not open and the player is told where
/// to get it. The gift goes to the server (MultiplayerWWW.AddPlayerGift: "gold=N", or "ship=" and
/// the base64 of the ship's save line); only once the server took it is the gold or the ship
/// removed from the player and the game saved. The receiver gets it with a later log-in.
/// </summary>
[System.Serializable]
public class Window_GiftGiver : MonoBehaviour
{
	/// <summary>
	/// What is given: "Gold: 500" or the ship's name and type.
	/// </summary>
	public TextMesh giftText;
	/// <summary>
	/// The receiver's account ID (as CloudSave_UserSession.GetStringUIDFromAccountID writes it).
	/// </summary>
	public MUI_InputText receiverInput;
	public MUI_InputText messageInput;

	protected eGiveGiftMode mode = eGiveGiftMode.none;
	protected int goldValue;
	protected Manifest shipManifest;
	protected MultiplayerWWW request;

	/// <summary>
	/// Ignored while a gift is on its way (its gold or ship is taken when the server answers).
	/// </summary>
	public virtual void SetGivingGold(int gold)
	{
		if (request)
			return;
		mode = eGiveGiftMode.gold;
		goldValue = gold;
		shipManifest = null;
		Open();
	}

	public virtual void SetGivingShip(Ship ship)
	{
		if (request)
			return;
		mode = eGiveGiftMode.ship;
		goldValue = 0;
		shipManifest = ship ? ship.manifest : null;
		Open();
	}

	protected virtual void Open()
	{
		if (!Player.special.HasPremiumGiftGiver())
		{
			mode = eGiveGiftMode.noGiftGiverInfo;
			gameObject.SetActive(false);
			// The ship panel it was opened from tells where to get it (its box can open the shop)
			// and closes.
			foreach (Ship_Info panel in FindObjectsOfType<Ship_Info>())
				panel.OnShowNoGiftGiverInfoWindow();
			return;
		}
		receiverInput.text = string.Empty;
		messageInput.text = string.Empty;
		if (mode == eGiveGiftMode.gold)
			giftText.text = Trl.GetFormat("tGiftGiverGivingGoldFormat", goldValue.ToString());
		else if (shipManifest != null)
			giftText.text = Trl.GetFormat("tGiftGiverGivingShipFormat", shipManifest.myName, ShipData.GetTypeName(shipManifest.typeID));
		giftText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		gameObject.SetActive(true);
	}

	public virtual void OnClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Sends the gift; a wrong ID, nothing to give or the player's last ship are refused here.
	/// </summary>
	public virtual void OnSendGift()
	{
		if (request)
			return;

		uint receiverId = 0;
		if (!CloudSave_UserSession.GetAccountIDFromStringUID(receiverInput.text.Trim(), ref receiverId))
		{
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverWrongReceiverID"), false, null);
			return;
		}

		string item;
		if (mode == eGiveGiftMode.gold)
		{
			goldValue = Mathf.Min(goldValue, Player.GetGold());
			if (goldValue <= 0)
			{
				OnClose();
				return;
			}
			item = "gold=" + goldValue;
		}
		else if (mode == eGiveGiftMode.ship && shipManifest != null)
		{
			int ships = 0;
			foreach (Manifest m in Player.manifest)
				if (m.IsShip())
					ships++;
			if (ships <= 1)
			{
				Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverCantGiveLastShip"), false, null);
				return;
			}
			item = "ship=" + CloudSave_Utils.EncodeBase64(shipManifest.GetSaveString());
		}
		else
			return;

		string message = MultiplayerSession.FilterBadWordChat(messageInput.text.Trim());
		request = MultiplayerWWW.AddPlayerGift(receiverId.ToString(), item, CloudSave_Utils.EncodeBase64(message), OnGiftSent, OnGiftSendError);
	}

	public virtual void OnGiftSent(WWWReplyResult result)
	{
		request = null;
		if (result != WWWReplyResult.OK)
		{
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverReceiverNotFound"), false, null);
			return;
		}

		if (mode == eGiveGiftMode.gold)
			Player.AddGold(-goldValue);
		else
			Player.RemoveShip(shipManifest);
		Player.SaveImmediatelyAfterImportantChange();
		mode = eGiveGiftMode.none;
		shipManifest = null;

		if (this)
			gameObject.SetActive(false);
		Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverSentInfo"), false, null);
	}

	public virtual void OnGiftSendError(MultiplayerWWWErrorCode e)
	{
		request = null;
		Debug.Log("Window_GiftGiver: " + e);
		if (e == MultiplayerWWWErrorCode.ErrorConnectingServer)
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverSendError"), false, null);
		else
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverMustBeLoggedIn"), false, null);
	}
}
