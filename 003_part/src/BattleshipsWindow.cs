/*
 * Runs one client's side of a two-player networked Battleships match: it builds an enemy board
 * beside the player's board, lets the player place ships until ready, then alternates shots with
 * the opponent until every ship on one side is sunk. Awake creates the enemy board and records the
 * two-board layout, Start finds the opponent and restores the saved one- or two-board layout, and
 * Update drives the placement and move timers each frame. Network input arrives through
 * ReceiveBattleshipsPacket: type 0 signals ready and carries ship positions, type 1 a shot, type 2
 * a missed move. The playerMove, moveNumber and timeStart fields are shared by the shot, timeout
 * and timer code and decide whose turn it is and when it runs out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class BattleshipsWindow : MonoBehaviour {


	/// <summary>
	/// Seconds to wait in one-board mode after a miss before swapping the visible board: the first
	/// after the player's own shot, the second after the opponent's shot.
	/// </summary>
	public float delaySwitch1ModeBoardPlayer = 1f;
	public float delaySwitch1ModeBoardEnemy = 1.3f;

	public GameObject mode2Boards;
	public GameObject mode1Board;

	public BattleshipsBoard boardPlayer;
	BattleshipsBoard boardEnemy;

	/// <summary>
	/// Two-board layout of each board, captured in Awake so Switch1BoardMode(false) can restore it
	/// after one-board mode moved both boards onto pos1BoardMode.
	/// </summary>
	Vector3 playerBoard2ModePos;
	Vector3 playerBoard2ModeScale;
	Vector3 enemyBoard2ModePos;
	Vector3 enemyBoard2ModeScale;

	public GameObject posBoardEnemy;

	public GameObject pos1BoardMode;
	
	public GameObject buttonRandom2;
	public GameObject buttonRandom1;
	public GameObject buttonReady2;
	public GameObject buttonReady1;
	
	public TextMesh enemyLabel;
	
	public TextMesh statusPlayer;
	public TextMesh statusEnemy;
	public TextMesh statusText;
	public Color statusColorError;
	Color statusColorNormal;
	/// <summary>
	/// Set by ShowStatus; the tips coroutine holds off for up to 5 seconds after an error so the
	/// error text stays visible.
	/// </summary>
	bool displayingError;
	float errorStartTime;
	
	public TextMesh timerText2;
	public TextMesh timerText1;

	public GameObject chatButton;
	bool isMode1Board;

	public GameObject sunkEnemyShipsInfo2;
	public GameObject[] sunkEnemyShips2;

	public GameObject sunkEnemyShipsInfo1;
	public GameObject[] sunkEnemyShips1;

	public AudioSource audioShoot;
	public AudioSource audioMiss;
	public AudioSource audioHit;
	public AudioSource audioHitSunk;

	public virtual void Log (string msg) { }

	/// <summary>
	/// Stays -1 when no networked opponent was found; shot and timeout packets are accepted only
	/// from this player number.
	/// </summary>
	int netOpponentPlayerNum = -1;
	bool enemyIsReady = false;
	bool playing = false;
	bool playerMove = false;
	/// <summary>
	/// -1 while the match runs, 0 after a defeat, 1 after a victory.
	/// </summary>
	int endGame = -1;

	/// <summary>
	/// Restarted at every turn change and after each enemy hit; both countdowns in UpdateTimeLimit
	/// measure from it.
	/// </summary>
	DateTime timeStart;
	bool timeStarted = false;
	/// <summary>
	/// Increased before each shot or timeout this side sends and overwritten by the number in each
	/// received one, so both sides keep the same count.
	/// </summary>
	int moveNumber = 0;

	public virtual void Awake() {
		SendMessage("SetEnlargeScale", 0.8f); // For bigger font.

		statusColorNormal = statusText.color;

		// Create enemy board.
		GameObject boardEnemyGO = (GameObject)Instantiate(boardPlayer.gameObject, posBoardEnemy.transform.position, Quaternion.identity);
		boardEnemyGO.name = "BoardEnemy";
		boardEnemyGO.transform.parent = boardPlayer.transform.parent;
		boardEnemyGO.transform.localScale = boardPlayer.transform.localScale;
		// The clone takes the placeholder's position and material but the player board's parent
		// and scale; the material must be copied before the placeholder is destroyed.
		boardEnemyGO.GetComponent<Renderer>().material = posBoardEnemy.GetComponent<Renderer>().material;
		boardEnemy = (BattleshipsBoard)boardEnemyGO.GetComponent(typeof(BattleshipsBoard));
		Destroy(posBoardEnemy);

		// Read after the clone is placed and before any mode switch, so these hold the two-board
		// layout.
		playerBoard2ModePos = boardPlayer.gameObject.transform.localPosition;
		playerBoard2ModeScale = boardPlayer.gameObject.transform.localScale;
		enemyBoard2ModePos = boardEnemy.gameObject.transform.localPosition;
		enemyBoard2ModeScale = boardEnemy.gameObject.transform.localScale;

		mode2Boards.SetActive(true);
		mode1Board.SetActive(false);
		
		pos1BoardMode.SetActive(false);

		sunkEnemyShipsInfo2.SetActive(false);
		
		boardPlayer.Init(this, true); // Init player board and display edit tips.
		boardEnemy.Init(this, false); // Init enemy board.
	}

	public virtual void Start() {
		netOpponentPlayerNum = -1;
		// The opponent is the first listed player that is not the local one; with no multiplayer
		// instance or a single player the label gets the generic enemy text.
		if(MultiplayerGame.instance && MultiplayerGame.instance.GetPlayers().Count > 1) {
			for(var p=0; p<MultiplayerGame.instance.GetPlayers().Count; p++)
				if(MultiplayerGame.instance.GetPlayers()[p] != MultiplayerGame.instance.GetLocalPlayer()) {
					enemyLabel.text = MultiplayerGame.instance.GetPlayers()[p].name;
					netOpponentPlayerNum = MultiplayerGame.instance.GetPlayers()[p].networkNum;
					break;
				}
		} else enemyLabel.text = Trl.Get("tBattleshipsEnemy");
		
		if(enemyLabel.gameObject.activeInHierarchy) enemyLabel.gameObject.SendMessage("TextChanged");

		StartCoroutine(ShowEditingStatusTips());
		ShowPlayerStatus(String.Empty);
		if(netOpponentPlayerNum >= 0) ShowEnemyStatus(Trl.Get("tBattleshipsEnemyStatusSelecting"));
		else ShowEnemyStatus(String.Empty);

		// Restore 1/2 mode.
		if(PlayerPrefs.HasKey("Battleships1BoardMode")) {
			// A saved choice wins; without one, Android and iOS start in one-board mode and other
			// platforms keep the two-board layout set in Awake.
			if(PlayerPrefs.GetInt("Battleships1BoardMode") != 0) Switch1BoardMode(true);
		} else {
			if(Platform.android || Platform.iOS) Switch1BoardMode(true);
		}
	}

	public virtual void OnDestroy() {
		PlayerPrefs.SetInt("Battleships1BoardMode", isMode1Board ? 1 : 0);
	}

	/// <summary>
	/// One-board mode stacks both boards at pos1BoardMode and keeps one active: the player's board
	/// while editing or while it is not the player's move, the enemy board otherwise. The factor
	/// given to the boards is the player board's two-board x scale over the one-board x scale, e.g.
	/// 1.0 / 0.5 = 2, and is used for both boards.
	/// </summary>
	public virtual void Switch1BoardMode(bool on) {
		isMode1Board = on;
		
		mode2Boards.SetActive(!isMode1Board);
		mode1Board.SetActive(isMode1Board);
		
		if(isMode1Board) {
			boardPlayer.gameObject.transform.parent = mode1Board.transform;
			boardPlayer.gameObject.transform.localPosition = pos1BoardMode.transform.localPosition;
			boardPlayer.gameObject.transform.localScale = pos1BoardMode.transform.localScale;
			
			boardEnemy.gameObject.transform.parent = mode1Board.transform;
			boardEnemy.gameObject.transform.localPosition = pos1BoardMode.transform.localPosition;
			boardEnemy.gameObject.transform.localScale = pos1BoardMode.transform.localScale;

			if(boardPlayer.IsInEditMode() || !playerMove) {
				boardPlayer.gameObject.SetActive(true);
				boardEnemy.gameObject.SetActive(false);
			} else {
				boardPlayer.gameObject.SetActive(false);
				boardEnemy.gameObject.SetActive(true);
				sunkEnemyShipsInfo1.SetActive(true);
			}

			// The sunk-ships panel is shown only while the enemy board is the visible one.
			sunkEnemyShipsInfo1.gameObject.SetActive(boardEnemy.gameObject.activeSelf);

			boardPlayer.Switch1BoardMode(true, playerBoard2ModeScale.x / pos1BoardMode.transform.localScale.x);
			boardEnemy.Switch1BoardMode(true, playerBoard2ModeScale.x / pos1BoardMode.transform.localScale.x);
		} else {
			boardPlayer.gameObject.transform.parent = mode2Boards.transform;
			boardPlayer.gameObject.transform.localPosition = playerBoard2ModePos;
			boardPlayer.gameObject.transform.localScale = playerBoard2ModeScale;

			boardEnemy.gameObject.transform.parent = mode2Boards.transform;
			boardEnemy.gameObject.transform.localPosition = enemyBoard2ModePos;
			boardEnemy.gameObject.transform.localScale = enemyBoard2ModeScale;

			boardPlayer.gameObject.SetActive(true);
			boardEnemy.gameObject.SetActive(true);

			boardPlayer.Switch1BoardMode(false, 1);
			boardEnemy.Switch1BoardMode(false, 1);
		}
	}
	
	/// <summary>
	/// Cycles four tips for 5, 4, 4 and 6 seconds while ships are being placed; after each wait, if
	/// an error appeared less than 5 seconds ago, it polls each second until the error is older,
	/// and it stops at the first check made after editing ends.
	/// </summary>
	public virtual IEnumerator ShowEditingStatusTips() {
		while(boardPlayer.IsInEditMode()) {
			
			ShowStatus(Trl.Get("tBattleshipsInfoEditShips"));
			yield return new WaitForSeconds(5);
			while(displayingError && Time.time - errorStartTime < 5)
				yield return new WaitForSeconds(1);
			
			if(!boardPlayer.IsInEditMode()) break;
			
			ShowStatus(Trl.Get("tBattleshipsInfoMove"));
			yield return new WaitForSeconds(4);
			while(displayingError && Time.time - errorStartTime < 5)
				yield return new WaitForSeconds(1);
			
			if(!boardPlayer.IsInEditMode()) break;
			
			ShowStatus(Trl.Get("tBattleshipsInfoRotate"));
			yield return new WaitForSeconds(4);
			while(displayingError && Time.time - errorStartTime < 5)
				yield return new WaitForSeconds(1);
			
			if(!boardPlayer.IsInEditMode()) break;
			
			ShowStatus(Trl.Get("tBattleshipsInfoCollide"));
			yield return new WaitForSeconds(6);
			while(displayingError && Time.time - errorStartTime < 5)
				yield return new WaitForSeconds(1);
		}
	}
	
	public virtual void ShowStatus(string text) {
		ShowStatus(text, false);
	}
	
	public virtual void ShowStatus(string text, bool error) {
		statusText.text = text;
		statusText.color = error ? statusColorError : statusColorNormal;
		statusText.gameObject.SendMessage("TextChanged");
		// Recorded so the tips coroutine will not overwrite an error right away.
		displayingError = error;
		if(displayingError) errorStartTime = Time.time;
	}
	
	public virtual void ShowPlayerStatus(string text) {
		statusPlayer.text = text;
		if(statusPlayer.gameObject.activeInHierarchy) statusPlayer.gameObject.SendMessage("TextChanged");
	}
	
	public virtual void ShowEnemyStatus(string text) {
		statusEnemy.text = text;
		if(statusEnemy.gameObject.activeInHierarchy) statusEnemy.gameObject.SendMessage("TextChanged");
	}

	/// <summary>
	/// Plays nothing when effects are off or their volume is zero; otherwise the shot sound, half a
	/// second pause, then the sunk, hit or miss sound, each at the current effects volume, skipping
	/// any source left unassigned.
	/// </summary>
	public virtual IEnumerator PlayAudioSfx(bool hit, bool sunk) {

		// Play sound.
		if(!MUI_data.Get(eCheck.EFFECTS) || MUI_data.GetFloat(eSlider.EFFECTS) == 0) yield break;
		if(audioShoot) {
			audioShoot.volume = MUI_data.GetFloat(eSlider.EFFECTS);
			audioShoot.Play();
			yield return new WaitForSeconds(0.5f);
		}
		if(hit) {
			if(sunk) {
				if(audioHitSunk) {
					audioHitSunk.volume = MUI_data.GetFloat(eSlider.EFFECTS);
					audioHitSunk.Play();
				}
			} else {
				if(audioHit) {
					audioHit.volume = MUI_data.GetFloat(eSlider.EFFECTS);
					audioHit.Play();
				}
			}
		} else {
			if(audioMiss) {
				audioMiss.volume = MUI_data.GetFloat(eSlider.EFFECTS);
				audioMiss.Play();
			}
		}
	}
	
	public virtual void OnClickRandom() {
		boardPlayer.RandomizePositions();
	}

	/// <summary>
	/// Refused while any ship sits on a bad position; otherwise hides the random and ready buttons
	/// of both layouts, ends editing and sends packet type 0 with the encoded ship string as its
	/// last argument.
	/// </summary>
	public virtual void OnClickReady() {

		if(boardPlayer.AreSomeShipsOnBadPos()) {
			ShowStatus(Trl.Get("tBattleshipsReadyError"), true);
			return;
		}
	
		buttonRandom2.SetActive(false);
		buttonRandom1.SetActive(false);
		buttonReady2.SetActive(false);
		buttonReady1.SetActive(false);
		ShowStatus(String.Empty);
		
		ShowPlayerStatus(Trl.Get("tBattleshipsStatusReady"));
		boardPlayer.FinishEditMode();
		
		// Send network ready packet with ships positions.
		if(MultiplayerGame.instance) MultiplayerGame.instance.SendBattleshipsPacket(-1, 
		                                                                            0,
		                                                                            0,
		                                                                            0, 
		                                                                            0, 
		                                                                            ObscuredString.EncryptDecrypt(boardPlayer.GetShipsAsString(), ""));
	}
	
	public virtual void OnSwitchTo1BoardMode() {
		Switch1BoardMode(true);
	}
	
	public virtual void OnSwitchTo2BoardsMode() {
		Switch1BoardMode(false);
	}

	// On receive packet from network.
	public virtual void ReceiveBattleshipsPacket(int fromPlayerNum, int packet, int p2, int p3, int p4, string p5) {
		switch(packet) {
		case 0: // Opponent is ready.

			// Ready state and ship positions are taken only from another player, but the start
			// check below runs for every type-0 packet, so the local ready click alone never
			// starts play.
			if(fromPlayerNum != MultiplayerGame.instance.GetLocalPlayer().networkNum) {
				enemyIsReady = true;
				ShowEnemyStatus(Trl.Get("tBattleshipsStatusReady"));
				boardEnemy.ReadShipsFromString(ObscuredString.EncryptDecrypt(p5, "")); // Read ships positions from packet.
			}
			
			if(boardPlayer.IsInEditMode() == false && enemyIsReady) { // Begin the game if all players are ready.
				playing = true;
				ShowPlayerStatus(String.Empty);
				ShowEnemyStatus(String.Empty);
				sunkEnemyShipsInfo2.SetActive(true);
				// The server takes the first move.
				SetPlayerMove(MultiplayerGame.instance.IsServer());
			}
			break;

		case 1: // Opponent made a move.
			if(fromPlayerNum == netOpponentPlayerNum) StartCoroutine(ReveiceEnemyMove(p2, p3, p4));
			break;

		case 2: // Timeout for move.
			if(fromPlayerNum == netOpponentPlayerNum) ReceiveTimeouted(p4);
			break;
		}
	}

	/// <summary>
	/// A negative x means the opponent missed the move without shooting. After a hit the opponent
	/// keeps the turn and only the timer restarts; after a miss or timeout the turn passes to the
	/// local player, and if all own ships are sunk the match ends as a defeat.
	/// </summary>
	public virtual IEnumerator ReveiceEnemyMove(int x, int y, int moveNum) {
		Log("Receive Click " + x + " " + y + " - moveNum " + moveNum);
		moveNumber = moveNum;
		bool hit = false;
		if(x >= 0) {
			hit = boardPlayer.SetClick(x, y);
			if(!hit && isMode1Board) yield return new WaitForSeconds(delaySwitch1ModeBoardEnemy); // Wait befor switch to player board if in 1 board mode.
		}
		if(boardPlayer.AreAllShipsSunk()) StartCoroutine(SetEndGame(0));
		else if(hit == false) SetPlayerMove(true);
		else timeStart = DateTime.Now;
	}

	/// <summary>
	/// The opponent reports that the local player's move ran out; adopt its move number and give up
	/// the turn.
	/// </summary>
	public virtual void ReceiveTimeouted(int moveNum) {
		Log("Receive Timeouted " + moveNum);
		moveNumber = moveNum;
		SetPlayerMove(false);
	}

	/// <summary>
	/// A negative x sends a missed move without a click. On a miss in one-board mode playerMove is
	/// cleared before the delay so further clicks are rejected while waiting; the player keeps the
	/// turn only on a hit, and victory is checked after the shot is sent.
	/// </summary>
	public virtual IEnumerator SetClickOnEnemyBoard(int x, int y) {

		if(IsPlayerMove() == false) yield break;

		bool hit = false;
		if(x >= 0) {
			hit = boardEnemy.SetClick(x, y);
			if(!hit && isMode1Board) {
				playerMove = false;
				yield return new WaitForSeconds(delaySwitch1ModeBoardPlayer); // Wait befor switch to player board if in 1 board mode.
			}
		}
		moveNumber++;
		Log("Send Click " + x + " " + y + " - move " + moveNumber);
		MultiplayerGame.instance.SendBattleshipsPacket(netOpponentPlayerNum, 1, x, y, moveNumber, String.Empty);
		SetPlayerMove(hit);
		if(boardEnemy.AreAllShipsSunk()) StartCoroutine(SetEndGame(1));
	}

	public virtual bool IsPlayerMove() { return playerMove; }
	
	/// <summary>
	/// Each call restarts the turn timer and, in one-board mode, shows the board the current side
	/// shoots at.
	/// </summary>
	public virtual void SetPlayerMove(bool player) {
		playerMove = player;

		ShowStatus(Trl.Get(!playerMove ? "tBattleshipsEnemyMove" : "tBattleshipsYourMove"));
		timeStart = DateTime.Now;
		if(isMode1Board) {
			boardPlayer.gameObject.SetActive(!playerMove);
			boardEnemy.gameObject.SetActive(playerMove);
			sunkEnemyShipsInfo1.gameObject.SetActive(boardEnemy.gameObject.activeSelf);
		}
	}

	public virtual bool IsEndGame() { return endGame >= 0; }
	public virtual bool IsEndGameVictory() { return endGame == 1; }
	/// <summary>
	/// Shows the result, waits 3 seconds, then reports victory for result 1 and defeat otherwise.
	/// </summary>
	public virtual IEnumerator SetEndGame(int result) {
		playerMove = false;
		endGame = result;

		ShowStatus(Trl.Get(endGame > 0 ? "tMultiplayerMissionFinished" : "tMultiplayerMissionFailed"));

		yield return new WaitForSeconds(3);
		
		if(MultiplayerGame.instance) {
			if(IsEndGameVictory())
				MultiplayerGame.instance.OnPlayerVictory(MultiplayerGame.instance.GetLocalPlayer().networkNum, 1, 1);
			else
				MultiplayerGame.instance.OnPlayerDefeat(MultiplayerGame.instance.GetLocalPlayer().networkNum, 1, 1);
		}
	}

	/// <summary>
	/// While placing ships, counts down from MultiplayerConfig.timeStartGameBattleships, showing
	/// the full time until Update starts the clock. Limits over 60 seconds show m:ss, e.g. 65
	/// seconds left gives "1:05"; shorter limits show seconds padded to two digits, e.g. "07".
	/// </summary>
	public virtual void UpdateTimeLimit() {
		string textTime = String.Empty;

		if(boardPlayer.IsInEditMode() && MultiplayerGame.instance) { // Update editing timer.
			int sec = 0;
			if(timeStarted) {
				TimeSpan ts = DateTime.Now - timeStart;
				sec = (int) Mathf.Max( (float)(MultiplayerConfig.timeStartGameBattleships - ts.TotalSeconds), 0f);
			} else sec = MultiplayerConfig.timeStartGameBattleships;
			int min = sec/60;
			int secLeft = sec%60;
			if(MultiplayerConfig.timeStartGameBattleships > 60) textTime = min + ":" + (secLeft < 10 ? secLeft.ToString("D2") : secLeft.ToString());
			else { secLeft = sec; textTime = (secLeft < 10 ? secLeft.ToString("D2") : secLeft.ToString()); }

			// At zero the ships are randomized if needed and the player is made ready.
			if(sec == 0) { if(boardPlayer.AreSomeShipsOnBadPos()) OnClickRandom(); OnClickReady(); } // Fix bad positions and get ready when time is up.
			
		} else if(playing && !IsEndGame() && MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().timeLimit > 0) { // Update playing timer.
			TimeSpan ts = DateTime.Now - timeStart;
			// During play each move gets timeLimit seconds from timeStart.
			int sec = (int)(MultiplayerGame.instance.GetGameConfig().timeLimit - ts.TotalSeconds);

			if(IsPlayerMove()) {
				sec = (int)Mathf.Max(sec, 0);
				// No timeout is sent within 2 unscaled seconds of the local player's
				// setPausedTimeUnscaled. With x of -1 the coroutine runs to its end at once, so
				// the turn flips in this frame and the timeout does not repeat.
				if(sec <= 0 && Time.unscaledTime - MultiplayerGame.instance.GetLocalPlayer().setPausedTimeUnscaled > 2f) { // Timeout - missed move.
					StartCoroutine(SetClickOnEnemyBoard(-1, -1)); 
				}
				int min = sec/60;
				int secLeft = sec%60;
				if(MultiplayerGame.instance.GetGameConfig().timeLimit > 60) textTime = min + ":" + (secLeft < 10 ? secLeft.ToString("D2") : secLeft.ToString());
				else textTime = sec.ToString();
			
			} else {
				// On the opponent's turn the count is not clamped and gets 5 extra seconds; then
				// this side records the opponent's miss, takes the turn at once, and sends a
				// type-2 packet so the opponent gives it up as well.
				if(sec <= -5 && Time.unscaledTime - MultiplayerGame.instance.GetLocalPlayer().setPausedTimeUnscaled > 2f) { // Opponent's timeout 5 sec, count miss.
					moveNumber++;
					StartCoroutine(ReveiceEnemyMove(-1, -1, moveNumber));
					Log("Send Timeouted " + moveNumber);
					MultiplayerGame.instance.SendBattleshipsPacket(netOpponentPlayerNum, 2, -1, -1, moveNumber, String.Empty);
				}
			}
		}

		// Set time text.
		if(textTime != timerText2.text) {
			// Both layouts' timer texts are updated together, compared only against the two-board
			// text.
			timerText2.text = textTime;
			timerText1.text = textTime;
		}
	}

	public virtual void Update() {

		// The placement countdown starts once, on the first frame after the multiplayer game has
		// started.
		if(boardPlayer.IsInEditMode() && !timeStarted && MultiplayerGame.instance && MultiplayerGame.instance.IsGameStarted()) {
			timeStart = DateTime.Now;
			timeStarted = true;
		}

		UpdateTimeLimit();

		// When only one player is left the remaining player wins; the IsEndGame check keeps this
		// from starting again every frame.
		if(MultiplayerGame.instance && !IsEndGame() && MultiplayerGame.instance.GetPlayers().Count == 1) // Opponent left game.
			StartCoroutine(SetEndGame(1));
	}
}
