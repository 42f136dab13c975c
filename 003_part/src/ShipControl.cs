/*
 * Connects the player's touch buttons, keyboard shortcuts and accelerometer to one selected Ship
 * out of the ships spawned in the current area, and keeps the combat HUD in step with that ship.
 * Awake stores the single instance that the static accessors use. Start waits a few frames, polls
 * until ships exist, selects one through ActivateShip, then starts polling coroutines for battery
 * labels and spyglass text, plus one-shot coroutines in port that present cloud deliveries such as
 * player gifts, restored items and reports. The shared state is the ships array, index, ship,
 * battery and batteryDir; selection methods change them, and UpdateBattery and UpdateAmmoText
 * redraw range markers and ammo counts from them. Update runs each frame once ready is set,
 * driving the wind dead-angle meters, reload progress, autofire, keyboard handling and steering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity component that registers itself in Awake as the static instance. UpdateShips, SelectShip,
/// AddShip, GetBatteryDir and UpdateLunetaLooker dereference that instance without checking it, so
/// they need a ShipControl to have run Awake first.
/// </summary>
[System.Serializable]
public class ShipControl : MonoBehaviour
{
	public static float stern = 0.0f;
	/// <summary>
	/// Set in Awake; if several ShipControl objects wake, the static accessors use the one that
	/// woke last.
	/// </summary>
	private static ShipControl instance = null;
	/// <summary>
	/// The controlled ship, always taken from ships[index] by ActivateShip; it stays null until
	/// Start finds spawned ships.
	/// </summary>
	private Ship ship;
	/// <summary>
	/// Shown by ExitGame with a translated warning; SendMessage("TextChanged") on the text object
	/// lets its components react to the new string.
	/// </summary>
	public GameObject exitWarning = null;
	public UnityEngine.TextMesh exitWarningText = null;
	public GameObject ammoWindow = null;
	public GameObject showShipInfoButton = null;
	/// <summary>
	/// Two alternative close buttons; the keyboard handler clicks whichever one is active in the
	/// hierarchy, trying the first before the second.
	/// </summary>
	public GameObject hideShipInfoButton1 = null;
	public GameObject hideShipInfoButton2 = null;
	public GameObject showCargoShopButton = null;
	public GameObject hideCargoShopButton1 = null;
	public GameObject hideCargoShopButton2 = null;
	public GameObject showShipsManageButton = null;
	public GameObject hideShipsManageButton = null;
	public GameObject showAIManageButton = null;
	public GameObject hideAIManageButton = null;
	public GameObject showMapButton = null;
	/// <summary>
	/// If any of these is active in the hierarchy, the ShowMap shortcut does not click
	/// showMapButton.
	/// </summary>
	public GameObject[] mapOffButtons = null;
	public GameObject hideMapButton = null;
	public GameObject showBatteriesButton = null;
	public GameObject hideBatteriesButton = null;
	public GameObject showKeyboardInputButton = null;
	public GameObject keyboardHelpScreen = null;
	public GameObject showTavernButton = null;
	public GameObject showCompassButton = null;
	public GameObject hideCompassButton = null;
	public GameObject hideSpyglassButton = null;
	/// <summary>
	/// UpdateSailsUIPos moves sailsRootObject to one of the three anchor objects below, according
	/// to whether the steering wheel is shown and whether time is paused.
	/// </summary>
	public GameObject sailsRootObject = null;
	public GameObject sailsPosForWheelVisible = null;
	public GameObject sailsPosForWheelInvisible = null;
	public GameObject sailsPosForWheelInvisiblePause = null;
	public GameObject sailOnButton = null;
	public GameObject sailOffButton = null;
	public GameObject sailOnBackButton = null;
	public GameObject sailOffBackButton = null;
	public MUI_SliderVertical sailSpeedSlider = null;
	public GameObject mortarRange = null;
	/// <summary>
	/// Refreshed from Player.GetSpawnedShipsInThisArea and edited in place by AddShipLocal and
	/// RemoveShipLocal; index points into it.
	/// </summary>
	public Ship[] ships;
	public UnityEngine.TextMesh infoLuneta;
	/// <summary>
	/// batteryInfo and batteryPos are indexed by battery direction 0 to 3; Update copies each
	/// batteryPos position onto its label every frame.
	/// </summary>
	public UnityEngine.TextMesh[] batteryInfo = null;
	public UnityEngine.Transform batteryPivot = null;
	public UnityEngine.Transform[] batteryPos;
	/// <summary>
	/// Range markers that ActivateShip parents to the current ship; UpdateBattery sets their local
	/// position, rotation and scale for the selected battery.
	/// </summary>
	public UnityEngine.Transform rangeR;
	public UnityEngine.Transform rangeL;
	public UnityEngine.Transform rangeIcon;
	public UnityEngine.Transform rangeIcon2;
	public GameObject fireUI = null;
	public GameObject showFireUIbutton = null;
	/// <summary>
	/// rangeIconMaterial is indexed by the battery's ammoType; ammoButtonMaterial uses the same
	/// index, with slot 4 reserved for double shot.
	/// </summary>
	public UnityEngine.Material[] rangeIconMaterial = null;
	public UnityEngine.Material[] ammoButtonMaterial = null;
	public UnityEngine.Renderer ammoButton = null;
	/// <summary>
	/// Slots 0 to 3 show cargo counts 0 to 3 as read by UpdateAmmoText; slot 4 shows explosive
	/// balls and is only visible when the ship has a mortar.
	/// </summary>
	public UnityEngine.TextMesh[] ammoText = null;
	public Ship_HP_bar enemyHPbar;
	/// <summary>
	/// Used by UpdateAmmoText as 0 barrel traps, 1 oil, 2 plain ball count, 5 rum and 6 the label
	/// on ammo button 0.
	/// </summary>
	public UnityEngine.TextMesh[] extraText = null;
	public GameObject throwBarrelDirButton = null;
	/// <summary>
	/// One icon per throw direction; its length is also the modulus SetThrowDir uses to cycle
	/// directions.
	/// </summary>
	public GameObject[] throwBarrelDirIcons = null;
	public GameObject buttonAmmoBall = null;
	public GameObject buttonAmmoDoubleBall = null;
	/// <summary>
	/// Slot 0 is active while the spyglass is off and slot 1 while it is on; ZoomOnOff swaps them.
	/// </summary>
	public GameObject[] zoomOnOffScreen = null;
	/// <summary>
	/// Slots 0 and 1 mark the two edges of the wind dead zone, slot 2 the direction the wind blows
	/// from; Awake detaches all three so they are positioned in world space.
	/// </summary>
	public UnityEngine.Transform[] deadAngleMeter = null;
	public UnityEngine.Material[] deadAngleMaterial = null;
	/// <summary>
	/// Position of ship inside ships; UpdateShips sets -1 so that ChangeShip(1) steps to 0.
	/// </summary>
	private int index = 0;
	/// <summary>
	/// Selected battery direction 0 to 3, cast to batteryDirection; UpdateBattery lays 0 out on the
	/// ship's +x side, 1 on -x, 2 at +z and 3 at -z.
	/// </summary>
	private int batteryDir = 0;
	/// <summary>
	/// The CannonBattery for batteryDir, or null when none is selected; ActivateShip clears it on
	/// every ship change.
	/// </summary>
	private CannonBattery battery;
	/// <summary>
	/// Update returns immediately until Start has found ships and set this.
	/// </summary>
	private bool ready = false;
	/// <summary>
	/// Child named "Follow" of rangeIcon, used as the camera centre while the ship is in guns mode.
	/// </summary>
	private UnityEngine.Transform follow;
	/// <summary>
	/// Last code applied by UpdateSailsUIPos (1 wheel shown, plus 2 when paused); the sails root is
	/// only moved when the code changes.
	/// </summary>
	private int lastShowSteeringWheel = 1;
	/// <summary>
	/// Number of UpdateSailsUIPos calls skipped before the sails root is positioned for the first
	/// time.
	/// </summary>
	private int showSteeringWheelFirstDelay = 3;
	public GameIAPShop iapShopScript;
	/// <summary>
	/// Gifts grouped per giver, at most five items each, filled and cleared by
	/// CheckAddPlayerGiftsFromCloud.
	/// </summary>
	private List<GiftsFromPlayer> giftsFromPlayers = new List<GiftsFromPlayer>();
	/// <summary>
	/// Semicolon-joined gift ids reported to the server as processed.
	/// </summary>
	private string playersGiftsIdsStr = null;
	/// <summary>
	/// Set by either server callback; the gift coroutine waits on it frame by frame.
	/// </summary>
	private bool playersGiftsReceivedDone = false;
	private bool playersGiftsDoneResult = false;
	/// <summary>
	/// Answer of the accept question; preset before each gift message box and overwritten by
	/// AcceptGiftResultCallback.
	/// </summary>
	private bool acceptGiftResult = false;
	private UnityEngine.Renderer rangeIconRenderer;
	private UnityEngine.Renderer rangeIcon2Renderer;
	private UnityEngine.Renderer rangeRRenderer;
	private UnityEngine.Renderer rangeLRenderer;
	/// <summary>
	/// Set in Start for the battleships multiplayer game type; while true, the dead-angle meters
	/// stay hidden.
	/// </summary>
	private bool battleshipsMinigame = false;
    [System.NonSerialized] private static int layerMask = 1 << 14;
    // 1 << 14 = ship
	[System.NonSerialized] private static bool displayedOfferWallPromotion = false;
	public bool hasMortar = false;
	/// <summary>
	/// Greater than zero means ammo button 0 offers this many free balls for a reward video instead
	/// of selecting ammo; UpdateAmmoText recomputes it on every call.
	/// </summary>
	private int freeEmergencyAmmoForVideoCurrCount = 0;
	private Ship enemy;
	/// <summary>
	/// Earliest Time.time at which ThrowBarrel or ThrowOil may act again; both share it.
	/// </summary>
	public float throwTime;
	/// <summary>
	/// Created lazily by Looker and reparented to the current ship.
	/// </summary>
	private UnityEngine.Transform looker;
    
	public virtual void ClearSavegame()
	{
		Player.ClearSavegame(false);
	}
    
	/// <summary>
	/// Needs an instance; returns the currently selected direction 0 to 3.
	/// </summary>
	public static int GetBatteryDir()
	{
		return instance.batteryDir;
	}
    
	/// <summary>
	/// Leaves at once in a base or town, or in multiplayer when the game reports that no warning is
	/// needed. Otherwise it only opens the warning panel: multiplayer picks the no-penalty or
	/// penalty text and appends the fairness line unless that penalty is waived, and single-player
	/// sea missions use the plain warning.
	/// </summary>
	public virtual void ExitGame()
	{
		if (Player.IsInBaseOrTown())
			StartCoroutine(ExitGameNow());
		else if (MultiplayerGame.instance)
		{
			if (MultiplayerGame.instance.IsExitGameWithoutWarning())
				StartCoroutine(ExitGameNow());
			else
			{
				string t;
				if (MultiplayerGame.instance.IsExitGameWithoutPenalty())
				{
					t = Trl.Get("tExitWarningMultiNoPenalty");
					if (!MultiplayerGame.instance.IsExitGameWithoutFairnessPenalty())
						t = t + "\n" + Trl.Get("tExitWarningMulti2FairnessRating");
					exitWarning.SetActive(true);
					exitWarningText.text = t;
					exitWarningText.gameObject.SendMessage("TextChanged");
				}
				else
				{
					t = Trl.Get("tExitWarningMultiWithPenalty");
					if (!MultiplayerGame.instance.IsExitGameWithoutFairnessPenalty())
						t = t + "\n" + Trl.Get("tExitWarningMulti2FairnessRating");
					exitWarning.SetActive(true);
					exitWarningText.text = t;
					exitWarningText.gameObject.SendMessage("TextChanged");
				}
			}
		}
		else
		{
			exitWarning.SetActive(true);
			exitWarningText.text = Trl.Get("tExitWarning");
			exitWarningText.gameObject.SendMessage("TextChanged");
		}
	}
    
	/// <summary>
	/// Multiplayer returns to base through Mission_UI; single player saves, marks Player
	/// uninitialized, waits one frame and loads the main menu level.
	/// </summary>
	public virtual IEnumerator ExitGameNow()
	{
		if (MultiplayerGame.instance)
			StartCoroutine(Mission_UI.Instance().BackFromMissionToBase(eBackFromMulti.Exit));
		else
		{
			Player.SaveOnExitToMainMenu();
			Player.initialized = false;
			// One frame passes between saving and starting the level load.
			yield return null;
			LoadingLevel.LoadLevel(LoadingLevel.levelMainMenu, false);
		}
	}
    
	public virtual void Awake()
	{
		instance = this;
		// Starts with the spyglass overlay hidden.
		zoomOnOffScreen[1].SetActive(false);
		ready = false;
		follow = rangeIcon.Find("Follow");
		// Detaching the meters keeps them from inheriting the ship's rotation, which Update sets
		// explicitly in world space.
		deadAngleMeter[0].parent = null;
		deadAngleMeter[1].parent = null;
		deadAngleMeter[2].parent = null;
		// Renderers are cached once because Update changes their materials every frame.
		rangeIconRenderer = rangeIcon.GetComponent<Renderer>();
		rangeIcon2Renderer = rangeIcon2.GetComponent<Renderer>();
		rangeRRenderer = rangeR.GetComponent<Renderer>();
		rangeLRenderer = rangeL.GetComponent<Renderer>();
	}
    
	public virtual IEnumerator Start()
	{
		if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
			battleshipsMinigame = true;
		// Seven frames pass before any player or ship state is read.
		for (var w = 0; w < 7; w++)
			yield return null;
		// Makes the first barrel or oil throw available immediately.
		throwTime = Time.time;
		if (Player.IsInBaseOrTown())
		{
			// In port there is no wind meter; the wind marker is hidden and the dead-zone tint is
			// made fully transparent.
			deadAngleMeter[2].gameObject.SetActive(false);
			deadAngleMaterial[0].SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, 0.0f));
		}
		ships = Player.GetSpawnedShipsInThisArea();
		// Polls every frame until at least one ship is spawned in the area; there is no time
		// limit.
		while (((ships == null) || (ships.Length == 0)))
		{
			yield return null;
			ships = Player.GetSpawnedShipsInThisArea();
		}
		if (sailSpeedSlider)
			sailSpeedSlider.SetValChangedCallback(OnSailSpeedChangedCallback);
		ready = true;
		MUI_data.SetFloat(eSlider.sail_speed, 1.0f);
		var startShips = ships;
		var startShipsLength = startShips.Length;
		for (var m = 0; m < startShipsLength; m++)
			startShips[m].gameObject.SendMessage("SetBehaviour", startShips[m].manifest.aiType);
		// index is still 0 here, so the first spawned ship becomes the controlled one.
		ActivateShip();
		yield return null;
		yield return null;
		yield return null;
		// SetBattery(0) falls back through directions 2, 3, 0, 1 if the ship has no battery on
		// direction 0.
		SetBattery(0);
		UpdateAmmoText();
		StartCoroutine(UpdateBatteryInfoCoroutine());
		StartCoroutine(UpdatePlayerAndEnemyInfo());
		UpdateThrowBarrelDir();
		if (Player.IsInBaseOrTown())
		{
			ship.Stop();
			UpdateShipMode();
			var portShips = ships;
			var portShipsLength = portShips.Length;
			for (var s = 0; s < portShipsLength; s++)
			{
				var ship = portShips[s];
				ship.SetSailState(eSailState.none);
			}
			Message.Hide();
			if (Player.IsInBaseOrTown())
				StartCoroutine(CheckInfoAboutIndependentMissions());
			if (Player.IsInBase())
				StartCoroutine(CheckInfoAboutMerchantsAuto());
			StartCoroutine(CheckAddItemsFromCloud());
			StartCoroutine(CheckAddPlayerGiftsFromCloud());
			if (Player.IsInBaseOrTown())
				StartCoroutine(ShowOfferWallPromotion());
		}
	}
    
	public static ShipControl Instance()
	{
		return instance;
	}
    
	/// <summary>
	/// Re-reads the ship list; if the current ship is still in it, selection is kept. Otherwise
	/// index becomes -1 and ChangeShip(1) wraps it to (-1 + 1) % length = 0, selecting the first
	/// ship. A null list clears ship without touching index.
	/// </summary>
	public static void UpdateShips()
	{
		instance.ships = Player.GetSpawnedShipsInThisArea();
		if ((instance.ships == null))
			instance.ship = null;
		else
		{
			var shipIndex = 0;
			while (shipIndex < instance.ships.Length)
			{
				if (instance.ships[shipIndex] == instance.ship)
					return;
				shipIndex++;
			}
			instance.index = -1;
			instance.ChangeShip(1);
		}
	}
    
	/// <summary>
	/// Applies gifts sent by other players. The session string holds ITEM tags, each a
	/// comma-separated key/value record with ID, GIVER_ID, ITEM and a base64 MESSAGE. Records are
	/// grouped per giver, all ids are reported to the server, and after a successful reply each
	/// group is shown in a message box and either added to the player or sent back to the giver.
	/// </summary>
	public virtual IEnumerator CheckAddPlayerGiftsFromCloud()
	{
		// Needs pending gift data, a logged-in cloud session and the player in port.
		if (CloudSave_UserSession.add_player_gifts.Length == 0)
			yield break;
		if ((!(CloudSave_GameInterface.instance) || !(CloudSave_UserSession.IsLoggedIn())))
			yield break;
		if (!Player.IsInBaseOrTown())
			yield break;
		// Waits 2.5 seconds, then polls each second until the in-game UI is visible.
		yield return new WaitForSeconds(2.5f);
		while ((!IngameUI.IsVisible()))
			yield return new WaitForSeconds(1.0f);
		var i = 0;
		int giverId;
		var arr = CloudSave_Utils.GetValuesInsideTags(CloudSave_UserSession.add_player_gifts, "ITEM");
		// The session string is cleared before parsing, so the same gifts are not picked up again
		// by a later call.
		CloudSave_UserSession.add_player_gifts = string.Empty;
		giftsFromPlayers.Clear();
		playersGiftsIdsStr = string.Empty;
		i = 0;
		while (i < arr.Length)
		{
			var data = CloudSave_Utils.ParseKeysAssignedValues(arr[i], ',');
			var item = new GiftItem();
			// A record without a parsable GIVER_ID is grouped under giver 0.
			giverId = 0;
			string msg = string.Empty;

			foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in data)
			{
				if (kvp.Key.ToUpper() == "ID")
				{
					int giftId;
					if (System.Int32.TryParse(kvp.Value, out giftId))
						item.gift_id = giftId;
				}
				else if (kvp.Key.ToUpper() == "GIVER_ID")
				{
					int parsedGiverId;
					if (System.Int32.TryParse(kvp.Value, out parsedGiverId))
						giverId = parsedGiverId;
				}
				else if (kvp.Key.ToUpper() == "ITEM")
				{
					// The ITEM value is split at its first '=', as in "gold=100"; a value without
					// '=' skips to the next key of the record. Names other than GOLD are taken as
					// a base64 ship save.
					int eqIndex = kvp.Value.IndexOf('=');
					if (eqIndex<0)
						continue;
					string kName = kvp.Value.Substring(0, eqIndex).Trim();
					string kValue = kvp.Value.Substring(eqIndex + 1).Trim();
					if (kName.ToUpper() == "GOLD")
					{
						item.mode = eGiveGiftMode.gold;
						// If the number does not parse, TryParse leaves goldValue at 0.
						System.Int32.TryParse(kValue, out item.goldValue);
					}
					else
					{
						item.mode = eGiveGiftMode.ship;
						item.shipSave = CloudSave_Utils.DecodeBase64(kValue);
					}
				}
				else if (kvp.Key.ToUpper() == "MESSAGE")
				{
					msg = CloudSave_Utils.DecodeBase64(kvp.Value);
				}
			}
			// Reuses the first group of the same giver that holds fewer than five items, else
			// starts a new one; seven items from giver 12 become groups of five and two.
			GiftsFromPlayer gp = null;
			int j = 0;
			while (j < giftsFromPlayers.Count)
			{
				if (giverId == giftsFromPlayers[j].giver_id)
					if (giftsFromPlayers[j].items.Count < 5)
					{
						gp = giftsFromPlayers[j];
						break;
					}
				j++;
			}
			if (gp == null)
			{
				gp = new GiftsFromPlayer();
				giftsFromPlayers.Add(gp);
			}
			gp.giver_id = giverId;
			// The first non-empty message of a giver's records becomes the group message.
			if ((msg.Length > 0) && (gp.message.Length == 0))
				gp.message = msg;
			gp.items.Add(item);
			// Ids 4, 9 and 11 produce "4;9;11".
			if (playersGiftsIdsStr.Length > 0)
				playersGiftsIdsStr = playersGiftsIdsStr + ";";
			playersGiftsIdsStr = playersGiftsIdsStr + item.gift_id.ToString();
			i++;
		}
		Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverReceivedProcessingMessage"), false, null);
		SoundManager.Play(eSoundFX.check_out);
		playersGiftsReceivedDone = false;
		playersGiftsDoneResult = false;
		// Both callbacks set playersGiftsReceivedDone; the loop below waits every frame with no
		// time limit.
		MultiplayerWWW.DonePlayerGift(playersGiftsIdsStr, CallbackDonePlayerGiftResult, CallbackDonePlayerGiftError);
		while ((!playersGiftsReceivedDone))
			yield return null;
		// If the player left port while waiting, the coroutine ends without applying any gift.
		if (!Player.IsInBaseOrTown())
			yield break;
		if (playersGiftsDoneResult)
		{
			var somethingOverwritten = false;
			i = 0;
			while (i < giftsFromPlayers.Count)
			{
				var gifters = string.Empty;
				for (var j = 0; j < giftsFromPlayers[i].items.Count; j++)
				{
					if (gifters.Length > 0)
						gifters += "\n";
					if (giftsFromPlayers[i].items[j].mode == eGiveGiftMode.gold)
						gifters = gifters + (Trl.Get("tGiftGiverReceivedGold") + " " + giftsFromPlayers[i].items[j].goldValue);
					else
					{
						// The ship save is parsed here only to show its name and type in the
						// message.
						Manifest sm = new Manifest();
						sm.LoadFromString(giftsFromPlayers[i].items[j].shipSave);
						sm.area = Player.area;
						gifters = gifters + (Trl.Get("tGiftGiverReceivedShip") + " " + sm.myName + " (" + ShipData.GetTypeName(sm.typeID) + ")");
					}
				}
				var userMessage = giftsFromPlayers[i].message;
				var yesNoResult = true;
				// This message marks gifts returned by a receiver who declined them;
				// acceptGiftResult is then preset to true, so they are added back without a
				// question.
				if (userMessage == "tGiftGiverRefuseMessage")
				{
					userMessage = Trl.Get("tGiftGiverRefuseMessage");
					yesNoResult = false;
				}
				// For ordinary gifts this starts as false and only AcceptGiftResultCallback can
				// turn it true.
				acceptGiftResult = !yesNoResult;
				string t = Trl.GetFormat("tGiftGiverReceivedMessage", gifters, userMessage);
				if (yesNoResult)
					t = t + "\n\n" + Trl.Get("tGiftGiverReceivedMessageAcceptQuestion");
				if (yesNoResult)
					Mission_UI.MessageBoxNoTranslate(t, true, AcceptGiftResultCallback);
				else
					Mission_UI.MessageBoxNoTranslate(t, false, null);
				// acceptGiftResult is read once the in-game UI reports visible again.
				while ((!IngameUI.IsVisible()))
					yield return null;
				// Declined items are sent back one by one to the giver with the refusal marker as
				// message, which the giver's client recognises through the check above.
				if ((!acceptGiftResult))
				{
					for (var j = 0; j < giftsFromPlayers[i].items.Count; j++)
					{
						string item;
						if (giftsFromPlayers[i].items[j].mode == eGiveGiftMode.gold)
							item = "gold=" + giftsFromPlayers[i].items[j].goldValue;
						else
							item = "ship=" + CloudSave_Utils.EncodeBase64(giftsFromPlayers[i].items[j].shipSave);
						string yourMsgRefused = CloudSave_Utils.EncodeBase64("tGiftGiverRefuseMessage");
						MultiplayerWWW.AddPlayerGift(giftsFromPlayers[i].giver_id.ToString(), item, yourMsgRefused, null, null);
					}
				}
				else
				{
					somethingOverwritten = true;
					for (var j = 0; j < giftsFromPlayers[i].items.Count; j++)
					{
						if (giftsFromPlayers[i].items[j].mode == eGiveGiftMode.gold)
							Player.AddGold(giftsFromPlayers[i].items[j].goldValue);
						else
						{
							Manifest sm = new Manifest();
							sm.LoadFromString(giftsFromPlayers[i].items[j].shipSave);
							sm.area = Player.area;
							// The giver id is appended as "|GIVER:<id>" to the decoded purchase
							// info, which is then re-encoded.
							if (sm.inAppPurchaseInfo.Length > 0)
								sm.inAppPurchaseInfo = CloudSave_Utils.EncodeBase64((System.String)(CloudSave_Utils.DecodeBase64(sm.inAppPurchaseInfo) + "|" + "GIVER:" + giftsFromPlayers[i].giver_id));
							Player.CreateGiftShip(sm);
							// 0.1 seconds pass between created gift ships.
							yield return new WaitForSeconds(0.1f);
						}
					}
				}
				i++;
			}
			// One immediate save covers all accepted groups.
			if (somethingOverwritten)
				Player.SaveImmediatelyAfterImportantChange();
		}
		else
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tGiftGiverReceivedError"), false, null);
		// State is cleared for the next call once all groups were handled or the error message was
		// shown.
		giftsFromPlayers.Clear();
		playersGiftsIdsStr = string.Empty;
	}
    
	public virtual void CallbackDonePlayerGiftResult(bool ret)
	{
		// Reports the server's verdict and releases the wait in CheckAddPlayerGiftsFromCloud.
		playersGiftsDoneResult = ret;
		playersGiftsReceivedDone = true;
	}
    
	public virtual void CallbackDonePlayerGiftError(MultiplayerWWWErrorCode error)
	{
		// Any request error counts as failure, which shows the gift error message.
		playersGiftsDoneResult = false;
		playersGiftsReceivedDone = true;
	}
    
	public virtual void AcceptGiftResultCallback(bool ret)
	{
		acceptGiftResult = ret;
	}
    
	/// <summary>
	/// Reports automatic merchant trading done while away. The message lists each cargo type with a
	/// positive count and the earned and extra gold, and adds a settings hint the first five times,
	/// counted in PlayerPrefs. The counters are reset before the refresh_market check, so with that
	/// option off the report is dropped.
	/// </summary>
	public virtual IEnumerator CheckInfoAboutMerchantsAuto()
	{
		if (!Player.IsInBase())
			yield break;
		if ((Player.infoMerchantsAutoGold == 0))
			yield break;
		string msg;
		msg = null;
		msg = Trl.Get("tMerchantAutoTradedInfo");
		var i = 0;
		while (i < Player.infoMerchantsAutoCargo.Length)
		{
			if ((Player.infoMerchantsAutoCargo[i] > 0))
				msg = msg + "\n" + Cargo.GetName((eCargo)(i)) + ": " + Player.infoMerchantsAutoCargo[i];
			i++;
		}
		msg = msg + "\n" + Trl.GetFormat("tMerchantAutoGoldEarnedFormat", Player.infoMerchantsAutoGold.ToString(), Player.infoMerchantsExtraAutoGold.ToString());
		var infoCnt = PlayerPrefs.GetInt("MerchantAutoSettingsInfo", 0);
		if (infoCnt < 5)
		{
			msg = msg + "\n" + "\n" + Trl.Get("tMerchantAutoSettingsInfo");
			PlayerPrefs.SetInt("MerchantAutoSettingsInfo", infoCnt + 1);
		}
		Player.infoMerchantsAutoGold = 0;
		Player.infoMerchantsExtraAutoGold = 0;
		i = 0;
		while (i < Player.infoMerchantsAutoCargo.Length)
		{
			Player.infoMerchantsAutoCargo[i] = 0;
			i++;
		}
		if ((!MUI_data.Get(eCheck.refresh_market)))
			yield break;
		yield return new WaitForSeconds(2.0f);
		while ((!IngameUI.IsVisible()))
			yield return new WaitForSeconds(1.0f);
		// MessageBoxNoTranslate3 is itself a coroutine, so it is started rather than called.
		StartCoroutine(Mission_UI.Instance().MessageBoxNoTranslate3(msg, false, null, false, true, false, false, false));
		SoundManager.Play(eSoundFX.check_out);
	}
    
	/// <summary>
	/// Despite the loop, the body runs once because of the final break: after about one second it
	/// shows every queued mission report in order, waiting for the in-game UI before each, and
	/// plays the sound only with the first.
	/// </summary>
	public virtual IEnumerator CheckInfoAboutIndependentMissions()
	{
		var snd = true;
		yield return new WaitForSeconds(0.5f);
		while ((true))
		{
			yield return new WaitForSeconds(0.5f);
			if (Player.independentMissionsReport.Count>0)
			{
				while ((!IngameUI.IsVisible()))
					yield return new WaitForSeconds(1f);
				while ((Player.independentMissionsReport.Count>0))
				{
					while ((!IngameUI.IsVisible()))
						yield return null;
					StartCoroutine(Mission_UI.Instance().MessageBoxNoTranslate3(Player.independentMissionsReport[0], false, null, false, true, false, false, false));
					// The report is removed right after its box is started; the next iteration
					// waits until the UI is visible again.
					Player.independentMissionsReport.RemoveAt(0);
					if (snd)
					{
						snd = false;
						SoundManager.Play(eSoundFX.check_out);
					}
				}
			}
			break;
		}
	}
    
	/// <summary>
	/// Grants items queued in the cloud session as ';'-separated entries, once Player.task is at
	/// least 8 and the player is in port. An optional "(prize)" prefix marks a tournament prize;
	/// "*" is a free premium item of the player's choice; "plans=", "rubins=" and "gold=" add
	/// plans, rubies or gold; anything else is handed to the shop as an SKU. One summary message
	/// lists every entry.
	/// </summary>
	public virtual IEnumerator CheckAddItemsFromCloud()
	{
		if (CloudSave_UserSession.add_sku_items.Length == 0)
			yield break;
		if (!Player.IsInBaseOrTown())
			yield break;
		if (Player.task < 8)
			yield break;
		yield return new WaitForSeconds(3.0f);
		while ((!IngameUI.IsVisible()))
			yield return new WaitForSeconds(1.0f);
		int i;
		i = default(int);
		var skuItems = CloudSave_UserSession.add_sku_items.Split(';');
		var msg = string.Empty;
		var tournamentPrize = false;
		var choiceItem = false;
		i = 0;
		while (i < ((System.Array)skuItems).Length)
		{
			bool prize = false;
			skuItems[i] = skuItems[i].Trim();
			if (skuItems[i].StartsWith("(prize)", System.StringComparison.OrdinalIgnoreCase))
			{
				tournamentPrize = true;
				prize = true;
				// "(prize)gold=500" becomes "gold=500" with prize and tournamentPrize set; the
				// prefix test ignores case.
				skuItems[i] = skuItems[i].Substring(("(prize)").Length);
			}
			// A new line is started for every entry, even one whose value later fails to parse.
			msg = (System.String)(msg + "\n");
			if (skuItems[i] == "*")
			{
				msg = (System.String)(msg + (Trl.Get("tCloudAnyPremiumItemName")));
				choiceItem = true;
				iapShopScript.AddFreeBonusItemFromOtherSource();
			}
			else if (skuItems[i].StartsWith("plans=", System.StringComparison.OrdinalIgnoreCase))
			{
				// Expected form is "plans=<typeId>-<percent>", for example "plans=12-50". Any
				// other part count, or a part that is not a number, is ignored.
				var plans = skuItems[i].Substring(("plans=").Length).Split('-');
				int typeId;
				int percent;
				if (((System.Array)plans).Length == 2 && System.Int32.TryParse(plans[0], out typeId) && System.Int32.TryParse(plans[1], out percent))
				{
					var typeDef = ShipData.Get(typeId);
					// Unknown ship type ids add nothing and leave the line empty.
					if ((typeDef))
					{
						var name = ShipData.GetTypeName(typeId);
						var guns = typeDef.GetTotalGunsCount(true, true);
						Player.RestoreShipPlans(typeId, percent);
						string msgPlans = Trl.GetFormat("tShipBlueprintsFor", string.Empty + percent, name, string.Empty + guns);
						// Line breaks in the translated plans text are flattened so the entry fits
						// on one line.
						msg = (System.String)(msg + msgPlans.Replace("\n", " "));
					}
				}
			}
			else
			{
				string countS;
				int count;
				if (skuItems[i].StartsWith("rubins=", System.StringComparison.OrdinalIgnoreCase))
				{
					countS = skuItems[i].Substring(("rubins=").Length);
					count = default(int);
					if (System.Int32.TryParse(countS, out count))
					{
						Player.RestoreRubies(count);
						msg = (System.String)(msg + (Trl.Get("tRubiesLabel") + " " + count));
					}
				}
				else if (skuItems[i].StartsWith("gold=", System.StringComparison.OrdinalIgnoreCase))
				{
					countS = skuItems[i].Substring(("gold=").Length);
					if (System.Int32.TryParse(countS, out count))
					{
						Player.AddGold(count);
						msg = (System.String)(msg + (Trl.Get("tGiftGiverReceivedGold") + " " + count));
					}
				}
				else
				{
					// The source label passed to the shop is "PRIZE" for prize entries and
					// "ADMIN_RESTORE" otherwise.
					iapShopScript.gameCallbacks.AddSkuFromOtherSource(skuItems[i], !(prize) ? "ADMIN_RESTORE" : "PRIZE");
					msg = (System.String)(msg + (Trl.Get("tName_" + (GameIAPShop.GetSkuForTrl(skuItems[i])))));
				}
			}
			i++;
		}
		// The header depends on whether any entry carried the prize prefix.
		if ((tournamentPrize))
			msg = (System.String)(Trl.Get("tInfoTournamentPrizeFromCloud") + msg);
		else
			msg = (System.String)(Trl.Get("tInfoRestoredSkuItemsFromCloud") + msg);
		if ((choiceItem))
		{
			msg = (System.String)(msg + "\n");
			msg = (System.String)(msg + (Trl.Get("tCloudConsumeAnyPremiumItemMessage")));
		}
		// Clears the queue both locally and on the server before the message is shown.
		CloudSave_UserSession.add_sku_items = string.Empty;
		MultiplayerWWW.ResetAddSkuItems();
		Mission_UI.MessageBoxNoTranslate(msg, false, null);
		SoundManager.Play(eSoundFX.check_out);
	}
    
	/// <summary>
	/// Shows a new-tournament notice once per tournament id on this device, using a PlayerPrefs
	/// key. It needs Player.task of at least 16, pending tournament info and the player in port;
	/// the info string is cleared even when no notice is shown.
	/// </summary>
	public virtual IEnumerator CheckActiveTournamentInfo()
	{
		if ((Player.task < 16))
			yield break;
		if (CloudSave_UserSession.active_tournament_info.Length == 0)
			yield break;
		if (!Player.IsInBaseOrTown())
			yield break;
		yield return new WaitForSeconds(3.5f);
		while ((!IngameUI.IsVisible()))
			yield return new WaitForSeconds(3);
		var tournamentInfo = MultiplayerWWW.ParseTournamentInfo(CloudSave_UserSession.active_tournament_info);
		CloudSave_UserSession.active_tournament_info = string.Empty;
		if ((tournamentInfo == null) || (PlayerPrefs.HasKey("TournamentNotice_" + tournamentInfo.tournament_id)))
			yield break;
		PlayerPrefs.SetInt("TournamentNotice_" + tournamentInfo.tournament_id, 1);
		var msg = Trl.GetFormat("tNetNewTournamentNoticeMessage", tournamentInfo.official_name);
		Mission_UI.MessageBoxNoTranslate(msg, false, null);
		SoundManager.Play(eSoundFX.check_out);
	}

	/// <summary>
	/// Shows the double offer-wall promotion once per run when the shop asks for it, after waiting
	/// 3 seconds, then polling each second until the offer wall is available and the in-game UI is
	/// visible; neither wait has a time limit.
	/// </summary>
	public virtual IEnumerator ShowOfferWallPromotion()
	{
		if (iapShopScript.IsShowOfferWallDoublePromotionInfo() && !displayedOfferWallPromotion)
		{
			yield return new WaitForSeconds(3.0f);
			while (!GameAdsController.IsIronSourceOfferWallAvailable())
				yield return new WaitForSeconds(1.0f);
			while (!IngameUI.IsVisible())
				yield return new WaitForSeconds(1.0f);
			displayedOfferWallPromotion = true;
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tDoubleOfferWallPromotionInfo"), true, ShowOfferWallPromotionResultCallback);
			SoundManager.Play(eSoundFX.check_out);
		}
	}
	/// <summary>
	/// A yes answer opens the offer wall.
	/// </summary>
	public virtual void ShowOfferWallPromotionResultCallback(bool ret)
	{
		if (ret)
			GameAdsController.ShowIronSourceOfferWall();
	}

	/// <summary>
	/// SetAmmo(0) runs first, so while a free-ammo video offer is pending this opens that question
	/// and the battery is still switched to double.
	/// </summary>
	public virtual void SetDouble()
	{
		SetAmmo(0);
		ship.SetDouble(batteryDir, true);
		UpdateAmmoText();
		UpdateBattery();
	}

	public static Ship GetShip()
	{
		if (instance)
			return instance.ship;
		else
			return (null);
	}

	public static Ship[] GetShips()
	{
		if (instance)
			return instance.ships;
		else
			return (null);
	}
    
	/// <summary>
	/// In guns mode the camera centres on the Follow child of rangeIcon; otherwise on the ship
	/// itself, or null without a ship.
	/// </summary>
	public static UnityEngine.Transform GetShipCameraCenter()
	{
		if ((((instance && instance.ship)) && instance.ship.mode == eShipMode.guns && (instance.follow)))
			return instance.follow;
		else
		{
			if (instance && instance.ship)
				return instance.ship.transform;
			else
				return null;
		}
	}
    
	/// <summary>
	/// Re-reads the ship list and moves index to the current ship's new position before stepping
	/// forward; if the ship is no longer listed, the old index is stepped.
	/// </summary>
	public virtual void NextShip()
	{
		ships = Player.GetSpawnedShipsInThisArea();
		for (var i = 0; i < ships.Length; i++)
			if (ships[i] == ship)
			{
				index = i;
				break;
			}
		ChangeShip(1);
	}
    
	public virtual void PreviousShip()
	{
		ships = Player.GetSpawnedShipsInThisArea();
		for (var i = 0; i < ships.Length; i++)
			if (ships[i] == ship)
			{
				index = i;
				break;
			}
		ChangeShip(-1);
	}
    
	/// <summary>
	/// Forward steps wrap past the end and backward steps past the start: with 3 ships, index 2
	/// plus 1 gives 0 and index 0 minus 1 gives 2. An empty or null list leaves index unchanged,
	/// and ActivateShip then rejects it.
	/// </summary>
	public virtual void ChangeShip(int i)
	{
		MUI_data.SetFloat(eSlider.sail_speed, 1.0f);
		if (sailSpeedSlider)
			sailSpeedSlider.UpdateSquarePos();
		CameraMovement.town = null;
		if (((ships != null) && (ships.Length>0)))
			if (i > 0)
				index = (index + 1) % ships.Length;
			else
			{
				index--;
				if (index<0)
					index = ships.Length - 1;
			}
		ActivateShip();
		UpdateBattery();
	}
    
	public static void SelectShip(Ship s)
	{
		instance.SelectShipLocal(s);
	}
	/// <summary>
	/// A ship not in the list is ignored and the selection stays as it was.
	/// </summary>
	public virtual void SelectShipLocal(Ship s)
	{
		for (var i = 0; i < ships.Length; i++)
			if (ships[i] == s)
			{
				index = i;
				ActivateShip();
				break;
			}
	}
    
	public static void RemoveShip(Ship sr)
	{
		if ((!(instance)))
			return;
		instance.RemoveShipLocal(sr);
	}
    
	/// <summary>
	/// If the removed ship is the current one, the next ship is selected first. Removal then copies
	/// the last entry into the found slot and shrinks the array by one, so [A, B, C] minus A
	/// becomes [C, B]; index is not adjusted.
	/// </summary>
	public virtual void RemoveShipLocal(Ship sr)
	{
		if (sr == ship)
			ChangeShip(1);
		var found = false;
		var i = 0;
		while (i<ships.Length)
		{
			if (ships[i] == sr)
			{
				ships[i] = ships[ships.Length - 1];
				found = true;
				break;
			}
			i++;
		}
		if ((!(found)))
			return;
		var tempShips = ships;
		ships = new Ship[tempShips.Length - 1];
		for (i = 0; i < tempShips.Length - 1; i++)
			ships[i] = tempShips[i];
	}
    
	public static bool HasShips() 
	{
		return (((instance) && (instance.ships != null) && (instance.ships.Length > 0)       ));
	}

	public static void AddShip(Ship sa)
	{
		instance.AddShipLocal(sa);
	}
	/// <summary>
	/// Ignores a ship already in the list and otherwise appends it at the end; ships must not be
	/// null here.
	/// </summary>
	public virtual void AddShipLocal(Ship sa)
	{
		var j = 0;
		while (j<ships.Length)
		{
			if (ships[j] == sa)
				return;
			j++;
		}
		var tempShips = ships;
		ships = new Ship[tempShips.Length + 1];
		j = 0;
		while (j < tempShips.Length)
		{
			ships[j] = tempShips[j];
			j++;
		}
		ships[j] = sa;
	}
    
	/// <summary>
	/// Rejects an index outside the list. Otherwise it selects ships[index], moves the range
	/// markers and mortar range under that ship, decides whether a mortar is usable, and refreshes
	/// the battery, ship mode, ammo labels and throw icons.
	/// </summary>
	public virtual void ActivateShip()
	{
		if (((ships == null) || (ships.Length<=0) || ships.Length <= index || index < 0))
			return;
		ship = ships[index];
		if (ship)
		{
			if (sailSpeedSlider)
				sailSpeedSlider.UpdateSquarePos();
			follow.rotation = ship.transform.rotation;
			rangeR.parent = ship.transform;
			rangeL.parent = ship.transform;
			rangeIcon.parent = ship.transform;
			rangeIcon2.parent = ship.transform;
			// A mortar needs the mortar1 upgrade and, in multiplayer, a game config that allows
			// mortars.
			hasMortar = ship.manifest.upgrade.Has((int)eUpgrade.mortar1);
			if ((MultiplayerGame.instance)&& MultiplayerGame.instance.GetGameConfig() != null && !MultiplayerGame.instance.GetGameConfig().useMortars)
				hasMortar = false;
			mortarRange.SetActive(hasMortar);
			mortarRange.transform.parent = ship.transform;
			// The battery is cleared on every change; at sea SetBattery(0) chooses a new one, in
			// port it stays null.
			battery = null;
			if (!Player.IsInBaseOrTown())
				SetBattery(0);
			StartCoroutine(SetShipMode(((int)(ship.mode))));
			UpdateAmmoText();
			UpdateShipMode();
			UpdateThrowBarrelDir();
		}
	}
    
	public virtual void FireMortar()
	{
		// The ammo labels are only refreshed when the ship reports a mortar shot.
		if (ship.FireMortar())
			UpdateAmmoText();
	}
    
	public virtual void MoveMortar()
	{
		if (ship.MoveMortar())
			UpdateShipMode();
	}
    
	public static void UpdateUI()
	{
		if (instance)
			instance.UpdateAmmoText();
	}
    
	/// <summary>
	/// Shows the ship's cargo counts on the ammo buttons, with an early return without a ship, in
	/// port, or when label 0 is missing. Counts of 0 hide their label. The barrel and oil labels
	/// also need the matching player skill, the rum label needs the ship not to be using rum, and
	/// the throw-direction button is shown only when the barrel or oil label is visible.
	/// </summary>
	public virtual void UpdateAmmoText()
	{
		if ((!(ship)))
			return;
		if (Player.IsInBaseOrTown() || !ammoText[0] || !extraText[0])
			return;
		var i = 0;
		do
		{
			var count = ship.GetCargoCount(i);
			if ((count > 0))
			{
				ammoText[i].gameObject.SetActive(true);
				ammoText[i].text = string.Empty + count;
				if ((i == 0))
					extraText[6].text = Trl.Get("tAmmoBallD");
			}
			else
				ammoText[i].gameObject.SetActive(false);
			i++;
		}
		while ((i < 4));
		if ((hasMortar))
		{
			var c = ship.GetCargoCount((int)eCargo.explball);
			ammoText[4].text = string.Empty + c;
			ammoText[4].gameObject.SetActive(true);
		}
		else
			ammoText[4].gameObject.SetActive(false);
		// The free-ammo offer is reset on every call and survives only while the conditions below
		// hold.
		freeEmergencyAmmoForVideoCurrCount = 0;
		buttonAmmoDoubleBall.SetActive(true);
		// The video offer appears only in single player, when the ship has neither plain nor
		// explosive balls, ammo label 0 is hidden and a reward video is possible.
		if (ship.GetCargoCount((int)eCargo.ball)==0 && ship.GetCargoCount((int)eCargo.explball)==0 && (!ammoText[0].gameObject.activeSelf) && (!(MultiplayerGame.instance)) && CanAddFreeEmergencyAmmoForVideo())
		{
			// Offered count is the smaller of free hold space and the configured maximum: 30 free
			// and a maximum of 20 give 20; 0 free space gives no offer.
			freeEmergencyAmmoForVideoCurrCount = UnityEngine.Mathf.Min(ship.manifest.hold.GetFreeSpace(), GameConfig.GetConfigValueAsInt("RewardVideoEmergencyAmmoMaxCount"));
			if (freeEmergencyAmmoForVideoCurrCount > 0)
			{
				ammoText[0].gameObject.SetActive(true);
				ammoText[0].text = string.Empty;
				extraText[6].text = Trl.GetFormat("tFreeEmergencyAmmoForVideoAd", freeEmergencyAmmoForVideoCurrCount.ToString());
				buttonAmmoDoubleBall.SetActive(false);
			}
		}
		if ((extraText[0]))
		{
			var c = ship.GetCargoCount((int)eCargo.barrelTrap);
			if ((c > 0 && Player.upgrade.Has((int)eSkill.barrel1)))
			{
				extraText[0].gameObject.SetActive(true);
				extraText[0].text = string.Empty + c;
			}
			else
				extraText[0].gameObject.SetActive(false);
		}
		if ((extraText[1]))
		{
			var c = ship.GetCargoCount((int)eCargo.oil);
			if ((c > 0 && Player.upgrade.Has((int)eSkill.burningOil)))
			{
				extraText[1].gameObject.SetActive(true);
				extraText[1].text = string.Empty + c;
			}
			else
				extraText[1].gameObject.SetActive(false);
		}
		if ((extraText[5]))
		{
			var c = ship.GetCargoCount((int)eCargo.rum);
			if ((c > 0 && !ship.UsesRum()))
			{
				extraText[5].gameObject.SetActive(true);
				extraText[5].text = string.Empty + c;
			}
			else
				extraText[5].gameObject.SetActive(false);
		}
		extraText[2].text = string.Empty + ship.GetCargoCount((int)eCargo.ball);
		if ((throwBarrelDirButton))
			if (((extraText[0]) && extraText[0].gameObject.activeSelf) || ((extraText[1]) && extraText[1].gameObject.activeSelf))
				throwBarrelDirButton.SetActive(true);
			else
				throwBarrelDirButton.SetActive(false);
	}
    
	public virtual void UpdateThrowBarrelDir()
	{
		var iconCount = throwBarrelDirIcons.Length;
		for (var m = 0; m < iconCount; m++)
			if ((throwBarrelDirIcons[m]))
				if (((ship) && ship.GetThrowBarrelDir() == m))
					throwBarrelDirIcons[m].SetActive(true);
				else
					throwBarrelDirIcons[m].SetActive(false);
	}
    
	public virtual bool CanAddFreeEmergencyAmmoForVideo()
	{
		// True only in single player when the emergency-ammo reward may be watched and a reward
		// video is available.
		return (((!(MultiplayerGame.instance)) && GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.missionEmergencyAmmo) && GameAdsController.IsAvailableRewardVideoAd()));
	}
    
	public virtual void OnResultEmergencyAmmoForVideoAd(bool yes)
	{
		if ((!(yes)))
			return;
		// A no answer does nothing; yes plays the video, which calls RewardVideoAdWatchedCallback.
		GameAdsController.ShowRewardVideoAd(RewardVideoAdWatchedCallback, GameAdsController.eVideoAdRewardType.missionEmergencyAmmo);
	}
    
	/// <summary>
	/// Records the watch time, adds the offered count as cargo type 0 and clears the offer. If a
	/// battery is selected, each of the four directions whose battery reports no ammo is given ammo
	/// 0 and has double toggled on and then off, the selected direction first; then the HUD is
	/// redrawn.
	/// </summary>
	public virtual void RewardVideoAdWatchedCallback()
	{
		GameAdsController.SetVideoRewardLastWatchTime(GameAdsController.eVideoAdRewardType.missionEmergencyAmmo);
		if ((ship))
		{
			ship.AddAmmo(0, freeEmergencyAmmoForVideoCurrCount);
			freeEmergencyAmmoForVideoCurrCount = 0;
			if ((battery))
			{
				if ((((ship.GetBattery((batteryDirection)batteryDir))) && ship.GetBattery((batteryDirection)batteryDir).NoAmmo()))
				{
					ship.SetAmmo(batteryDir, 0);
					ship.SetDouble(batteryDir, true);
					ship.SetDouble(batteryDir, false);
				}
				for (var otherDir = 0; otherDir < 4; otherDir++)
				{
					if (otherDir == batteryDir)
						continue;
					if ((((ship.GetBattery((batteryDirection)otherDir))) && ship.GetBattery((batteryDirection)otherDir).NoAmmo()))
					{
						ship.SetAmmo(otherDir, 0);
						ship.SetDouble(otherDir, true);
						ship.SetDouble(otherDir, false);
					}
				}
			}
			UpdateBattery();
			UpdateAmmoText();
		}
	}
    
	public virtual void Fire(batteryDirection i)
	{
		Seagull.Fire();
		// Unlike FireAuto, this does not refresh the ammo labels or range markers.
		ship.Fire(i);
	}
    
	public virtual void FireAuto()
	{
		Seagull.Fire();
		ship.Fire((batteryDirection)batteryDir);
		UpdateAmmoText();
		UpdateBattery();
	}
    
	/// <summary>
	/// Ammo 0 while the free-ammo offer is pending opens the video question instead of switching
	/// ammo. Without a selected battery nothing happens; otherwise double shot is cleared before
	/// the new ammo is set.
	/// </summary>
	public virtual void SetAmmo(int a)
	{
		if ((a==0)&&(freeEmergencyAmmoForVideoCurrCount>0))
		{
			Mission_UI.MessageBoxNoTranslate(Trl.GetFormat("tFreeEmergencyAmmoForVideoQuestion", freeEmergencyAmmoForVideoCurrCount.ToString()), true, OnResultEmergencyAmmoForVideoAd, false, false);
			SoundManager.Play(eSoundFX.check_out);
		}
		else
		{
			if ((!(battery)))
				return;
			ship.SetDouble(batteryDir, false);
			ship.SetAmmo(batteryDir, a);
			UpdateBattery();
			UpdateAmmoText();
		}
	}
    
	/// <summary>
	/// Sail mode hides the fire UI and all range markers, showing the fire-UI button only at sea.
	/// Guns mode selects a battery if none is set, shows the fire UI and markers, and places the
	/// mortar range along the mortar's forward axis flattened to y = 0. Front and back sail states
	/// then post their own message.
	/// </summary>
	public virtual void UpdateShipMode()
	{
		var mode = ship.mode;
		if (mode == eShipMode.sail)
		{
			if (!Player.IsInBaseOrTown())
				if (ship.sailState == eSailState.none)
					Message.Show(Trl.Get("tStopMode"), 3.0f);
				else
					Message.Show(Trl.Get("tSailingMode"), 3.0f);
			fireUI.SetActive(false);
			if ((showFireUIbutton)&&(!Player.IsInBaseOrTown()))
				showFireUIbutton.SetActive(true);
			rangeR.gameObject.SetActive(false);
			rangeL.gameObject.SetActive(false);
			rangeIcon.gameObject.SetActive(false);
			rangeIcon2.gameObject.SetActive(false);
			mortarRange.SetActive(false);
		}
		else if (mode == eShipMode.guns)
		{
			if ((!(battery)))
				SetBattery(batteryDir);
			if (ship.sailState == eSailState.none)
				Message.Show(Trl.Get("tReloadMode"), 3.0f);
			else
				Message.Show(Trl.Get("tBattleMode"), 3.0f);
			fireUI.SetActive(true);
			if ((showFireUIbutton))
				showFireUIbutton.SetActive(false);
			rangeR.gameObject.SetActive(true);
			rangeL.gameObject.SetActive(true);
			rangeIcon.gameObject.SetActive(true);
			mortarRange.SetActive(hasMortar);
			if (hasMortar)
			{
				mortarRange.transform.position = ship.GetMortar().transform.position + ship.GetMortar().transform.forward * 170;
				var newPosition = mortarRange.transform.position;
				newPosition.y = 0;
				mortarRange.transform.position = newPosition;
			}
		}
		if (ship.sailState == eSailState.front)
			Message.Show(Trl.Get("tFrontSails"), 3.0f);
		else if (ship.sailState == eSailState.back)
			Message.Show(Trl.Get("tBackSails"), 3.0f);
		UpdateBattery();
	}
    
	/// <summary>
	/// In multiplayer before sailing is allowed, it waits one frame and ends without changing the
	/// mode.
	/// </summary>
	public virtual IEnumerator SetShipMode(int m)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail())
		{
			yield return null;
			yield break;
		}
		if ((!(ship)))
			yield break;
		ship.mode = (eShipMode)(m);
		UpdateShipMode();
		UpdateBattery();
		if (ship.mode == eShipMode.guns)
			SoundManager.Play(eSoundFX.start_armed);
	}
    
	/// <summary>
	/// A positive step goes guns/stopped to guns/full sail, then guns to sail mode; a negative step
	/// goes sail to guns, then guns/full sail to stopped. Other combinations only refresh the HUD.
	/// </summary>
	public virtual void ChangeShipMode(int d)
	{
		if ((!(ship)))
			return;
		if ((d > 0 && ship.mode == eShipMode.guns))
			if (ship.sailState == eSailState.none)
				ship.sailState = eSailState.full;
			else
				ship.mode = eShipMode.sail;
		else if (d < 0)
			if (ship.mode == eShipMode.sail)
			{
				ship.mode = eShipMode.guns;
				SoundManager.Play(eSoundFX.start_armed);
			}
			else if ((ship.mode == eShipMode.guns && ship.sailState == eSailState.full))
				ship.sailState = eSailState.none;
		UpdateShipMode();
		UpdateBattery();
	}
    
	/// <summary>
	/// Controls the front sails. Sail states combine front and back: 0 or less goes full to back
	/// and front to none; more than 0 goes none to front and back to full. Sounds follow the
	/// change: stopping, setting out from none, and reaching full.
	/// </summary>
	public virtual void SetSail(float f)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail())
			return;
		if ((!(ship)))
			return;
		var oldState = ship.sailState;
		if ((f <= 0))
		{
			if (ship.sailState == eSailState.full)
				ship.BackSail();
			if (ship.sailState == eSailState.front)
				ship.Stop();
		}
		else
		{
			if (ship.sailState == eSailState.none)
				ship.FrontSail();
			if (ship.sailState == eSailState.back)
				ship.FullSail();
		}
		UpdateShipMode();
		if ((ship.sailState != oldState && ship.sailState == eSailState.none))
			SoundManager.Play(eSoundFX.stop_sail);
		else if ((ship.sailState != oldState && oldState == eSailState.none))
		{
			SoundManager.Play(eSoundFX.set_sail);
			ShipAudioAmbient.OpenSails();
		}

		if ((ship.sailState != oldState && ship.sailState == eSailState.full))
			SoundManager.Play(eSoundFX.full_speed_sail);
	}
    
	/// <summary>
	/// Same scheme for the back sails: 0 or less goes full to front and back to none; more than 0
	/// goes none to back and front to full. Reaching full also calls OpenSails twice more.
	/// </summary>
	public virtual void SetSailBack(float f)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail())
			return;
		if ((!(ship)))
			return;
		var oldState = ship.sailState;
		if ((f <= 0))
		{
			if (ship.sailState == eSailState.full)
				ship.FrontSail();
			if (ship.sailState == eSailState.back)
				ship.Stop();
		}
		else
		{
			if (ship.sailState == eSailState.none)
				ship.BackSail();
			if (ship.sailState == eSailState.front)
				ship.FullSail();
		}
		UpdateShipMode();
		if ((ship.sailState != oldState && ship.sailState == eSailState.none))
			SoundManager.Play(eSoundFX.stop_sail);
		else if ((ship.sailState != oldState && oldState == eSailState.none))
		{
			SoundManager.Play(eSoundFX.set_sail);
			ShipAudioAmbient.OpenSails();
		}

		if ((ship.sailState != oldState && ship.sailState == eSailState.full))
		{
			SoundManager.Play(eSoundFX.full_speed_sail);
			ShipAudioAmbient.OpenSails();
			ShipAudioAmbient.OpenSails();
		}
	}
    
	public virtual void OnSailSpeedChangedCallback(MUI_SliderVertical slider, float oldVal, float newVal)
	{
		if ((Player.IsInBaseOrTown()) || !(ship))
			return;
		// Raising the slider past 0.15 while stopped sets both sails: none becomes front, then
		// front becomes full.
		if (oldVal <= 0.15f && newVal > 0.15f && ship.sailState == eSailState.none)
		{
			SetSail(1.0f);
			SetSailBack(1.0f);
		}
	}
    
	public virtual void SetBattery(int a)
	{
		SetBattery(a, true);
	}
    
	/// <summary>
	/// Fails without a ship, in sail mode, or in multiplayer before sailing is allowed. A missing
	/// battery on direction a fails when selectActive is false; otherwise directions 2, 3, 0 and 1
	/// are tried in turn. If none exists and there is no mortar, the ship drops to sail mode. On
	/// success, a changed direction plays a sound.
	/// </summary>
	public virtual bool SetBattery(int a, bool selectActive)
	{
		if (MultiplayerGame.instance  && !MultiplayerGame.instance.IsGameStartedCanSail())
			return false;
		if ((!(ship)))
			return false;
		if ((ship.mode == eShipMode.sail))
			return false;
		if (!(ship.GetActiveBattery((batteryDirection)a)))
		{
			if (!selectActive)
				return false;
			a = 2;
			if (!(ship.GetActiveBattery((batteryDirection)a)))
			{
				a = 3;
				if (!(ship.GetActiveBattery((batteryDirection)a)))
				{
					a = 0;
					if (!(ship.GetActiveBattery((batteryDirection)a)))
					{
						a = 1;
						if (!(ship.GetActiveBattery((batteryDirection)a)))
						{
							if (!(ship.GetMortar()))
							{
								ship.mode = eShipMode.sail;
								UpdateShipMode();
							}
							return false;
						}
					}
				}
			}
		}
		if (batteryDir != a)
			SoundManager.Play(eSoundFX.set_ammo);
		batteryDir = a;
		battery = ship.GetActiveBattery((batteryDirection)a);
		UpdateBattery();
		UpdateAmmoText();
		return true;
	}
    
	public virtual Ship FindShipForSpyglass()
	{
		// The camera's forward direction and position are flattened to the sea plane before the
		// search.
		var dir = CameraMovement.t.forward;
		var pos = CameraMovement.t.position;
		pos.y = 0;
		dir.y = 0;
		return ShipsManager.FindNearestShipInDirection(ship, pos, dir);
	}

	/// <summary>
	/// Every 0.42 seconds, after an initial 1-second wait, shows or hides the sail on and off
	/// buttons to match the sail state. While the spyglass is on, it writes the targeted ship's
	/// details into infoLuneta, or clears it when no ship is found.
	/// </summary>
	public virtual IEnumerator UpdatePlayerAndEnemyInfo()
	{
		// Translated labels by index: 0 sail, 1 crew, 2 hull, 3 distance, 4 yards, 5 speed, 6
		// captain rank, 7 damage and 8 reload.
		var text = ((new string[]{
		Trl.Get("tSail") + " "
		, 
		Trl.Get("tCrew") + " "
		, 
		Trl.Get("tHull") + " "
		, 
		Trl.Get("tDistance") + " "
		, 
		Trl.Get("tYards")
		, 
		Trl.Get("tSpeed") + " "
		, 
		Trl.Get("tCaptainRank") + " "
		, 
		Trl.Get("tDamage") + " +"
		, 
		Trl.Get("tReload") + " +"})
		);
		yield return new WaitForSeconds(1.0f);
		int dist;
		while ((true))
		{
			yield return new WaitForSeconds(0.42f);
			dist = 0;
			Manifest m = null;
			if ((ship))
			{
				if ((sailOnButton))
					sailOnButton.SetActive(ship.sailState == eSailState.none || ship.sailState == eSailState.back);
				if ((sailOffButton) && (sailOnButton))
					sailOffButton.SetActive(!(sailOnButton.activeSelf));
				if ((sailOnBackButton))
					sailOnBackButton.SetActive(ship.sailState == eSailState.none || ship.sailState == eSailState.front);
				if ((sailOffBackButton) && (sailOnBackButton))
					sailOffBackButton.SetActive(!(sailOnBackButton.activeSelf));
				if (ZoomIsOn())
				{
					enemy = FindShipForSpyglass();
					if (((enemy)))
					{
						m = enemy.manifest;
						// The distance is scaled by the metre-to-yard factor that matches the
						// yards label: 100 units show as 109.
						dist = (int)((enemy.transform.position - ship.transform.position).magnitude * 1.0936133f);
						// Cargo ships only show type and distance; others add name, speed, sails,
						// crew and hull.
						if (ShipData.IsCargo(m.typeID))
						{
							infoLuneta.text = ShipData.GetTypeName(m.typeID) + "\n";
							infoLuneta.text = infoLuneta.text + (text[3] + dist + " " + text[4] + "\n");
						}
						else
						{
							infoLuneta.text = (m.myName + "\n" + ShipData.GetTypeName(m.typeID)) + "\n\n";
							infoLuneta.text = infoLuneta.text + (text[3] + dist + " " + text[4] + "\n");
							infoLuneta.text = infoLuneta.text + (text[5] + enemy.GetSpeedKNString() + " kn\n\n");
							infoLuneta.text = infoLuneta.text + (text[0] + m.sail + " + " + m.sailBack + "\n");
							infoLuneta.text = infoLuneta.text + (text[1] + m.crew + "\n");
							infoLuneta.text = infoLuneta.text + (text[2] + m.hullLeft + " + " + m.hull);
							// Rank details appear only for non-player ships with crew in single
							// player; rank 2 reads damage +24% and reload +10%.
							if ((enemy.party != eParty.player && !(MultiplayerGame.instance)&& enemy.manifest.GetCrew()>0))
							{
								infoLuneta.text = infoLuneta.text + ("\n" + "\n" + text[6] + "\n");
								infoLuneta.text = infoLuneta.text + (Trl.Get("tCaptainRank" + enemy.rank));
								if ((enemy.rank > 0))
									infoLuneta.text = infoLuneta.text + ("\n" + text[7] + (enemy.rank * 12) + "%\n" + text[8] + (enemy.rank * 5) + "%");
							}
						}
					}
					else
						infoLuneta.text = string.Empty;
				}
			}
		}
	}
    
	/// <summary>
	/// Every half second, after an initial 1-second wait, labels the four battery directions: white
	/// for the selected one, tan for others. A ready battery shows its cannon count, twice when
	/// loading double; one without ammo shows a red X; one still loading shows "...". Directions
	/// without a battery hide their label and marker.
	/// </summary>
	public virtual IEnumerator UpdateBatteryInfoCoroutine()
	{
		yield return new WaitForSeconds(1.0f);
		while ((true))
		{
			yield return new WaitForSeconds(0.5f);
			var i = 0;
			do
			{
				if (((ship) && (ship.GetActiveBattery((batteryDirection)i))))
				{
					var bat = ship.GetActiveBattery((batteryDirection)i);
					batteryInfo[i].gameObject.SetActive(true);
					batteryPos[i].gameObject.SetActive(true);
					Color color;
					if (i == batteryDir)
						color = Color.white;
					else
						color = new Color(0.7f, 0.62f, 0.47f, 1.0f);
					batteryPos[i].GetComponent<Renderer>().material.SetColor("_Color", color);
					batteryInfo[i].color = color;
					if ((bat.Ready()))
					{
						var cc = bat.GetCannonsCount();
						batteryInfo[i].text = string.Empty + cc;
						if ((bat.IsDouble()))
							batteryInfo[i].text = batteryInfo[i].text + ("\n" + cc);
						batteryPos[i].gameObject.SetActive(true);
					}
					else if ((bat.NoAmmo()))
					{
						batteryInfo[i].text = "X";
						batteryInfo[i].color = Color.red;
					}
					else
						batteryInfo[i].text = "...";
				}
				else
				{
					batteryInfo[i].gameObject.SetActive(false);
					batteryPos[i].gameObject.SetActive(false);
				}
				i++;
			}
			while ((i<4));
		}
	}
    
	/// <summary>
	/// Lays out the range markers for the selected battery. They are hidden and reset to the ship
	/// origin when there is no battery or the fire UI is inactive. Otherwise the icons follow ammo
	/// and double state, and the two edge markers are placed at the battery's ends, rotated by its
	/// angle offset and stretched to its range.
	/// </summary>
	public virtual void UpdateBattery()
	{
		if ((!(ship)))
			return;
		// h is the markers' height above the ship origin and d the range used as marker length.
		var h = 1;
		var d = 100f;
		if (((battery) && battery.IsDouble()))
			rangeIcon2.gameObject.SetActive(ship.mode == eShipMode.guns);
		else
			rangeIcon2.gameObject.SetActive(false);
		if (((!battery) || (!fireUI.activeSelf)))
		{
			rangeR.gameObject.SetActive(false);
			rangeL.gameObject.SetActive(false);
			rangeIcon.gameObject.SetActive(false);
			rangeIcon2.gameObject.SetActive(false);
			rangeR.localPosition = new Vector3(0, 0, 0);
			rangeL.localPosition = new Vector3(0, 0, 0);
			rangeIcon.localPosition = new Vector3(0, 0, 0);
		}
		else
		{
			if (battery.NoAmmo())
			{
				rangeIcon.gameObject.SetActive(false);
				rangeIcon2.gameObject.SetActive(false);
			}
			else
			{
				rangeIcon.gameObject.SetActive(true);
				rangeIcon2.gameObject.SetActive(battery.IsDouble());
			}
			d = battery.GetRange();
			// x is the marker width; its sign is flipped on one marker of each pair to mirror it.
			float x = 10;
			if (battery.IsDouble())
				ammoButton.material = ammoButtonMaterial[4];
			else
				ammoButton.material = ammoButtonMaterial[(int)battery.ammoType];
			rangeIconRenderer.material = rangeIconMaterial[(int)battery.ammoType];
			rangeIcon2Renderer.material = rangeIconMaterial[(int)battery.ammoType];
			rangeR.gameObject.SetActive(true);
			rangeL.gameObject.SetActive(true);
			// Bow and stern markers are shortened to 90% and 80% of the range; side markers use
			// the full range. A range of 200 gives lengths 180 and 160.
			if (batteryDir == 3)
			{
				rangeR.localPosition = new Vector3(battery.size / 2, h, -ship.sizeV.z / 2);
				rangeR.localEulerAngles = new Vector3(0, 180 + battery.GetAngleOffset(), 0);
				rangeR.localScale = new Vector3(x, 1, d * 0.9f);
				rangeL.localPosition = new Vector3(-battery.size / 2, h, -ship.sizeV.z / 2);
				rangeL.localEulerAngles = new Vector3(0, 180 - battery.GetAngleOffset(), 0);
				rangeL.localScale = new Vector3(-x, 1, d * 0.9f);
				rangeIcon.localPosition = new Vector3(5, h, -ship.sizeV.z / 2 -12);
				rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(0, 0, -8);
			}
			else if (batteryDir == 2)
			{
				rangeR.localPosition = new Vector3(battery.size / 2, h, ship.sizeV.z / 2);
				rangeR.localEulerAngles = new Vector3(0, 0 - battery.GetAngleOffset(), 0);
				rangeR.localScale = new Vector3(-x, 1, d * 0.8f);
				rangeL.localPosition = new Vector3(-battery.size / 2, h, ship.sizeV.z / 2);
				rangeL.localEulerAngles = new Vector3(0, 0 + battery.GetAngleOffset(), 0);
				rangeL.localScale = new Vector3(x, 1, d * 0.8f);
				rangeIcon.localPosition = new Vector3(5, h, ship.sizeV.z / 2 + 12);
				rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(0, 0, 8);
			}
			else if (batteryDir == 0)
			{
				// p is the battery's position along the hull, so the side markers straddle that
				// centre by half the battery size on each side.
				float p = -battery.center + battery.transform.localPosition.z;
				rangeR.localPosition = new Vector3(ship.sizeV.x / 2, h, p - battery.size / 2);
				rangeR.localEulerAngles = new Vector3(0, 90 - battery.GetAngleOffset(), 0);
				rangeR.localScale = new Vector3(-x, 1, d);
				rangeL.localPosition = new Vector3(ship.sizeV.x / 2, h, p + battery.size / 2);
				rangeL.localEulerAngles = new Vector3(0, 90 + battery.GetAngleOffset(), 0);
				rangeL.localScale = new Vector3(x, 1, d);
				rangeIcon.localPosition = new Vector3(20, h, p);
				rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(11, 0, 0);
			}
			else if (batteryDir == 1)
			{
				float p = battery.center + battery.transform.localPosition.z;
				rangeR.localPosition = new Vector3(-ship.sizeV.x / 2, h, p + battery.size / 2);
				rangeR.localEulerAngles = new Vector3(0, -90 - battery.GetAngleOffset(), 0);
				rangeR.localScale = new Vector3(-x, 1, d);
				rangeL.localPosition = new Vector3(-ship.sizeV.x / 2, h, p - battery.size / 2);
				rangeL.localEulerAngles = new Vector3(0, -90 + battery.GetAngleOffset(), 0);
				rangeL.localScale = new Vector3(x, 1, d);
				rangeIcon.localPosition = new Vector3(-20, h, p);
				rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(-11, 0, 0);
			}
			else
			{
				rangeR.gameObject.SetActive(false);
				rangeL.gameObject.SetActive(false);
				rangeIcon.gameObject.SetActive(false);
				rangeIcon2.gameObject.SetActive(false);
			}
		}
	}
    
	/// <summary>
	/// Three cases: with input unlocked and the in-game UI visible, all shortcuts work; with input
	/// unlocked and the UI hidden, only the spyglass can be closed; with input locked, shortcuts
	/// close open windows. Most shortcuts click the matching on-screen button through
	/// SendMessage("Click"), so they follow the same path as a tap.
	/// </summary>
	public virtual void UpdateKeyboard()
	{
		if ((!LockGameInput.IsLockedInputKeys()) && IngameUI.IsVisible())
		{
			if (((!(MultiplayerGame.instance)) || MultiplayerGame.instance.IsGameStartedCanSail()))
			{
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.NextShip))
					ChangeShip(1);
				if ((!Player.IsInBaseOrTown()))
				{
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ZoomOnOff))
						ZoomOnOff();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ThrowBarrel))
						ThrowBarrel();
					// While the battery panel button is visible, Fire opens it instead of firing.
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.Fire))
						if ((showBatteriesButton && showBatteriesButton.activeInHierarchy))
							showBatteriesButton.SendMessage("Click");
						else
							FireAuto();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowHideBatteries))
						if ((showBatteriesButton && showBatteriesButton.activeInHierarchy))
							showBatteriesButton.SendMessage("Click");
						else if ((hideBatteriesButton && hideBatteriesButton.activeInHierarchy))
							hideBatteriesButton.SendMessage("Click");
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.FireMortar) && (ship) && ship.mode == eShipMode.guns)
						FireMortar();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.MoveMortar) && (ship) && ship.mode == eShipMode.guns)
						MoveMortar();
					// If neither side is selected, side 1 is tried before side 0; otherwise the
					// shortcut switches to the other side.
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.LeftRightBatteries))
						if ((showBatteriesButton && showBatteriesButton.activeInHierarchy))
							showBatteriesButton.SendMessage("Click");
						else if (batteryDir != 1 && batteryDir != 0)
						{
							if (!SetBattery(1, false))
								SetBattery(0, false);
						}
						else if (batteryDir == 1)
							SetBattery(0, false);
						else if (batteryDir == 0)
							SetBattery(1, false);
					// If neither bow nor stern is selected, 2 is tried before 3; otherwise the
					// shortcut switches to the other end.
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.FrontBackBatteries))
						if ((showBatteriesButton && showBatteriesButton.activeInHierarchy))
							showBatteriesButton.SendMessage("Click");
						else if (batteryDir != 2 && batteryDir != 3)
						{
							if (!SetBattery(2, false))
								SetBattery(3, false);
						}
						else if (batteryDir == 2)
							SetBattery(3, false);
						else if (batteryDir == 3)
							SetBattery(2, false);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectBombs) && (ship) && ship.mode == eShipMode.guns)
						SetAmmo(3);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectChainballs) && (ship) && ship.mode == eShipMode.guns)
						SetAmmo(1);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectGrapeshots) && (ship) && ship.mode == eShipMode.guns)
						SetAmmo(2);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectCannonballs) && (ship) && ship.mode == eShipMode.guns)
						SetAmmo(0);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectDouble) && (ship) && ship.mode == eShipMode.guns)
						SetDouble();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SetFrontSails))
						if ((sailOnButton && sailOnButton.activeInHierarchy))
							sailOnButton.SendMessage("Click");
						else if ((sailOffButton && sailOffButton.activeInHierarchy))
							sailOffButton.SendMessage("Click");
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SetBackSails))
						if ((sailOnBackButton && sailOnBackButton.activeInHierarchy))
							sailOnBackButton.SendMessage("Click");
						else if ((sailOffBackButton && sailOffBackButton.activeInHierarchy))
							sailOffBackButton.SendMessage("Click");
				}
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.KeyboardHelp) && (keyboardHelpScreen))
					if ((!keyboardHelpScreen.activeSelf))
					{
						IngameUI.Hide();
						Window_KeyboardCustomization.OnOpeningFromShortcut();
						keyboardHelpScreen.SetActive(true);
					}
					else
					{
						IngameUI.Show();
						keyboardHelpScreen.SetActive(false);
					}
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipInfo) && (showShipInfoButton) && showShipInfoButton.activeInHierarchy)
					showShipInfoButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipsList))
					if ((showShipsManageButton) && showShipsManageButton.activeInHierarchy)
						showShipsManageButton.SendMessage("Click");
					else if ((showAIManageButton) && showAIManageButton.activeInHierarchy)
						showAIManageButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowCargoShop) && (showCargoShopButton) && showCargoShopButton.activeInHierarchy)
					showCargoShopButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowMap) && (showMapButton) && showMapButton.activeInHierarchy)
				{
					// The map button is only clicked when no map-off button is active.
					GameObject anyMapOffButton = null;
					int i = 0;
					while (i <mapOffButtons.Length)
					{
						if ((mapOffButtons[i]) && mapOffButtons[i].activeInHierarchy)
							anyMapOffButton = mapOffButtons[i];
						i++;
					}
					if ((!anyMapOffButton))
						showMapButton.SendMessage("Click");
				}
				// Without the chat input button, the battleships window's chat button is clicked
				// if it is active.
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowMultiplayerChat))
					if ((showKeyboardInputButton) && showKeyboardInputButton.activeInHierarchy)
						showKeyboardInputButton.SendMessage("Click");
					else if (((BattleshipsWindow)Mission_UI.Instance().windowMultiBattleships.GetComponent(typeof(BattleshipsWindow))).chatButton.activeInHierarchy)
						((BattleshipsWindow)Mission_UI.Instance().windowMultiBattleships.GetComponent(typeof(BattleshipsWindow))).chatButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowTavern) && (showTavernButton) && showTavernButton.activeInHierarchy)
					showTavernButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowCompass))
					if ((showCompassButton) && showCompassButton.activeInHierarchy)
						showCompassButton.SendMessage("Click");
					else if ((hideCompassButton) && hideCompassButton.activeInHierarchy)
						hideCompassButton.SendMessage("Click");
			}
		}
		else if ((!LockGameInput.IsLockedInputKeys()) && (!IngameUI.IsVisible()))
		{
			if (((!(MultiplayerGame.instance)) || MultiplayerGame.instance.IsGameStartedCanSail()))
			{
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ZoomOnOff) && (hideSpyglassButton) && hideSpyglassButton.activeInHierarchy)
					hideSpyglassButton.SendMessage("Click");
			}
		}
		else if ((LockGameInput.IsLockedInputKeys()))
			if (((!(MultiplayerGame.instance)) || MultiplayerGame.instance.IsGameStartedCanSail()))
			{
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.KeyboardHelp) && (keyboardHelpScreen) && keyboardHelpScreen.activeSelf)
				{
					IngameUI.Show();
					keyboardHelpScreen.SetActive(false);
				}
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipInfo))
					if ((hideShipInfoButton1) && hideShipInfoButton1.activeInHierarchy)
						hideShipInfoButton1.SendMessage("Click");
					else if ((hideShipInfoButton2) && hideShipInfoButton2.activeInHierarchy)
						hideShipInfoButton2.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipsList))
					if ((hideShipsManageButton) && hideShipsManageButton.activeInHierarchy)
						hideShipsManageButton.SendMessage("Click");
					else if ((hideAIManageButton) && hideAIManageButton.activeInHierarchy)
						hideAIManageButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowCargoShop))
					if ((hideCargoShopButton1) && hideCargoShopButton1.activeInHierarchy)
						hideCargoShopButton1.SendMessage("Click");
					else if ((hideCargoShopButton2) && hideCargoShopButton2.activeInHierarchy)
						hideCargoShopButton2.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowMap) && (hideMapButton) && hideMapButton.activeInHierarchy)
					hideMapButton.SendMessage("Click");
			}
	}
    
	public virtual void Update()
	{
		if ((!ready))
			return;
		if ((!(ship)))
			return;
		int x;
		float cosAngle, deadAngleCos, deadAngle;
		// The battery compass is turned by camera yaw minus ship yaw, offset by 45 degrees, so it
		// stays aligned with the view.
		var ea = CameraMovement.t.eulerAngles.y - ship.transform.eulerAngles.y - 45;
		var bpla = batteryPivot.localEulerAngles;
		bpla.z = ea;
		batteryPivot.localEulerAngles = bpla;
		x = 0;
		while (x < 4)
		{
			batteryInfo[x].transform.position = batteryPos[x].position;
			x++;
		}
		if (!Player.IsInBaseOrTown())
		{
			// cosAngle is the cosine between the wind and the ship's stern direction.
			cosAngle = Vector3.Dot(Weather.windDir, (-ship.transform.forward));
			deadAngleCos = ship.deadAngleCos;
			deadAngle = ship.deadAngle;
			deadAngleMeter[2].position = ship.transform.position;
			var windFromAngle = Weather.windAngle + 180;
			var ea2 = deadAngleMeter[2].eulerAngles;
			ea2.y = windFromAngle;
			deadAngleMeter[2].eulerAngles = ea2;
			// On ships longer than 35 units, the wind marker is pushed out along an ellipse of the
			// hull length, minus 35.
			if (!(ship.sizeV.z <= 35))
				deadAngleMeter[2].position = deadAngleMeter[2].position + deadAngleMeter[2].transform.forward * (Radar_on_sea.ElipseR(ship.sizeV.z , 35, Vector3.Angle(ship.transform.forward, deadAngleMeter[2].forward)) - 35);
			// The dead zone fades in across a 0.3 band below deadAngleCos, with alpha cosAngle -
			// deadAngleCos + 0.3: deadAngleCos 0.8 and cosAngle 0.7 give alpha 0.2.
			if ((!(cosAngle <= deadAngleCos - 0.3f)))
			{
				deadAngleMeter[0].position = ship.transform.position;
				deadAngleMeter[1].position = ship.transform.position;
				var edgeAngle0 = Weather.windAngle + 180 + deadAngle;
				var ea3 = deadAngleMeter[0].eulerAngles;
				ea3.y = edgeAngle0;
				deadAngleMeter[0].eulerAngles = ea3;
				var edgeAngle1 = Weather.windAngle + 180 - deadAngle;
				var ea4 = deadAngleMeter[1].eulerAngles;
				ea4.y = edgeAngle1;
				deadAngleMeter[1].eulerAngles = ea4;
				deadAngleMaterial[0].SetColor("_TintColor", new Color(0.5f, 0, 0, (cosAngle - deadAngleCos + 0.3f)));
			}
			else
				deadAngleMaterial[0].SetColor("_TintColor", new Color(0.0f, 0, 0, 0));
            // The meters are visible only with the dead_angle_zone option on and outside the
            // battleships minigame.
            deadAngleMeter[0].gameObject.SetActive(MUI_data.Get(eCheck.dead_angle_zone) && (!battleshipsMinigame));
			deadAngleMeter[1].gameObject.SetActive(MUI_data.Get(eCheck.dead_angle_zone) && (!battleshipsMinigame));
			deadAngleMeter[2].gameObject.SetActive(MUI_data.Get(eCheck.dead_angle_zone) && (!battleshipsMinigame));
		}
		if ((!(battery)))
		{
		}
		else if (battery.Ready())
		{
			rangeIconRenderer.material.SetFloat("_progress", 0.02f);
			rangeIcon2Renderer.material.SetFloat("_progress", 0.02f);
			rangeRRenderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.4f));
			rangeLRenderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.4f));
			if ((MUI_data.Get(eCheck.autofire)))
				CheckAutoFire();
		}
		else
		{
			rangeIconRenderer.material.SetFloat("_progress", battery.LoadPercent() + 0.01f);
			rangeIcon2Renderer.material.SetFloat("_progress", battery.LoadPercent() + 0.01f);
			rangeRRenderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.1f));
			rangeLRenderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.1f));
		}
		UpdateKeyboard();
		// Steering uses the sideways tilt times 5 times the sensitivity, clamped to ±1 and scaled
		// by 40: a tilt of 0.1 with sensitivity 1 gives 0.5, so 20.
		if (((Platform.mobile) && MUI_data.Get(eCheck.accelerometer) && (!LockGameInput.IsLockedInputKeys())))
			if (((!(MultiplayerGame.instance)) || MultiplayerGame.instance.IsGameStartedCanSail()))
				ship.SternAdd(40 * Mathf.Clamp(Input.acceleration.x * 5 * MUI_data.GetAccelerometerSensitivity(), -1.0f, 1.0f));
		UpdateSailsUIPos();
	}
    
	/// <summary>
	/// After the first three calls, the sails root is moved only when the wheel or pause state
	/// changes. A first code of 1, wheel shown and not paused, matches the initial value, so
	/// nothing moves until the state changes.
	/// </summary>
	public virtual void UpdateSailsUIPos()
	{
		if (((((sailsRootObject) && (sailsPosForWheelVisible) && (sailsPosForWheelInvisible)) && (sailsPosForWheelInvisiblePause))))
			if ((showSteeringWheelFirstDelay > 0))
				showSteeringWheelFirstDelay--;
			else
			{
				var v = (IsShowSteeringWheel() ? 1 : 0) + (Time.timeScale==0.0f ? 2 : 0);
				if ((lastShowSteeringWheel != v))
				{
					lastShowSteeringWheel = v;
					if ((IsShowSteeringWheel()))
						sailsRootObject.transform.position = sailsPosForWheelVisible.transform.position;
					else
						sailsRootObject.transform.position = (Time.timeScale==0.0f ? sailsPosForWheelInvisiblePause : sailsPosForWheelInvisible).transform.position;
				}
			}
	}
    
	public virtual bool IsShowSteeringWheel()
	{
        // The wheel is shown when no keyboard is available or the keyboard_control option is on.
        return (!Platform.keyboardAvailable || MUI_data.Get(eCheck.keyboard_control));
	}

	public void GameCondition_IsShowSteeringWheel(GameConditionResult result)
	{
		// Only sets the result to true; it leaves it unchanged when the wheel is hidden.
		if (IsShowSteeringWheel())
			result.result = true;
	}

    public virtual void ThrowBarrel()
	{
		if ((!(ship)))
			return;
		// Throws are limited to one per second, shared with ThrowOil through throwTime.
		if ((!(throwTime <= Time.time)))
			return;
		throwTime = Time.time + 1;
		ship.ThrowBarrel();
		UpdateAmmoText();
	}
    
	public virtual void ThrowOil()
	{
		if ((!(ship)))
			return;
		if ((!(throwTime <= Time.time)))
			return;
		throwTime = Time.time + 1;
		ship.ThrowOil();
		UpdateAmmoText();
	}
    
	public virtual void SetThrowDir()
	{
		if ((!(ship)))
			return;
		// Cycles through as many directions as there are throw icons: with 3 icons, 2 goes to 0.
		ship.SetThrowBarrelDir((ship.GetThrowBarrelDir() + 1) % throwBarrelDirIcons.Length);
		UpdateThrowBarrelDir();
	}
    
	public virtual void UseRum()
	{
		if ((!(ship)))
			return;
		ship.UseRum();
		UpdateAmmoText();
	}
	public virtual bool ZoomIsOn()
	{
		return CameraMovement.Spyglass();
	}
    
	/// <summary>
	/// Creates the looker on first use and reparents it whenever the controlled ship has changed.
	/// </summary>
	public virtual UnityEngine.Transform Looker()
	{
		if ((!(looker)))
			looker = new GameObject().transform;
		if ((ship) && (looker.parent != ship.transform))
			looker.parent = ship.transform;
		return looker;
	}
    
	/// <summary>
	/// If the wind has a side component above 0.1 and the ship's head is on the same side, the
	/// head's x position is mirrored. At sea in guns mode, the battery facing the dominant axis of
	/// dir is selected. The looker then moves toward the head at rate deltaTime times 2.
	/// </summary>
	public virtual void UpdateLooker(UnityEngine.Vector3 dir)
	{
		if ((!(ship)))
			return;
		var zcos = Vector3.Dot(ship.transform.forward, dir);
		var xcos = Vector3.Dot(ship.transform.right, dir);
		bool zeroCosTo = !Player.IsInBaseOrTown() && ship.mode == eShipMode.guns;
		var wind = Vector3.Dot(ship.transform.right, Weather.windDir);
		if ((!(Mathf.Abs(wind) <= 0.1f)))
			if ((!(wind * ship.head.localPosition.x <= 0)))
			{
				var x = ship.head.localPosition.x * -1;
				var lp = ship.head.localPosition;
				lp.x = x;
				ship.head.localPosition = lp;
			}
		var hp = ship.head.position;
		if ((!(Mathf.Abs(zcos) <= Mathf.Abs(xcos))))
		{
			if ((!(zcos <= 0)))
			{
				if (zeroCosTo && batteryDir != 2)
					SetBattery(2);
			}
			else if (zeroCosTo && batteryDir != 3)
				SetBattery(3);
		}
		else if ((!(xcos <= 0)))
		{
			if (zeroCosTo && batteryDir != 0)
				SetBattery(0);
		}
		else if (zeroCosTo && batteryDir != 1)
			SetBattery(1);
		Looker().position = Vector3.Lerp(Looker().position, hp, Time.deltaTime * 2);
	}
    
	public static void UpdateLunetaLooker(UnityEngine.Vector3 dir)
	{
		instance.LunetaLooker(dir);
	}
	/// <summary>
	/// Places the looker around the ship along dir: 0.9 of its width sideways, 0.7 of its height up
	/// and 0.8 of its length forward. This needs a current ship.
	/// </summary>
	public virtual void LunetaLooker(UnityEngine.Vector3 dir)
	{
		float zcos;
		float xcos;
		float fromCenter;
		UnityEngine.Vector3 to;
		to = ship.transform.position;
		zcos = Vector3.Dot(ship.transform.forward, dir);
		xcos = Vector3.Dot(ship.transform.right, dir);
		fromCenter = 0.9f * ship.sizeV.x;
		to = to
					+ ship.transform.right * xcos * fromCenter + new Vector3(
					0,
					0.7f * ship.sizeV.y,
					0
					) + ship.transform.forward * zcos * (0.8f * ship.sizeV.z);
		Looker().position = to;
	}
    
	public virtual void ZoomOff()
	{
		// Also acts when only the spyglass overlay is still active.
		if ((ZoomIsOn()) || (zoomOnOffScreen[1].activeSelf))
			ZoomOnOff();
	}
    
	/// <summary>
	/// Turning on targets the ship in the enemy HP bar, else the nearest ship in the camera
	/// direction, else the flattened camera forward. Turning off restores the overlays and the
	/// sea-bottom height.
	/// </summary>
	public virtual void ZoomOnOff()
	{
		if (((!CameraMovement.Spyglass()) && ship))
		{
			Message.ScopeOn();
			if ((enemyHPbar) && (enemyHPbar.GetShip()))
				enemy = enemyHPbar.GetShip();
			else
				enemy = FindShipForSpyglass();
			Vector3 lookDir;
			if (((enemy)))
				lookDir = Vector3.Normalize(enemy.transform.position - ship.transform.position);
			else
			{
				lookDir = CameraMovement.t.forward;
				lookDir.y = 0;
			}
			CameraMovement.SpyglassOn();
			CameraMovement.SetSpyglassDir(lookDir);
			CameraMovement.zoomFrom = Looker();
			LunetaLooker(CameraMovement.GetSpyglassDir());
			zoomOnOffScreen[0].SetActive(false);
			zoomOnOffScreen[1].SetActive(true);
			SeaBottom.UpdateY(-0.5f);
		}
		else if ((CameraMovement.Spyglass()))
		{
			Message.ScopeOff();
			CameraMovement.SpyglassOff();
			zoomOnOffScreen[0].SetActive(true);
			zoomOnOffScreen[1].SetActive(false);
			SeaBottom.UpdateY(-4.0f);
		}
	}
    
	public virtual void CheckAutoFire()
	{
		// Autofire needs guns mode, a battery able to fire and a hostile ship within range on that
		// side.
		if ((ship.mode != eShipMode.guns))
			return;
		if ((ship.CanFire((batteryDirection)batteryDir)))
			if ((CastFire((batteryDirection)batteryDir)))
				FireAuto();
	}
    
	/// <summary>
	/// Sweeps a sphere from just outside the hull on the battery's side, radius 2 on the sides and
	/// 1 at bow and stern, over the battery range on the ship layer. A hull 10 units wide starts
	/// the right-side cast 10 × 0.6 + 2 = 8 units from centre. The hit collider's grandparent must
	/// carry a Ship.
	/// </summary>
	public virtual bool CastFire(batteryDirection d)
	{
		UnityEngine.Vector3 p, rayDir;
		p = default(UnityEngine.Vector3);
		rayDir = default(UnityEngine.Vector3);
		var l = ship.transform.position;
		var radius = 2;
		if (d == batteryDirection.right)
		{
			rayDir = ship.transform.right;
			p = ship.transform.right * (ship.sizeV.x * 0.6f + radius);
		}
		else if (d == batteryDirection.left)
		{
			rayDir = -ship.transform.right;
			p = ship.transform.right * (ship.sizeV.x * -0.6f - radius);
		}
		else if (d == batteryDirection.front)
		{
			radius = 1;
			rayDir = ship.transform.forward;
			p = ship.transform.forward * (ship.sizeV.z * 0.6f + radius);
		}
		else if (d == batteryDirection.back)
		{
			radius = 1;
			rayDir = -ship.transform.forward;
			p = ship.transform.forward * (ship.sizeV.z * -0.6f - radius);
		}
		var hit = new RaycastHit();
		if ((Physics.SphereCast(l + p, (float)radius, rayDir, out hit, (float)battery.GetRange(), layerMask)))
			if ((hit.collider.transform.parent) && (hit.collider.transform.parent.parent) && (((Ship)hit.collider.transform.parent.parent.GetComponent(typeof(Ship))))
			&& ((!(MultiplayerGame.instance)) || MultiplayerGame.instance.ArePartiesEnemies(ship.party, ((Ship)hit.collider.transform.parent.parent.GetComponent(typeof(Ship))).party))
			)
			{
				var s = ((Ship)hit.collider.transform.parent.parent.GetComponent(typeof(Ship)));
                // Same-party, white-flag, home-party and friendly ships are never autofire
                // targets, in addition to the multiplayer enemy check.
                if ((s.party != ship.party && s.party != eParty.whiteFlag && s.party != Player.homeParty && s.party != Party.GetFriend(ship.party))
                )
                    return true;
			}
        return (false);
	}
}
