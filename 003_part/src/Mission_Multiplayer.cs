/*
 * Runs the end-of-match logic and the racing mode of a multiplayer mission scene. Awake publishes
 * the component as the static instance. Start launches coroutines: a once-per-second victory poll,
 * a time-limit display loop when a limit is configured, racing setup for racing games, and a map
 * shutdown one frame later. Victory is judged per game type from party ship counts, and
 * delayedCallVictory keeps a single verdict pending at a time. In racing, each frame runs a
 * countdown and detects the local ship crossing checkpoint lines in the XZ plane. Progress is sent
 * through MultiplayerGame, and ReceivePlayerRacingCheckpoint updates places and the score panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Mission_Multiplayer : MonoBehaviour {
	
	/// <summary>
	/// True while a CheckVictory coroutine waits out MultiplayerConfig.delayedVictoryTime. While it
	/// is true, IdleVictory starts no new check and skips the time-limit check, so only one verdict
	/// is pending.
	/// </summary>
	protected bool delayedCallVictory;
	/// <summary>
	/// Set provisionally in Start, then reset by IdleVictory when sailing becomes possible.
	/// timeLimitStarted gates both the display and the expiry check.
	/// </summary>
	protected DateTime timeLimitStart;
	protected bool timeLimitStarted;
	
	protected MultiplayerRacingData racingData;
	/// <summary>
	/// -1 means no checkpoint is tracked: before InitRacing validates the data, or after the last
	/// lap is done.
	/// </summary>
	protected int nextRacingCheckpointIndex;
	/// <summary>
	/// Time.time of the last StepRacingCheckpoint run. Update and
	/// GetCurrentCheckpointDirectionTarget both call it, and this keeps it to one run per frame.
	/// </summary>
	protected float racingLastStepCheckpointTime;
	/// <summary>
	/// Last sampled ship position flattened to y = 0. Vector3.zero means no sample has been taken
	/// yet.
	/// </summary>
	protected Vector3 racingLastShipPosition;
	/// <summary>
	/// Configured lap count, clamped to at least 1 by InitRacing.
	/// </summary>
	protected int racingLapsCount;
	/// <summary>
	/// Laps the local player has completed. It is clamped to racingLapsCount at the finish.
	/// </summary>
	protected int racingCurrLaps;
	/// <summary>
	/// Becomes true after the first score display. From then on an empty ranking still refreshes
	/// the panel instead of returning early.
	/// </summary>
	protected bool showingRacingScore;
	/// <summary>
	/// Laps for which cargo pickups were already recreated. Repeated or duplicate checkpoint
	/// messages for the same lap trigger only one recreation.
	/// </summary>
	protected Dictionary<int,bool> recreatedCargoPickupsAtLap;
	
	protected DateTime countdownStartTime;
	protected bool countdownStarted;
	
	[System.NonSerialized]
	new public static Mission_Multiplayer instance;
	
	[System.NonSerialized]
	public static int countdownSec = 6;
	
	// Constructors
	public Mission_Multiplayer() {
		// Defaults for a race that is not yet initialised. InitRacing later sets the checkpoint
		// index to 0.
		nextRacingCheckpointIndex = -1;
		racingLastStepCheckpointTime = -1;
		racingLastShipPosition = Vector3.zero;
		recreatedCargoPickupsAtLap = new Dictionary<int,bool>();
	}
	
	
	// Awake is called when the script instance is being loaded.
	public virtual void Awake() {
		PlayerMulti.StartMission();
		instance = this;
	}
	
	// OnDestroy is called when the MonoBehaviour will be destroyed
	public virtual void OnDestroy() {
		instance = null;
	}
	
	// Start is called just before any of the Update methods is called the first time.
	public virtual void Start() {
		// Provisional start. IdleVictory restarts the clock once the game allows sailing.
		timeLimitStart = System.DateTime.Now;
		GameAnalytics.LogMissionStarted("Multiplayer");
		if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing )
			StartCoroutine(InitRacing());
		StartCoroutine(IdleVictory());
		if( MultiplayerGame.instance.GetGameConfig().timeLimit > 0 )
			StartCoroutine( DisplayTimeLimitInLoop() );
		StartCoroutine(DisableMap());
	}
	
	public virtual IEnumerator DisableMap() {
		// Resumes on the next frame, after this frame's Start calls have run.
		yield return null;
		Mission_UI.DisableMap();
		Mission_UI.HideMap();
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	public virtual void Update() {
		if( MultiplayerGame.instance != null && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing )
			StepRacing();
	}
	
	/// <summary>
	/// Returns true on the server, or when there is no MultiplayerGame. On a client it returns true
	/// only while the server player is paused and the local player has the lowest networkNum among
	/// the non-server players. Example: server paused, other players numbered 3 and 5, so only
	/// player 3 evaluates. With no other players, playerNum stays at the 100000 sentinel and the
	/// comparison rejects the local player.
	/// </summary>
	public virtual bool CanCheckVictoryConditions() {
		if( MultiplayerGame.instance != null && !MultiplayerGame.instance.IsServer() ) {
			// if server is paused, then the first player in the game is the one, to check victory conditions
			if( MultiplayerGame.instance.GetServerPlayer() != null && MultiplayerGame.instance.GetServerPlayer().isPaused ) {
				int playerNum = 100000;
				for( int ip = 0; ip < MultiplayerGame.instance.GetPlayers().Count; ip++ )
					if( MultiplayerGame.instance.GetPlayers()[ip] != MultiplayerGame.instance.GetServerPlayer() && MultiplayerGame.instance.GetPlayers()[ip].networkNum < playerNum )
						playerNum = MultiplayerGame.instance.GetPlayers()[ip].networkNum;
				if( MultiplayerGame.instance.GetLocalPlayer().networkNum != playerNum )
					return false;
			} else
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Refreshes the countdown text every 0.05 s, with no exit. It is started only when timeLimit
	/// &gt; 0 at Start.
	/// </summary>
	public virtual IEnumerator DisplayTimeLimitInLoop() {
		while(true)
		{
			yield return new WaitForSeconds(0.05f);
			DisplayTimeLimit();
		}
	}
	
	public virtual IEnumerator IdleVictory() {
		while( true ) {
			yield return new WaitForSeconds(1.0f);
			
			if( !MultiplayerGame.instance )
				continue;
			
			// The clock starts when sailing is allowed, so the pre-race wait does not consume the
			// time limit.
			if( !timeLimitStarted && MultiplayerGame.instance.GetGameConfig().timeLimit > 0 && MultiplayerGame.instance.IsGameStartedCanSail() ) {
				timeLimitStart = System.DateTime.Now;
				timeLimitStarted = true;
			}
			
			if( !CanCheckVictoryConditions() )
				continue;
			
			if( delayedCallVictory )
				continue;
			
			// StartCoroutine runs each check synchronously up to its first yield. This means
			// delayedCallVictory is already set by the time the test below runs if a verdict was
			// scheduled in this tick. Battleships games are judged elsewhere.
			if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvP )
				StartCoroutine(CheckVictoryPvP());
			else if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE )
				StartCoroutine(CheckVictoryPvE());
			else if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing )
				CheckVictoryRacing();
			else if( MultiplayerGame.instance.GetGameConfig().gameType != eMultiGameType.eMultiGameTypeBattleships )
				Debug.LogError("Check victory - unknown gameType=" + MultiplayerGame.instance.GetGameConfig().gameType);
			
			if( !delayedCallVictory )
				CheckTimeLimitOver();
		}
	}
	
	/// <summary>
	/// The first pass tallies ships and players per team; anyone not in TeamA counts as team B. The
	/// second pass marks ship-less players as having lost ships while their team still has ships.
	/// If both teams still have ships, it stops. Otherwise, after the delay, each player without a
	/// result gets victory if their team had ships, or defeat if not. The verdict uses the tallies
	/// taken before the wait. If both teams are empty, everyone is defeated.
	/// </summary>
	public virtual IEnumerator CheckVictoryPvP() {
		int i;
		int teamAShips = 0;
		int teamAPlayers = 0;
		int teamBShips = 0;
		int teamBPlayers = 0;
		int count;
		MultiplayerPlayer player = null;
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			count = ShipsManager.GetNumberOfPartyShips(player.party, false, false);
			if( player.team == MultiplayerTeam.TeamA ) {
				teamAShips += count;
				teamAPlayers++;
			} else {
				teamBShips += count;
				teamBPlayers++;
			}
		}
		
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			count = ShipsManager.GetNumberOfPartyShips(player.party, false, false);
			if( count == 0 && !MultiplayerGame.IsPlayerLostShipsVictoryDefeatOrDraw(player) ) {
				// Only while the player's own team is still afloat. Once the whole team is gone,
				// the final verdict below handles them.
				if( player.team == MultiplayerTeam.TeamA ? teamAShips > 0 : teamBShips > 0)
					MultiplayerGame.instance.OnPlayerLostShips(player.networkNum, false);
			}
		}
		
		if( teamAShips > 0 && teamBShips > 0 )
			yield break;
		
		delayedCallVictory = true;
		yield return new WaitForSeconds(MultiplayerConfig.delayedVictoryTime);
		delayedCallVictory = false;
		
		// Re-checked because the server may have resumed or paused during the wait.
		if( !CanCheckVictoryConditions() )
			yield break;
		
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			if( MultiplayerGame.IsPlayerVictoryDefeatOrDraw(player) )
				continue;
			if( player.team == MultiplayerTeam.TeamA )
				if( teamAShips > 0 )
					MultiplayerGame.instance.OnPlayerVictory(player.networkNum, teamAPlayers, teamBPlayers);
				else
					MultiplayerGame.instance.OnPlayerDefeat(player.networkNum, teamBPlayers, teamAPlayers);
			else
				if( teamBShips > 0 )
					MultiplayerGame.instance.OnPlayerVictory(player.networkNum, teamBPlayers, teamAPlayers);
				else
					MultiplayerGame.instance.OnPlayerDefeat(player.networkNum, teamAPlayers, teamBPlayers);
		}
	}
	
	/// <summary>
	/// Humans form one side and AI ships the other. The AI side size is the configured
	/// playersCount, and its ships are every ship that does not belong to a network player. All
	/// humans share one outcome: victory if any human ship remained, defeat otherwise.
	/// </summary>
	public virtual IEnumerator CheckVictoryPvE() {
		int i;
		int playersShips = 0;
		int playersCnt = 0;
		int aiShips = 0;
		int aiPlayersCnt = 0;
		int count;
		MultiplayerPlayer player = null;
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			count = ShipsManager.GetNumberOfPartyShips(player.party, false, false);
			playersShips += count;
			playersCnt++;
		}
		aiShips = ShipsManager.GetNumberOfNonNetPlayerShips(false, false);
		aiPlayersCnt = MultiplayerGame.instance.GetGameConfig().playersCount;
		
		// AI - they will not report lost ships ...
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			count = ShipsManager.GetNumberOfPartyShips(player.party, false, false);
			// Only reported while some human ships remain. If none remain, the final defeat covers
			// the player.
			if( count == 0 && !MultiplayerGame.IsPlayerLostShipsVictoryDefeatOrDraw(player) && playersShips > 0 )
				MultiplayerGame.instance.OnPlayerLostShips(player.networkNum, false);
		}
		
		if( playersShips > 0 && aiShips > 0 )
			yield break;
		
		delayedCallVictory = true;
		yield return new WaitForSeconds(MultiplayerConfig.delayedVictoryTime);
		delayedCallVictory = false;
		
		if( !CanCheckVictoryConditions() )
			yield break;
		
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			if( MultiplayerGame.IsPlayerVictoryDefeatOrDraw(player) )
				continue;
			if( playersShips > 0 )
				MultiplayerGame.instance.OnPlayerVictory(player.networkNum, playersCnt, aiPlayersCnt);
			else
				MultiplayerGame.instance.OnPlayerDefeat(player.networkNum, aiPlayersCnt, playersCnt);
		}
	}
	
	/// <summary>
	/// Remaining whole seconds, floored at 0, shown as m:ss. Example: a 10-minute limit with 125.4
	/// s played gives (int)(600 - 125.4) = 474, shown as 7:54. With 65 s left it shows 1:05. Under
	/// 60 s the last argument turns on the warning flag.
	/// </summary>
	public virtual void DisplayTimeLimit() {
		if( !MultiplayerGame.instance )
			return;
		
		if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships )
			return;
		
		if( !timeLimitStarted )
			return;
		
		TimeSpan playTime = System.DateTime.Now - timeLimitStart;
		int limitSec = Mathf.Max(
				(int)(MultiplayerGame.instance.GetGameConfig().timeLimit * 60 - playTime.TotalSeconds),
				0);
		
		
		int sec = limitSec % 60;
		int min = limitSec / 60;
		
        // The D2 branch pads seconds below 10 to two digits.
        string info = min.ToString() + ":" + (sec < 10 ? sec.ToString("D2") : sec.ToString());
		Mission_UI.ShowTimeLimit(true, info, limitSec < 60);
	}
	
	/// <summary>
	/// Same remaining-time calculation as DisplayTimeLimit. At zero, every player who has no result
	/// yet gets a draw. It runs every second, so players who already have a result are skipped.
	/// </summary>
	public virtual void CheckTimeLimitOver() {
		if( !MultiplayerGame.instance )
			return;
		
		if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships )
			return;
		
		if( !timeLimitStarted )
			return;
		
		TimeSpan playTime = System.DateTime.Now - timeLimitStart;
		int limitSec = Mathf.Max(
				(int)(MultiplayerGame.instance.GetGameConfig().timeLimit * 60 - playTime.TotalSeconds),
				0);
		
		if( limitSec > 0 )
			return;
		
		// Time over, declare a Draw to all not finished players
		for( int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			MultiplayerPlayer player = MultiplayerGame.instance.GetPlayers()[i];
			if( MultiplayerGame.IsPlayerVictoryDefeatOrDraw(player) )
				continue;
			MultiplayerGame.instance.OnPlayerDraw(player.networkNum);
		}
	}
	
	//
	// Racing
	//
	
	public virtual IEnumerator InitRacing() {
		// Any failure logs an error and leaves nextRacingCheckpointIndex at -1, which keeps
		// checkpoint tracking off for the whole mission.
		GameObject rgo = GameObject.Find("MultiplayerRacingData");
		if( rgo == null ) {
			Debug.LogError("MultiplayerRacingData object not found");
			yield break;
		}
		
		racingData = (MultiplayerRacingData)rgo.GetComponent(typeof(MultiplayerRacingData));
		if( racingData == null ) {
			Debug.LogError("MultiplayerRacingData component not found");
			yield break;
		}
		
		if( racingData.checkpoints.Length == 0 ) {
			Debug.LogError("MultiplayerRacingData checkpoints.Length == 0");
			yield break;
		}
		
		nextRacingCheckpointIndex = 0;
		
		racingLapsCount = MultiplayerGame.instance.GetGameConfig().racingLaps;
		if( racingLapsCount < 1 )
			racingLapsCount = 1;
		if( racingLapsCount > 1 ) {
			yield return new WaitForSeconds(0.1f);
			// Shown only for multi-lap races, with a 1-based lap number, e.g. 1/3.
			Mission_UI.ShowRacingInfo( true, Trl.GetFormat("tNetRacingLapFormat", (racingCurrLaps+1).ToString(), racingLapsCount.ToString()));
		}
	}
	
	/// <summary>
	/// Endpoint A of a checkpoint line is the checkpoint object's own position, and endpoint B is
	/// its first child. On error A returns zero and B returns one.
	/// </summary>
	public virtual Vector3 GetCheckpointA( int idx ) {
		if( racingData == null || idx < 0 || idx >= racingData.checkpoints.Length ) {
			Debug.LogError("bad idx");
			return Vector3.zero;
		}
		
		return racingData.checkpoints[idx].transform.position;
	}
	
	public virtual Vector3 GetCheckpointB( int idx ) {
		if( racingData == null || idx < 0 || idx >= racingData.checkpoints.Length ) {
			Debug.LogError("bad idx");
			return Vector3.one;
		}
		
		if( racingData.checkpoints[idx].transform.childCount == 0 ) {
			Debug.LogError("missing child");
			return Vector3.one;
		}
		
		return racingData.checkpoints[idx].transform.GetChild(0).position;
	}
	
	public static Vector3 NearestPointOnSegment( Vector3 start, Vector3 end, Vector3 pnt ) {
		// Projects pnt onto the line from start to end and clamps the result to the segment.
		// Example: start (0,0,0), end (10,0,0), pnt (4,0,3) gives a projection of 4, so (4,0,0). A
		// point behind start clamps to start. If start equals end, v normalizes to zero and start
		// is returned.
		Vector3 v = end - start;
		float vlen = v.magnitude;
		v.Normalize();
		Vector3 w = pnt - start;
		float proj = Vector3.Dot(w, v);
		proj = Mathf.Clamp(proj, 0.0f, vlen);
		return start + v * proj;
	}
	
	// http://stackoverflow.com/a/565282
	public static bool SegmentsIntersecting( Vector3 s1, Vector3 e1, Vector3 s2, Vector3 e2 ) {
		// 2D test on x and z only. r and s are the fractions along each segment where the lines
		// meet, and the strict bounds reject touching at endpoints. Example: (0,0)-(2,0) against
		// (1,-1)-(1,1) gives a denominator of 4, both numerators 2, so r = s = 0.5, which
		// intersects.
		float denominator = ((e1.x - s1.x) * (e2.z - s2.z)) - ((e1.z - s1.z) * (e2.x - s2.x));
		if( Mathf.Abs(denominator) < 0.0001f ) // they are colinear, you probaly have more work to do here
			return false;
		
		float numerator1 = ((s1.z - s2.z) * (e2.x - s2.x)) - ((s1.x - s2.x) * (e2.z - s2.z));
		float numerator2 = ((s1.z - s2.z) * (e1.x - s1.x)) - ((s1.x - s2.x) * (e1.z - s1.z));
		
		// check if segments intersect outside of their length
		float r = numerator1 / denominator;
		float s = numerator2 / denominator;
		
		if( r <= 0 || r >= 1 || s <= 0 || s >= 1 )
			return false;
		
		return true;
	}
	
	public static float SignedVectorAngle( Vector3 referenceVector, Vector3 otherVector, Vector3 normal ) {
		// angle in [0,180]
		Vector3 perpVector;
		float angle;
		
		//Use the geometry object normal and one of the input vectors to calculate the perpendicular vector
		perpVector = Vector3.Cross(normal, referenceVector);

		//Now calculate the unsigned angle between the two input vectors
		angle = Vector3.Angle(referenceVector, otherVector);
		
		//The angle between two vectors is always positive, but we may want a 360 degree representation of this angle
		//To do this we take the sign of the perpendicular vector and the other vector using a DOT product and use that to
		//modify our angle accordingly.
		float sign = Mathf.Sign(Vector3.Dot(perpVector, otherVector));
		angle *= sign;

		return angle;
	}
	
	public virtual Vector3 GetCurrentCheckpointDirectionTarget() {
		if( !ShipControl.Instance() || ShipControl.GetShip() == null )
			return Vector3.zero;
		
		// Steps first so the checkpoint index and the stored ship position are current for this
		// frame.
		StepRacingCheckpoint();
		if( nextRacingCheckpointIndex < 0 )
			return ShipControl.GetShip().transform.position + ShipControl.GetShip().transform.forward * 10.0f;
		
		Vector3 chkA = GetCheckpointA(nextRacingCheckpointIndex);
		Vector3 chkB = GetCheckpointB(nextRacingCheckpointIndex);
		chkA.y = chkB.y = 0;
		
		// The nearest point on the flattened checkpoint line to the last sampled ship position.
		Vector3 chkNear = NearestPointOnSegment( chkA, chkB, racingLastShipPosition );
		return chkNear;
	}
	
	public virtual void StepRacing() {
		// The countdown starts on the first frame the game is started but sailing is not yet
		// allowed.
		if( !countdownStarted && MultiplayerGame.instance && MultiplayerGame.instance.IsGameStarted() && !MultiplayerGame.instance.IsGameStartedCanSail() ) {
			countdownStartTime = System.DateTime.Now;
			countdownStarted = true;
		}
		if( countdownStarted && MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStartedCanSail() ) {
			TimeSpan countDown = System.DateTime.Now - countdownStartTime;
			// Example: 0.3 s elapsed gives (int)5.7 = 5. After 5.2 s it gives 0, which starts the
			// race. The else branch keeps firing each frame until IsGameStartedCanSail turns true.
			int countSec = Mathf.Clamp((int)(countdownSec - countDown.TotalSeconds), 0, countdownSec-1);
			if( countSec > 0 ) {
				Mission_UI.MessageInfo( countSec + "...", 0, false );
			} else {
				MultiplayerGame.instance.SetRacingStarted();
				Mission_UI.MessageInfo( Trl.Get("tNetRacingCountdownGo"), 2.0f, true );
			}
		}
		
		StepRacingCheckpoint();
		
		// The finish prompt requires a local result, no party ship left among any players, and a
		// visible, non-fading UI.
		if( MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerVictoryDefeatOrDraw()
				&& CountPlayersShips() == 0
				&& IngameUI.IsVisible() && !MUI_Fade.IsFading() ) {
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tNetRacingFinishedInfo"), false, ExitFinishedRacing);
		}
	}
	
	public virtual void ExitFinishedRacing( bool ret ) {
		// The dialog result is ignored. Victory or defeat comes from the local player's outcome.
		StartCoroutine(Mission_UI.Instance().BackFromMissionToBase( (MultiplayerGame.instance.IsLocalPlayerVictory() ? eBackFromMulti.Victory : eBackFromMulti.Defeat ) ));
	}
	
	public virtual void StepRacingCheckpoint() {
		if( racingLastStepCheckpointTime == Time.time )
			return;
		racingLastStepCheckpointTime = Time.time;
		
		if( !ShipControl.Instance() || ShipControl.GetShip() == null )
			return;
		
		if( nextRacingCheckpointIndex < 0 )
			return;
		
		// The first sample only records the position, because a segment needs two points.
		if( racingLastShipPosition == Vector3.zero ) {
			racingLastShipPosition = ShipControl.GetShip().transform.position;
			racingLastShipPosition.y = 0;
			return;
		}
		
		Vector3 prevShipPos = racingLastShipPosition;
		Vector3 newShipPos = ShipControl.GetShip().transform.position;
		newShipPos.y = 0;
		Vector3 shipVelocity = newShipPos - prevShipPos;
		// The stored position is not updated here. Slow drift therefore builds up across frames
		// until it passes 0.1 units.
		if( shipVelocity.magnitude < 0.1f ) {
			// too slow
			return;
		}
		racingLastShipPosition = newShipPos;
		
		// The tested path runs from one step behind the previous sample to the new position. It
		// spans two steps and overlaps the previous test, so a crossing at a shared endpoint,
		// which the strict test rejects, is still seen.
		prevShipPos -= shipVelocity;
		
		Vector3 chkA = GetCheckpointA(nextRacingCheckpointIndex);
		Vector3 chkB = GetCheckpointB(nextRacingCheckpointIndex);
		chkA.y = chkB.y = 0;
		
		if( !SegmentsIntersecting( chkA, chkB, prevShipPos, newShipPos ) )
			return;
		
		Vector3 checkpointVet = chkB - chkA;
		float angle = SignedVectorAngle( checkpointVet, shipVelocity, Vector3.up );
		// Only crossings on the positive side of A→B count. For a line from A to B along +x, that
		// means moving toward -z. Wrong-way crossings are ignored.
		if( angle <= 0 )
			return;
		
		nextRacingCheckpointIndex++;
		bool recreateCargoPickups = false;
		
		// After the last checkpoint of the final lap, the index becomes -1 and the lap count is
		// clamped. Otherwise the lap restarts at 0. If the first and last checkpoints are the same
		// object, it restarts at 1, since that line was just crossed.
		if( nextRacingCheckpointIndex >= racingData.checkpoints.Length ) {
			racingCurrLaps++;
			if( racingCurrLaps >= racingLapsCount ) {
				racingCurrLaps = racingLapsCount;
				nextRacingCheckpointIndex = -1;
			} else {
				nextRacingCheckpointIndex = 0;
				if( racingData.checkpoints[0] == racingData.checkpoints[racingData.checkpoints.Length-1] )
					nextRacingCheckpointIndex++;
				
				Mission_UI.ShowRacingInfo( true, Trl.GetFormat("tNetRacingLapFormat", (racingCurrLaps+1).ToString(), racingLapsCount.ToString()));
				
				if( MultiplayerGame.instance ) {
					// Counts players whose reported lap is at least the local lap. Cargo is
					// recreated by a solo racer every lap, in 2–3 player games when exactly one
					// has reached it, and in larger games when exactly two have.
					int playersHigherLap = 0;
					for( int ip = 0; ip < MultiplayerGame.instance.GetPlayers().Count; ip++ )
						if( MultiplayerGame.instance.GetPlayers()[ip].racingCheckpointLaps >= racingCurrLaps )
							playersHigherLap++;
					if( MultiplayerGame.instance.GetPlayers().Count == 1 )
						recreateCargoPickups = true;
					else if( MultiplayerGame.instance.GetPlayers().Count == 2 || MultiplayerGame.instance.GetPlayers().Count == 3 ) {
						if( playersHigherLap == 1 )
							recreateCargoPickups = true;
					} else {
						if( playersHigherLap == 2 )
							recreateCargoPickups = true;
					}
				}
			}
		}
		
		if( MultiplayerGame.instance )
			MultiplayerGame.instance.SendPlayerRacingCheckpoint( nextRacingCheckpointIndex, racingCurrLaps, recreateCargoPickups );
	}
	
	public virtual void ReceivePlayerRacingCheckpoint( int playerNum, int checkpointIndex, int laps, bool recreateCargoPickups ) {
		if( !MultiplayerGame.instance )
			return;
		
		MultiplayerPlayer player = MultiplayerGame.instance.FindPlayer(playerNum);
		if( player == null )
			return;
		
		player.racingCheckpointIndex = checkpointIndex;
		player.racingCheckpointLaps = laps;
		
		// Update place
		player.racingCheckpointPlace = 0;
		for( int ip = 0; ip < MultiplayerGame.instance.GetPlayers().Count; ip++ )
			if( MultiplayerGame.instance.GetPlayers()[ip] != player &&
					MultiplayerGame.instance.GetPlayers()[ip].racingCheckpointLaps == player.racingCheckpointLaps &&
					MultiplayerGame.instance.GetPlayers()[ip].racingCheckpointIndex == player.racingCheckpointIndex )
				player.racingCheckpointPlace++;
		
		if( recreateCargoPickups && !recreatedCargoPickupsAtLap.ContainsKey(laps) ) {
			recreatedCargoPickupsAtLap.Add(laps, true);
			ShipsManager.RecreateCargoPickups();
		}
		
		UpdateRacingScoreInfo();
	}
	
	/// <summary>
	/// Total party ships across all players in the game, or 0 without a MultiplayerGame.
	/// </summary>
	public virtual int CountPlayersShips() {
		if( !MultiplayerGame.instance )
			return 0;
		
		int count = 0;
		for( int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			MultiplayerPlayer player = MultiplayerGame.instance.GetPlayers()[i];
			count += ShipsManager.GetNumberOfPartyShips(player.party, false, false);
		}
		return count;
	}
	
	/// <summary>
	/// The first pass handles ship-less players. If they are not yet flagged, they get lost-ships
	/// while anyone still sails, or defeat when nobody does. If they are flagged but have no
	/// result, they get defeat once nobody sails. The second pass finishes players who reached the
	/// lap count without losing ships. Their place is one more than the highest recorded finish
	/// place; with places 1 and 2 recorded, the next is 3.
	/// </summary>
	public virtual void CheckVictoryRacing() {
		int i;
		int nShips = 0;
		int count;
		MultiplayerPlayer player = null;
		
		if( !MultiplayerGame.instance || !racingData )
			return;
		
		nShips = CountPlayersShips();
		
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			count = ShipsManager.GetNumberOfPartyShips(player.party, false, false);
			if( count == 0 ) {
				if( !MultiplayerGame.IsPlayerLostShipsVictoryDefeatOrDraw(player) ) {
					if( nShips > 0 )
						MultiplayerGame.instance.OnPlayerLostShips(player.networkNum, false);
					else
						MultiplayerGame.instance.OnPlayerDefeat(player.networkNum, 0, 0);
				} else if( !MultiplayerGame.IsPlayerVictoryDefeatOrDraw(player) ) {
					if( nShips == 0 )
						MultiplayerGame.instance.OnPlayerDefeat(player.networkNum, 0, 0);
				}
			}
		}
		
		for( i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			player = MultiplayerGame.instance.GetPlayers()[i];
			// online check victory for finished racers is in MultiplayerGame.UpdateRacingPlayerPositionRecive()
			if( player.racingCheckpointLaps >= racingLapsCount ) {
				if( !MultiplayerGame.IsPlayerLostShipsVictoryDefeatOrDraw(player) ) { // player have not lost any ship
					int place = 1; // ok, legit finish
					for( int ip = 0; ip < MultiplayerGame.instance.GetPlayers().Count; ip++ )
						if( place <= MultiplayerGame.instance.GetPlayers()[ip].racingFinishPlaceLocal )
							place = MultiplayerGame.instance.GetPlayers()[ip].racingFinishPlaceLocal + 1;
					
					MultiplayerGame.instance.SetPlayerFinishedRacing( player.networkNum, place );
				}
			}
		}
	}
	
	public virtual void OnReceivedPlayerFinishedRacing( int playerNum, int place ) {
		UpdateRacingScoreInfo();
	}
	
	public virtual void OnPlayerRemoved( int playerNum ) {
		if( MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing )
			UpdateRacingScoreInfo();
	}
	
	/// <summary>
	/// Finished players score (100 - place) * 1,000,000, so place 1 gives 99,000,000, ahead of
	/// unfinished ones at normal lap counts. Unfinished players score laps*10000 + index*100 + (10
	/// - place); lap 1, checkpoint 3, place 0 gives 10310. The result is -1 when no progress has
	/// been reported.
	/// </summary>
	public virtual int GetPlayerScorePrior( MultiplayerPlayer player ) {
		if( player.racingFinishPlaceLocal > 0 ) {
			return (100 - player.racingFinishPlaceLocal) * 1000000;
		}
		
		if( player.racingCheckpointIndex <= 0 && player.racingCheckpointLaps <= 0 ) {
			return -1;
		}
		
		return 	player.racingCheckpointLaps * 10000 + player.racingCheckpointIndex * 100 + (10-player.racingCheckpointPlace);
	}
	
	/// <summary>
	/// Insertion sort in descending score order. An equal score goes after the existing entries, so
	/// earlier players keep ties. Players who left without a finish place are dropped, while
	/// finishers stay listed. Players with a -1 score are omitted.
	/// </summary>
	public virtual List<MultiplayerPlayer> GetPlayersSortedByPosition() {
		List<MultiplayerPlayer> sorted = new List<MultiplayerPlayer>();
		
		MultiplayerPlayer[] allPlayers = MultiplayerGame.instance.GetAllPlayersOnStart();
		
		// When PvE racing, allPlayers is not serialized to bots, so allPlayers == null
		if( allPlayers == null )
			allPlayers = MultiplayerGame.instance.GetPlayers().ToArray();
		
		for( int i = 0; i < allPlayers.Length; i++ ) {
			MultiplayerPlayer player = allPlayers[i];
			
			// If a player, which started was not found in current game players and was not added to racing players list == he disconnected
			if( player.racingFinishPlaceLocal == 0 && MultiplayerGame.instance.FindPlayer(player.networkNum) == null ) {
				continue;
			}
			
			int prior = GetPlayerScorePrior(player);
			if( prior < 0 ) {
				// Ignore if player did not played at all
				continue;
			}
			int sei = 0;
			for( ; sei < sorted.Count; sei++ ) {
				if( prior > GetPlayerScorePrior(sorted[sei]) ) {
					sorted.Insert( sei, player );
					break;
				}
			}
			if( sei >= sorted.Count )
				sorted.Add( player );
		}
		
		return sorted;
	}
	
	/// <summary>
	/// Builds one line per ranked player. Finishers get an "N. " prefix, and unfinished players
	/// listed after any finisher are indented by three spaces. Once shown, an empty ranking still
	/// updates the panel with empty text.
	/// </summary>
	public virtual void UpdateRacingScoreInfo() {
		List<MultiplayerPlayer> sorted = GetPlayersSortedByPosition();
		
		if( sorted.Count == 0 && !showingRacingScore )
			return;
		
		string text = string.Empty;
		
		bool anyoneFinished = false;
		for( int i = 0; i < sorted.Count; i++ ) {
			MultiplayerPlayer player = sorted[i];
			
			if( text.Length > 0 )
				text += "\n";
			
			if( player.racingFinishPlaceLocal > 0 ) {
				anyoneFinished = true;
				text += player.racingFinishPlaceLocal + ". ";
			} else if( anyoneFinished )
				text += "   ";
			
			text += MultiplayerGame.GetNameWithClan(player);
		}
		
		showingRacingScore = true;
		Mission_UI.ShowRacingScore( true, Trl.Get(anyoneFinished ? "tNetRacingScoreTitleFinish" : "tNetRacingScoreTitleOngoning"), text );
	}
	
	/// <summary>
	/// Skips the local player and anyone flagged with lost ships or a result. Without selectLeading
	/// it returns the first match; with it, the highest-scoring one. The ret null test accepts the
	/// first candidate, even one with a -1 score. Returns null when nobody qualifies.
	/// </summary>
	public virtual MultiplayerPlayer GetOtherPlayerNotFinishedRacing( bool selectLeading ) {
		MultiplayerPlayer ret = null;
		int bestScore = -2;
		
		for( int i = 0; i < MultiplayerGame.instance.GetPlayers().Count; i++ ) {
			MultiplayerPlayer player = MultiplayerGame.instance.GetPlayers()[i];
			
			if( player == MultiplayerGame.instance.GetLocalPlayer() )
				continue;
			
			if( !MultiplayerGame.IsPlayerLostShipsVictoryDefeatOrDraw(player) ) {
				if( !selectLeading )
					return player;
				
				int score = GetPlayerScorePrior(player);
				if( ret == null || score > bestScore ) {
					ret = player;
					bestScore = score;
				}
			}
		}
		
		return ret;
	}
	
	public virtual void SwitchFinishedPlayerToObserver() {
		// Reports the local player as having lost ships, with the flag set to true, then removes
		// the ship.
		if( MultiplayerGame.instance )
			MultiplayerGame.instance.OnPlayerLostShips( MultiplayerGame.instance.LocalPlayerNum(), true );
		
		Ship ship = ShipControl.GetShip();
		if( ship ) {
			ship.RemovePlayerShip();
			ship.Remove();
		}
	}
	
	/// <summary>
	/// Returns true only when the local racer trails the leader by at least half a lap in
	/// checkpoint units (laps * checkpoint count + index), and the ship either faces away from its
	/// checkpoint target or faces toward it with sailState none. Example: with 8 checkpoints, a
	/// leader at 2*8+3 = 19 and the local racer at 1*8+6 = 14 differ by 5 ≥ 4, so the heading is
	/// checked.
	/// </summary>
	public virtual bool IsPlayerShipAvoidingRacing() {
		if( !MultiplayerGame.instance || !ShipControl.GetShip() )
			return false;
		
		if( MultiplayerGame.instance.IsLocalPlayerLostShipsVictoryDefeatOrDraw() )
			return false;
		
		if( nextRacingCheckpointIndex < 0 )
			return false;
		
		List<MultiplayerPlayer> leadingList = GetPlayersSortedByPosition();
		if( leadingList.Count == 0 )
			return false;
		
		// are we behind leading player by half of laps lenght or more? then we can't save our selves
		int leadingTime = leadingList[0].racingCheckpointLaps * racingData.checkpoints.Length + leadingList[0].racingCheckpointIndex;
		int playerTime = MultiplayerGame.instance.GetLocalPlayer().racingCheckpointLaps * racingData.checkpoints.Length + MultiplayerGame.instance.GetLocalPlayer().racingCheckpointIndex;
		if( leadingTime - playerTime < racingData.checkpoints.Length/2 )
			return false;
		
		Vector3 target = GetCurrentCheckpointDirectionTarget();
		
		target = (target - ShipControl.GetShip().gameObject.transform.position).normalized;
		
		// https://docs.unity3d.com/ScriptReference/Vector3.Dot.html returns -> 1 when vectors are aligned, 0 when vectors are perpendicular, -1 when vectors are opposite.
		float dotDir = Vector3.Dot(ShipControl.GetShip().gameObject.transform.forward,
				target);
		
		// A non-negative dot means the ship faces at or toward the target.
		if( dotDir >= 0 ) {
			return ShipControl.GetShip().sailState == eSailState.none;
		}
		
		return true;
	}
	
}
