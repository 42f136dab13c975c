// Stand-in for the Game Center plugin's types (macOS; the plugin and Apple's Game Center are not
// available here) that OSXGameCenterManager uses: result and record classes, the leaderboard, the
// plugin's settings and its cache of achievement requests made offline. The native side is
// absent, so nothing calls the manager's sign-in or result callbacks and no sign-in completes;
// these types only hold and pass on what they are given.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AchievementTemplate
{
    public string id = string.Empty;
    public float progress = 0f;
}

/// <summary>The period a leaderboard score counts in (Game Center's time scope numbers).</summary>
public enum GCBoardTimeSpan
{
    TODAY = 0,
    WEEK = 1,
    ALL_TIME = 2
}

/// <summary>Whose scores a leaderboard lists (Game Center's player scope numbers).</summary>
public enum GCCollectionType
{
    GLOBAL = 0,
    FRIENDS = 1
}

public class GCScore
{
    public string category;
    public int score;
    public GCBoardTimeSpan timeSpan;
    public GCCollectionType collection;
    public string leaderboardId;
    public string playerId;

    public GCScore(string category, int score, GCBoardTimeSpan timeSpan, GCCollectionType collection, string leaderboardId, string playerId)
    {
        this.category = category;
        this.score = score;
        this.timeSpan = timeSpan;
        this.collection = collection;
        this.leaderboardId = leaderboardId;
        this.playerId = playerId;
    }
}

/// <summary>
/// One leaderboard: the latest score of each player per time span and collection, and the value
/// given for the signed-in player per time span and collection ("timeSpan/collection").
/// </summary>
public class GCLeaderBoard
{
    public string id;
    public List<GCScore> scores = new List<GCScore>();
    public Dictionary<string, int> currentPlayerRanks = new Dictionary<string, int>();

    public GCLeaderBoard(string id)
    {
        this.id = id;
    }

    /// <summary>Replaces the score of the same player, time span and collection, or adds it.</summary>
    public void UpdateScore(GCScore score)
    {
        for (int i = 0; i < scores.Count; i++)
        {
            if (scores[i].playerId == score.playerId && scores[i].timeSpan == score.timeSpan && scores[i].collection == score.collection)
            {
                scores[i] = score;
                return;
            }
        }
        scores.Add(score);
    }

    public void UpdateCurrentPlayerRank(int rank, GCBoardTimeSpan timeSpan, GCCollectionType collection)
    {
        currentPlayerRanks[timeSpan + "/" + collection] = rank;
    }
}

public class OSXGameCenterPlayerTemplate
{
    public string playerId;
    public string name;
    public string alias;
    /// <summary>The avatar's address as Game Center gave it; the picture is not downloaded here.</summary>
    public string avatarUrl = string.Empty;

    public OSXGameCenterPlayerTemplate(string playerId, string name, string alias)
    {
        this.playerId = playerId;
        this.name = name;
        this.alias = alias;
    }

    public void SetAvatar(string url)
    {
        avatarUrl = url;
    }
}

public class OSX_Result
{
    public bool IsSucceeded;

    public OSX_Result(bool result)
    {
        IsSucceeded = result;
    }
}

/// <summary>The answer to a player-info request: its raw message (the player's data, or the error).</summary>
public class OSX_UserInfoLoadResult
{
    public string message;

    public OSX_UserInfoLoadResult(string message)
    {
        this.message = message;
    }
}

public class OSX_PlayerScoreLoadedResult : OSX_Result
{
    public GCScore loadedScore;

    /// <summary>A failed score load.</summary>
    public OSX_PlayerScoreLoadedResult() : base(false)
    {
    }

    public OSX_PlayerScoreLoadedResult(GCScore score) : base(true)
    {
        loadedScore = score;
    }
}

public class OSX_AcheivmentProgressResult : OSX_Result
{
    public AchievementTemplate info;

    public OSX_AcheivmentProgressResult(AchievementTemplate info) : base(true)
    {
        this.info = info;
    }
}

/// <summary>
/// The plugin's settings (set by the game or a test): the achievements to register at start, and
/// whether achievement progress is also kept in PlayerPrefs.
/// </summary>
public class OSXNativeSettings
{
    static OSXNativeSettings instance;

    public List<string> RegistredAchievementsIds = new List<string>();
    public bool UsePPForAchievements = false;

    public static OSXNativeSettings Instance
    {
        get
        {
            if (instance == null)
                instance = new OSXNativeSettings();
            return instance;
        }
    }
}

/// <summary>
/// Achievement requests made while offline, kept in PlayerPrefs (CacheKey, "id:percent|...") until
/// the next sign-in sends them.
/// </summary>
public static class OSX_CacheManager
{
    const string CacheKey = "OSX_CacheManager_AchievementRequests";

    public static void SaveAchievmentRequest(string achievementId, float percent)
    {
        string cached = PlayerPrefs.GetString(CacheKey, string.Empty);
        string request = achievementId + ":" + percent.ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString(CacheKey, cached.Length == 0 ? request : cached + "|" + request);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Hands every cached request to the native side and empties the cache. The native side is
    /// absent here, so each request is only logged.
    /// </summary>
    public static void SendAchievmentChashedRequests()
    {
        string cached = PlayerPrefs.GetString(CacheKey, string.Empty);
        if (cached.Length == 0)
            return;
        foreach (string request in cached.Split('|'))
        {
            int sep = request.LastIndexOf(':');
            Debug.Log("Game Center (no native side): achievement " + request.Substring(0, sep) + " at " + request.Substring(sep + 1) + "%");
        }
        PlayerPrefs.DeleteKey(CacheKey);
        PlayerPrefs.Save();
    }
}
