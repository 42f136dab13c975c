using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game scene's mission interface: message boxes, the quest window, the victory message, the
/// map button's lock, the multiplayer information (time limit, racing) and the way back from a
/// multiplayer game. One per scene (Instance()).
/// Message boxes wait in turn: one shows at a time, the next when it is answered. While one is
/// open the in-game panel is hidden; it shows again when the last is answered. A callback gets
/// true for OK or Yes, false for No.
/// </summary>
[Serializable]
public class Mission_UI : MonoBehaviour
{
	public Window_Quest windowQuest;
	/// <summary>
	/// The Battleships game window (BattleshipsWindow) of multiplayer.
	/// </summary>
	public GameObject windowMultiBattleships;
	public GameObject windowSettingsCustomColorFX;

	public GameObject messageBox;
	public TextMesh messageText;
	/// <summary>
	/// The answer buttons send OnMessageBoxAnswer with 1 (OK, Yes) or 0 (No).
	/// </summary>
	public GameObject buttonOK;
	public GameObject buttonYes;
	public GameObject buttonNo;
	/// <summary>
	/// Optional parts of the box; the flags of a call show them in order (flag i shows part i).
	/// </summary>
	public GameObject[] messageBoxOptions = new GameObject[0];
	/// <summary>
	/// The button that opens the in-app shop (its Click is sent).
	/// </summary>
	public GameObject buttonOpenIAPShop;

	/// <summary>
	/// The in-game button that opens the map, and the cover that shows over it while the map can
	/// not be opened (one of ShipControl.mapOffButtons).
	/// </summary>
	public GameObject mapButton;
	public GameObject mapOffButton;

	public TextMesh infoText;
	public TextMesh timeLimitText;
	public Color timeLimitWarningColor = Color.red;
	public TextMesh racingInfoText;
	public GameObject racingScore;
	public TextMesh racingScoreTitle;
	public TextMesh racingScoreText;

	[NonSerialized] private static Mission_UI instance;
	/// <summary>
	/// The map is open to the player after EnableMap even with enemies close, and never after
	/// DisableMap; otherwise only when no enemy is close (ShipsManager.CanOpenMap).
	/// </summary>
	[NonSerialized] private static bool mapEnabled;
	[NonSerialized] private static bool mapDisabled;
	[NonSerialized] private static bool mapHidden;

	private List<Box> boxes = new List<Box>();
	private Color timeLimitColor;
	private bool infoAutoHide;
	private float infoHideTime;
	private float mapTime;
	private bool enemySeen;
	private bool missionEnded;

	private class Box
	{
		public string text;
		public bool yesNo;
		public Boo.Lang.ICallable callable;
		public CompilerGenerated.MessageBoxAnswer answer;
		public bool[] options;
		public bool answered;
	}

	public static Mission_UI Instance()
	{
		return instance;
	}

	public virtual void Awake()
	{
		instance = this;
		mapEnabled = false;
		mapDisabled = false;
		mapHidden = false;
		if (messageBox)
			messageBox.SetActive(false);
		if (timeLimitText)
		{
			timeLimitColor = timeLimitText.color;
			timeLimitText.gameObject.SetActive(false);
		}
		if (infoText)
			infoText.gameObject.SetActive(false);
		if (racingInfoText)
			racingInfoText.gameObject.SetActive(false);
		if (racingScore)
			racingScore.SetActive(false);
	}

	/// <summary>
	/// A Battleships game is played in its window.
	/// </summary>
	public virtual void Start()
	{
		if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships && windowMultiBattleships)
			windowMultiBattleships.SetActive(true);
	}

	//--------------------- message boxes

	/// <summary>
	/// Shows the text of the key with OK.
	/// </summary>
	public static void MessageBox(string key)
	{
		MessageBox(key, false, null);
	}

	public static void MessageBox(string key, bool yesNo, Boo.Lang.ICallable callback)
	{
		MessageBoxNoTranslate(Trl.Get(key), yesNo, callback);
	}

	public static void MessageBoxNoTranslate(string text, bool yesNo, Boo.Lang.ICallable callback)
	{
		Add(text, yesNo, callback, null, new bool[0]);
	}

	public static void MessageBoxNoTranslate(string text, bool yesNo, CompilerGenerated.MessageBoxAnswer callback, bool option0 = false, bool option1 = false)
	{
		Add(text, yesNo, null, callback, new bool[] { option0, option1 });
	}

	/// <summary>
	/// Shows the box in its turn and runs until it is answered.
	/// </summary>
	public virtual IEnumerator MessageBoxNoTranslate3(string text, bool yesNo, CompilerGenerated.MessageBoxAnswer callback, bool option0, bool option1, bool option2, bool option3, bool option4)
	{
		Box b = Add(text, yesNo, null, callback, new bool[] { option0, option1, option2, option3, option4 });
		while (b != null && !b.answered)
			yield return null;
	}

	/// <summary>
	/// Without a Mission_UI in the scene the text goes to the log and no callback comes.
	/// </summary>
	private static Box Add(string text, bool yesNo, Boo.Lang.ICallable callable, CompilerGenerated.MessageBoxAnswer answer, bool[] options)
	{
		if (!instance)
		{
			Debug.Log("Message box: " + text);
			return null;
		}
		Box b = new Box();
		b.text = text;
		b.yesNo = yesNo;
		b.callable = callable;
		b.answer = answer;
		b.options = options;
		instance.boxes.Add(b);
		if (instance.boxes.Count == 1)
			instance.ShowBox();
		return b;
	}

	public virtual void ShowBox()
	{
		Box b = boxes[0];
		if (IngameUI.GetWindow())
			IngameUI.Hide();
		messageBox.SetActive(true);
		messageText.text = b.text;
		messageText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		buttonOK.SetActive(!b.yesNo);
		buttonYes.SetActive(b.yesNo);
		buttonNo.SetActive(b.yesNo);
		for (int i = 0; i < messageBoxOptions.Length; i++)
			messageBoxOptions[i].SetActive(i < b.options.Length && b.options[i]);
	}

	/// <summary>
	/// The box closes (and the next one shows) before the callback runs. The last one brings the
	/// HUD back, unless a window that hid it is still open under the box.
	/// </summary>
	public virtual void OnMessageBoxAnswer(int yes)
	{
		if (boxes.Count == 0)
			return;
		Box b = boxes[0];
		boxes.RemoveAt(0);
		b.answered = true;
		messageBox.SetActive(false);
		if (boxes.Count > 0)
			ShowBox();
		else if (IngameUI.GetWindow() && !LockGameInput.IsLockedInputKeys())
			IngameUI.Show();
		bool result = yes != 0;
		if (b.callable != null)
			b.callable.Call(new object[] { result });
		if (b.answer != null)
			b.answer(result);
	}

	/// <summary>
	/// Answer of a box that offers the in-app shop: yes opens it.
	/// </summary>
	public virtual void ShowIAPShopCallback(bool ret)
	{
		if (ret && buttonOpenIAPShop)
			buttonOpenIAPShop.SendMessage("Click");
	}

	//--------------------- mission end

	public static void Victory()
	{
		SoundManager.Play(eSoundFX.mission_succeed);
		MessageBox("tMissionVictory");
	}

	/// <summary>
	/// The mission is over: the map may be opened even with enemies close.
	/// </summary>
	public static void EnableMap()
	{
		mapEnabled = true;
		mapDisabled = false;
	}

	public static void DisableMap()
	{
		mapDisabled = true;
		mapEnabled = false;
	}

	/// <summary>
	/// Removes the map button from the panel for the rest of the scene.
	/// </summary>
	public static void HideMap()
	{
		mapHidden = true;
		if (instance && instance.mapButton)
			instance.mapButton.SetActive(false);
	}

	private static bool MapCanOpen()
	{
		if (mapDisabled)
			return false;
		return mapEnabled || ShipsManager.ships == null || ShipsManager.CanOpenMap();
	}

	/// <summary>
	/// Loads the mission's scene again, after a fade.
	/// </summary>
	public virtual void RestartMission()
	{
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, true);
	}

	/// <summary>
	/// Leaves a multiplayer game for the player's own port. A lost connection is told first (the
	/// other outcomes were told by the game's own messages); then the screen fades, the
	/// multiplayer game ends (MultiplayerGame.EndGame) and the game scene loads.
	/// </summary>
	public virtual IEnumerator BackFromMissionToBase(eBackFromMulti result)
	{
		if (result == eBackFromMulti.Disconnected)
		{
			Box b = Add(Trl.Get("tNetBackDisconnected"), false, null, null, new bool[0]);
			while (b != null && !b.answered)
				yield return null;
		}
		// WaitForSeconds runs on game time, which a pause would stop.
		Time.timeScale = 1f;
		MUI_Fade.Out(1f);
		yield return new WaitForSeconds(1f);
		if (MultiplayerGame.instance)
			MultiplayerGame.instance.EndGame();
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, false);
	}

	//--------------------- multiplayer information

	/// <summary>
	/// A line of information in the middle of the view; with autoHide it goes after the seconds,
	/// otherwise it stays until the next one.
	/// </summary>
	public static void MessageInfo(string text, float seconds, bool autoHide)
	{
		if (!instance || !instance.infoText)
			return;
		instance.infoText.text = text;
		instance.infoText.gameObject.SetActive(true);
		instance.infoAutoHide = autoHide;
		instance.infoHideTime = Time.time + seconds;
	}

	/// <summary>
	/// The time left; warning shows it in the warning colour.
	/// </summary>
	public static void ShowTimeLimit(bool show, string info, bool warning)
	{
		if (!instance || !instance.timeLimitText)
			return;
		instance.timeLimitText.gameObject.SetActive(show);
		instance.timeLimitText.text = info;
		instance.timeLimitText.color = warning ? instance.timeLimitWarningColor : instance.timeLimitColor;
	}

	public static void ShowRacingInfo(bool show, string text)
	{
		if (!instance || !instance.racingInfoText)
			return;
		instance.racingInfoText.gameObject.SetActive(show);
		instance.racingInfoText.text = text;
	}

	public static void ShowRacingScore(bool show, string title, string text)
	{
		if (!instance || !instance.racingScore)
			return;
		instance.racingScore.SetActive(show);
		instance.racingScoreTitle.text = title;
		instance.racingScoreText.text = text;
		instance.racingScoreText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Update()
	{
		if (infoAutoHide && infoText && infoText.gameObject.activeSelf && Time.time >= infoHideTime)
			infoText.gameObject.SetActive(false);

		// The end of a fight that no mission script ends (the generated missions, a pirate base):
		// once the enemies that came in this scene are gone, the victory is told and the map
		// opens. Player.Victory is false where nothing was won here.
		if (!missionEnded && !MultiplayerGame.instance && !Player.IsInBaseOrTown())
		{
			if (ShipsManager.IsEnemyShipInArea())
				enemySeen = true;
			else if (enemySeen && IngameUI.IsVisible())
			{
				missionEnded = true;
				if (Player.Victory())
					Victory();
				EnableMap();
			}
		}

		// The map lock is looked at twice a second.
		if (mapTime <= Time.time)
		{
			mapTime = Time.time + 0.5f;
			if (mapOffButton)
				mapOffButton.SetActive(!mapHidden && !MapCanOpen());
		}
	}
}
