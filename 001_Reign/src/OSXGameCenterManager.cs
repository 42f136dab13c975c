/*
 * Keeps Game Center state for macOS in static fields: the local player, loaded players,
 * leaderboards, friend ids and achievement progress. Callers must run init() once. It creates a
 * persistent GameObject, and that object's Awake registers the achievement ids listed in
 * OSXNativeSettings. Native callbacks receive a success flag and a delimited message string. They
 * parse the message into these collections and then raise the matching static event. When
 * UsePPForAchievements is set, achievement progress is also kept in PlayerPrefs, where it can only
 * rise.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OSXGameCenterManager : MonoBehaviour {
	public delegate void osxNativeCallback(bool result, string message);

	/// <summary>
	/// Each event starts as an empty delegate, so the callbacks can invoke it without checking for
	/// subscribers.
	/// </summary>
	public static Action<OSX_Result> OnAuthFinished =  delegate { };
	public static Action<OSX_UserInfoLoadResult> OnUserInfoLoaded =  delegate { };
	public static Action<OSX_Result> OnScoreSubmited  = delegate { } ;
	public static Action<OSX_PlayerScoreLoadedResult> OnPlayerScoreLoaded  =  delegate { } ;
	public static Action<OSX_Result> OnFriendsListLoaded =  delegate { };
	public static Action<OSX_Result> OnScoresListLoaded =  delegate { };
	public static Action<OSX_Result> OnAchievementsReset =  delegate { };
	public static Action<OSX_AcheivmentProgressResult> OnAchievementsProgress =  delegate { };
	
	/// <summary>
	/// Prefix joined to an achievement id to form its PlayerPrefs key, so each achievement has its
	/// own stored float.
	/// </summary>
	private const string ISN_GC_PP_KEY = "ISN_GameCenterManager";


	/// <summary>
	/// Guard read by init() so that repeat calls create no second GameObject.
	/// </summary>
	private static bool _IsInited = false;
	private static bool _IsPlayerAuthed = false;
	
	/// <summary>
	/// Stays null until onAuthenticateLocalPlayer succeeds; score callbacks read playerId from it.
	/// </summary>
	private static OSXGameCenterPlayerTemplate _player = null;
	private static Dictionary<string, OSXGameCenterPlayerTemplate>  _players = new Dictionary<string, OSXGameCenterPlayerTemplate>();
	
	/// <summary>
	/// Filled on demand by the two score callbacks, keyed by leaderboard id; GetLeaderBoard returns
	/// null for ids not seen yet.
	/// </summary>
	private static Dictionary<string, GCLeaderBoard> _leaderboards = new Dictionary<string, GCLeaderBoard>();
	private static List<string> _friendsList = new List<string>();
	private static List<AchievementTemplate> _achievements = new List<AchievementTemplate>();


	/// <summary>
	/// The component instance; the instance-method callbacks need it, and onScoreSubmitedEvent
	/// needs it to start coroutines.
	/// </summary>
	private static OSXGameCenterManager _instance = null;
	
	//--------------------------------------
	// INITIALIZE
	//--------------------------------------
	public static void init() {
		if(_IsInited) return;
		
		
		_IsInited = true;
		GameObject go =  new GameObject("OSXGameCenterManager");
		_instance = go.AddComponent<OSXGameCenterManager>();
		// Keeps the object, and with it the instance, across scene loads.
		DontDestroyOnLoad(go);
	}


	void Awake() {
		// Runs when init() attaches the component, so registered ids are in the list before any
		// progress update arrives.
		foreach(string achievemenId in OSXNativeSettings.Instance.RegistredAchievementsIds) {
			registerAchievement(achievemenId);
		}
	}


	public static void registerAchievement(string achievemenId) {

		bool IsAlreadyRegistred = false;
		// Linear scan by id, so registering the same id twice leaves a single entry with progress
		// 0.
		foreach(AchievementTemplate tpl in _achievements) {
			if(tpl.id.Equals(achievemenId)) {
				IsAlreadyRegistred = true;
			}
		}

		if(!IsAlreadyRegistred) {
			AchievementTemplate tpl = new AchievementTemplate();
			tpl.id = achievemenId;
			tpl.progress = 0;
			_achievements.Add(tpl);
		}		
	}


	//--------------------------------------
	// GET / SET
	//--------------------------------------

	public static OSXGameCenterManager Instance {
		get {
			return _instance;
		}
	}


	public static  List<AchievementTemplate> achievements {
		get {
			return _achievements;
		}
	}

	public static Dictionary<string, OSXGameCenterPlayerTemplate>  players {
		get {
			return _players;
		}
	}

	public static OSXGameCenterPlayerTemplate player {
		get {
			return _player;
		}
	}
	
	public static bool IsInited {
		get {
			return _IsInited;
		}
	}
	
	public static bool IsPlayerAuthed {
		get {
			return _IsPlayerAuthed;
		}
	}
	
	public static List<string> friendsList {
		get {
			return _friendsList;
		}
	}


	//managing achievements progress
	private static void ResetStoredProgress() {
		// Deletes keys only for ids currently in _achievements; values stored for ids never
		// registered remain in PlayerPrefs.
		foreach(AchievementTemplate tpl in _achievements) {
			PlayerPrefs.DeleteKey(ISN_GC_PP_KEY + tpl.id);
		}
	}
	
	private static float GetStoredAchievementProgress(string achievementId) {
		float val = 0f;
		// A missing key reads as 0, which also lets SaveAchievementProgress accept any positive
		// first value.
		if(PlayerPrefs.HasKey(ISN_GC_PP_KEY + achievementId)) {
			val = PlayerPrefs.GetFloat(ISN_GC_PP_KEY + achievementId);
		}		
		return val;
	}
	
	private static void SaveAchievementProgress(string achievementId, float progress) {
		float curentVal = GetStoredAchievementProgress(achievementId);
		// Keeps the highest value seen; with 50 stored, saving 30 leaves 50 while saving 80
		// overwrites it. Equal values are not rewritten.
		if(progress > curentVal) {			
			PlayerPrefs.SetFloat(ISN_GC_PP_KEY + achievementId, progress);
		}
	}
	

	/// <summary>
	/// Overwrites the in-memory progress of every entry with the same id, even with a lower value,
	/// and appends the template only if no entry matched.
	/// </summary>
	private void submitAchievement(AchievementTemplate tpl) {

		bool IsListed = false;
		foreach(AchievementTemplate temp in _achievements) {
			if(temp.id.Equals(tpl.id)) {
				IsListed = true;
				temp.progress = tpl.progress;
			}
		}

		if(OSXNativeSettings.Instance.UsePPForAchievements) {
			SaveAchievementProgress(tpl.id, tpl.progress);
		}
		
		
		if(!IsListed) {
			_achievements.Add(tpl);
		}
	}
	
	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------

	
	public static  void showLeaderBoard(string leaderBoradrId) {
		// Uses the ALL_TIME span.
		showLeaderBoard(leaderBoradrId, GCBoardTimeSpan.ALL_TIME);
	}
	
	public static void showLeaderBoard(string leaderBoradrId, GCBoardTimeSpan timeSpan) {
	}

	public static  void showLeaderBoards() {
	}


	public static  void reportScore(long score, string leaderBoradrId){
		Debug.Log("unity reportScore: " + leaderBoradrId);
	}
	public static  void reportScore(double score, string leaderBoradrId){
		Debug.Log("unity reportScore double: " + leaderBoradrId);
	}


	public static void RetrieveFriends() {
	}


	public static  void loadCurrentPlayerScore(string leaderBoradrId, GCBoardTimeSpan timeSpan = GCBoardTimeSpan.ALL_TIME, GCCollectionType collection = GCCollectionType.GLOBAL) {

		
	}

	/// <summary>
	/// Waits two seconds, then asks for the player's score again; onScoreSubmitedEvent starts it
	/// after a successful submit.
	/// </summary>
	private IEnumerator loadCurrentPlayerScoreLocal(string leaderBoradrId, GCBoardTimeSpan timeSpan = GCBoardTimeSpan.ALL_TIME, GCCollectionType collection = GCCollectionType.GLOBAL) {
		yield return new WaitForSeconds(2f);
		loadCurrentPlayerScore(leaderBoradrId,  timeSpan,  collection);
	}



	public static void loadScore(string leaderBoradrId, int from, int to, GCBoardTimeSpan timeSpan = GCBoardTimeSpan.ALL_TIME, GCCollectionType collection = GCCollectionType.GLOBAL) {
	}

	public static void issueLeaderboardChallenge(string leaderBoradrId, string message, string playerId) {		
	}

	public static void issueLeaderboardChallenge(string leaderBoradrId, string message, string[] playerIds) {
	}
	
	
	public static void issueLeaderboardChallenge(string leaderBoradrId, string message) {
	}


	public static void issueAchievementChallenge(string achievementId, string message, string playerId) {
	}

	public static void issueAchievementChallenge(string achievementId, string message, string[] playerIds) {	
	}
	
	
	public static void issueAchievementChallenge(string achievementId, string message) {
	}



	public static void showAchievements() {
	}
	
	
	public static void resetAchievements() {
		// Clears only the PlayerPrefs copy; the in-memory progress values in _achievements are
		// left as they are.
		if(OSXNativeSettings.Instance.UsePPForAchievements) {
			ResetStoredProgress();
		}
	}
	
	
	public static void submitAchievement(float percent, string achievementId) {
		submitAchievement(percent, achievementId, true);
	}

	public static void submitAchievementNoChache(float percent, string achievementId) {
	}



	public static void submitAchievement(float percent, string achievementId, bool isCompleteNotification) {
		// Offline submissions are queued through OSX_CacheManager, and the queue is sent after a
		// successful login. The PlayerPrefs save below runs whether or not the device is online.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			OSX_CacheManager.SaveAchievmentRequest(achievementId, percent);
		} 
		if(OSXNativeSettings.Instance.UsePPForAchievements) {
			SaveAchievementProgress(achievementId, percent);
		}
	}



	/// <summary>
	/// With PlayerPrefs enabled, returns the stored value, or 0 if none is stored. Otherwise
	/// returns the in-memory progress of the first entry with this id, or 0 if the id is not
	/// listed.
	/// </summary>
	public static  float getAchievementProgress(string id) {
		float val = 0f;	
		if(OSXNativeSettings.Instance.UsePPForAchievements) {
			val = GetStoredAchievementProgress(id);
		} else {
			foreach(AchievementTemplate cur in _achievements) {
				if(cur.id == id) {
					return cur.progress;
				}
			}
		}
		return val;
	}


	/// <summary>
	/// Returns null for a leaderboard that no score callback has loaded yet.
	/// </summary>
	public static  GCLeaderBoard GetLeaderBoard(string id) {
		if(_leaderboards.ContainsKey(id)) {
			return _leaderboards[id];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Returns null until onUserInfoLoaded has stored this player id.
	/// </summary>
	public static OSXGameCenterPlayerTemplate  GetPlayerById(string playerID) {
		if(_players.ContainsKey(playerID)) {
			return _players[playerID];
		} else {
			return null;
		}
	}



	//--------------------------------------
	// NATIVE CALLBACKS
	//--------------------------------------

	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]	
	private static void onAuthenticateLocalPlayer(bool result, string message) {		
		if(result) {
			// The message is split on ',' and its first three fields go to the player template in
			// order. A message with fewer than three fields cannot be read here.
			string[] dTpl = message.Split(","[0]);
			
			_player =  new OSXGameCenterPlayerTemplate(dTpl[0], dTpl[1], dTpl[2]);
			
			//if we haveChached Awards We need to send it to server
			
			OSX_CacheManager.SendAchievmentChashedRequests();
		} else {
			Debug.Log(message);
		}
		
		
		// Set on failure too, so a failed login clears an earlier authenticated state.
		_IsPlayerAuthed = result;
		OSX_Result rslt = new OSX_Result(result);
		OnAuthFinished(rslt);
		
	}
	
	
	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]
	private static void onUserInfoLoaded(bool result, string message) {
		if(result) {
			// The field order is id, avatar url, alias, name, so the name is read from index 3 and
			// the alias from index 2.
			string[] data = message.Split(","[0]);
			
			string id		= data[0];
			string name		= data[3];
			string alias	= data[2];
			
			string url = data[1];
			
			
			
			OSXGameCenterPlayerTemplate tpl =  new OSXGameCenterPlayerTemplate(id, name, alias);
			tpl.SetAvatar(url);
			
			// A later load for the same id replaces the stored template.
			if(_players.ContainsKey(id)) {
				_players[id] = tpl;
			} else {
				_players.Add(id, tpl);
			}
			
			
			// Assumes the local player is already authenticated, because _player is null before
			// that. When the loaded player is the local one, the fresher template replaces it.
			if(tpl.playerId == _player.playerId) {
				_player = tpl;
			}
		}
		
		
		// Fires on both success and failure and passes the raw message.
		OSX_UserInfoLoadResult r = new OSX_UserInfoLoadResult(message);
		OnUserInfoLoaded(r);
		
	}
	
	
	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]
	private static void onAchievementsLoaded(bool result, string message) {
		if(result) {
		
		}
	}
	
	/// <summary>
	/// An instance method rather than static, because it needs StartCoroutine on the component.
	/// </summary>
	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]
	private void onScoreSubmitedEvent(bool result, string message) {
		
		if(result) {


			string[] data = message.Split(","[0]);
			


			// Only the leaderboard id is read from the message; it selects which score to reload.
			string leaderBoardId = data[0];

			//we reloading Score

			
			//NOTE: there should be a short delay, just to allow game center some time to store score
			StartCoroutine(loadCurrentPlayerScoreLocal(leaderBoardId));
		
		}
		
		OSX_Result res =  new OSX_Result(result);
		OnScoreSubmited(res);
	}
	
	
	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]	
	private static void onLeaderBoardScore(bool result, string message) {
		
		if(result) {
			
			
			string[] data = message.Split(","[0]);
			
			// Message format is leaderboardId,category,score,timeSpan,collection, with the span
			// and collection sent as integer enum values.
			string leaderBoardId 				= data[0];
			string categoryName					= data[1];
			int score 							= Convert.ToInt32(data[2]);
			GCBoardTimeSpan requestedTimeSpan 	= (GCBoardTimeSpan) Convert.ToInt32(data[3]);
			GCCollectionType requestedCollection = (GCCollectionType) Convert.ToInt32(data[4]);
			
			
			GCLeaderBoard board;
			
			if(_leaderboards.ContainsKey(leaderBoardId)) {
				board = _leaderboards[leaderBoardId];
			} else {
				board = new GCLeaderBoard(leaderBoardId);
				_leaderboards.Add(leaderBoardId, board);
			}
			
			
			// The score is attributed to the local player, so this path needs an authenticated
			// player.
			GCScore gcScore = new GCScore(categoryName, score, requestedTimeSpan, requestedCollection, leaderBoardId, player.playerId);
			board.UpdateScore(gcScore);
			board.UpdateCurrentPlayerRank(score, requestedTimeSpan, requestedCollection);




			OSX_PlayerScoreLoadedResult res =  new OSX_PlayerScoreLoadedResult(gcScore);
			OnPlayerScoreLoaded(res);
			
		} else {
			// On failure, subscribers get a result built without a score.
			OSX_PlayerScoreLoadedResult res =  new OSX_PlayerScoreLoadedResult();
			OnPlayerScoreLoaded(res);
		}
	}
	

	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]
	private static void onFriendListLoaded(bool result, string message) {
		if(result) {
			// Friend ids are '|'-separated; a new list replaces the one loaded before.
			string[] friends = message.Split("|"[0]);
			_friendsList.Clear();
			for(int i =0; i < friends.Length; i++) {
				_friendsList.Add(friends[i]);
			}
			
			Debug.Log("Friends list loaded, total friends: " + _friendsList.Count);
		}

		OSX_Result rslt = new OSX_Result(result);
		OnFriendsListLoaded(rslt);
	}
	
	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]		
	private static void onLeaderBoardScoreListLoaded(bool result, string message) {
		if(result) {
			string[] data = message.Split(","[0]);
			
			//<leaderboardId>,<timeSpan>,<collection>,<playerId>,<category>,<score>,...
			
			string leaderBoardId 					= data[0];
			// The span and collection arrive as integers and are cast to the enums. They apply to
			// every score entry in the message.
			GCBoardTimeSpan requestedTimeSpan 		= (GCBoardTimeSpan) Convert.ToInt32(data[1]);
			GCCollectionType requestedCollection	= (GCCollectionType) Convert.ToInt32(data[2]);
			
			GCLeaderBoard board;
			
			if(_leaderboards.ContainsKey(leaderBoardId)) {
				board = _leaderboards[leaderBoardId];
			} else {
				board = new GCLeaderBoard(leaderBoardId);
				_leaderboards.Add(leaderBoardId, board);
			}
			
			//starting with 3 as previos ones are just informational 
			for(int i = 3; i < data.Length; i+=3) {
				
				// Each entry uses three fields: player id, category, score. With 9 fields, i takes
				// 3 and then 6. The number of fields after the first three must be a multiple of
				// three.
				string playerID = data[i];
				string catogory = data[i + 1];
				int score 		= Convert.ToInt32(data[i + 2]);
				
				GCScore gcScore = new GCScore(catogory, score, requestedTimeSpan, requestedCollection, leaderBoardId, playerID);
				board.UpdateScore(gcScore);
				
				// Rank is updated only for the local player's own entry; before authentication,
				// player is null and no rank is set.
				if(player != null) {
					if(player.playerId.Equals(playerID)) {
									board.UpdateCurrentPlayerRank(score, requestedTimeSpan, requestedCollection);
					}
				}
				
			}
			
		}

		OSX_Result rslt = new OSX_Result(result);
		OnScoresListLoaded(rslt);
	}

	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]		
	private static void onAchievementsReset(bool result, string message) {
		// Forwards only the success flag; PlayerPrefs are cleared separately by resetAchievements.
		OSX_Result rslt = new OSX_Result(result);
		OnAchievementsReset(rslt);
	}


	[AOT.MonoPInvokeCallback(typeof(osxNativeCallback))]
	private void onAchievementProgressChanged(bool result, string message) {
		
		if(result) {
			string[] data = message.Split(","[0]);
			
			AchievementTemplate tpl = new AchievementTemplate();
			tpl.id = data[0];
			// Parsed with the invariant culture, so "ach1,50.5" yields id ach1 and progress 50.5
			// whatever the device locale is.
			tpl.progress = Convert.ToSingle(data[1], System.Globalization.CultureInfo.InvariantCulture);


			OSX_AcheivmentProgressResult rslt = new OSX_AcheivmentProgressResult(tpl);
			// Updates the list, and PlayerPrefs if enabled, before subscribers are notified.
			submitAchievement(tpl);
			OnAchievementsProgress(rslt);
		}
	


	}



}
