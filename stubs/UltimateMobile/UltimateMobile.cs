// Stand-in for the Ultimate Mobile game services (sign-in, leaderboards, achievements, sharing and
// gift requests). Sign-in succeeds at once for a local player; the leaderboard ranks the scores
// submitted and the players the host adds; achievements keep their progress; what the service
// would show or send is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }
public enum UM_TimeSpan { ALL_TIME, WEEK, TODAY }
public enum UM_CollectionType { GLOBAL, FRIENDS }
public enum GPGameRequestType { TYPE_GIFT, TYPE_WISH }

public class UM_Result
{
    public bool IsSucceeded = true;
}

public class UM_LeaderboardResult : UM_Result { }

public class UM_PlayerTemplate
{
    public string PlayerId;
    public string Name;
    public Texture2D SmallPhoto;
}

public class UM_Score
{
    public UM_PlayerTemplate Player;
    public long LongScore;
    public int Rank;

    public string PlayerId { get { return Player.PlayerId; } }
}

public class UM_Leaderboard
{
    internal readonly Dictionary<string, long> mBest = new Dictionary<string, long>();

    /// <summary>Scores ranked from 1 by score: every player's (GLOBAL) or the local player's and friends' (FRIENDS).</summary>
    public List<UM_Score> GetScoresList(UM_TimeSpan span, UM_CollectionType collection)
    {
        // The span argument is ignored here, so all-time, weekly and daily lists are the same,
        // unlike the real service, whose lists follow the time span.
        UM_GameServiceManager service = UM_GameServiceManager.Instance;
        List<UM_Score> scores = mBest
            .Where(p => collection == UM_CollectionType.GLOBAL || p.Key == service.Player.PlayerId || service.FriendsList.Contains(p.Key))
            .OrderByDescending(p => p.Value)
            .Select(p => new UM_Score { Player = service.GetPlayer(p.Key), LongScore = p.Value })
            .ToList();
        for (int i = 0; i < scores.Count; i++) scores[i].Rank = i + 1;
        return scores;
    }

    /// <summary>Null for an unknown player; the signed-in player with no score gets rank -1 and score 0.</summary>
    public UM_Score GetScoreByPlayerId(string playerId, UM_TimeSpan span, UM_CollectionType collection)
    {
        UM_Score score = GetScoresList(span, collection).FirstOrDefault(s => s.PlayerId == playerId);
        UM_GameServiceManager service = UM_GameServiceManager.Instance;
        if (score == null && service.Player != null && playerId == service.Player.PlayerId)
            score = new UM_Score { Player = service.Player, Rank = -1, LongScore = 0 };
        return score;
    }
}

public class UM_GameServiceManager
{
    static UM_GameServiceManager sInstance;

    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;
    public static event Action<UM_Result> ActionFriendsListLoaded;
    public static event Action<UM_LeaderboardResult> ActionScoresListLoaded;

    readonly Dictionary<string, UM_PlayerTemplate> mPlayers = new Dictionary<string, UM_PlayerTemplate>();
    readonly Dictionary<string, UM_Leaderboard> mBoards = new Dictionary<string, UM_Leaderboard>();
    readonly Dictionary<string, float> mAchievements = new Dictionary<string, float>();

    public UM_ConnectionState ConnectionSate = UM_ConnectionState.DISCONNECTED;
    public UM_PlayerTemplate Player;
    public List<string> FriendsList = new List<string>();

    public static UM_GameServiceManager Instance
    {
        get
        {
            if (sInstance == null) sInstance = new UM_GameServiceManager();
            return sInstance;
        }
    }

    /// <summary>Stand-in only: a new service with no players, scores or listeners.</summary>
    public static void ResetStandIn()
    {
        sInstance = null;
        OnPlayerConnected = null;
        OnPlayerDisconnected = null;
        ActionFriendsListLoaded = null;
        ActionScoresListLoaded = null;
    }

    /// <summary>Stand-in only: another player with a best score on a board, a friend of the local player or not.</summary>
    public void AddPlayer(string leaderboardId, string playerId, string name, long score, bool friend)
    {
        mPlayers[playerId] = new UM_PlayerTemplate { PlayerId = playerId, Name = name };
        GetLeaderboard(leaderboardId).mBest[playerId] = score;
        if (friend && !FriendsList.Contains(playerId)) FriendsList.Add(playerId);
    }

    public bool IsConnected { get { return ConnectionSate == UM_ConnectionState.CONNECTED; } }

    /// <summary>Signs in the local player at once, then loads the friends list.</summary>
    public void Connect()
    {
        // Sign-in here finishes at once with a fixed local player and raises both events before
        // returning; the real service signs in through the platform and answers later.
        if (IsConnected) return;
        Player = new UM_PlayerTemplate { PlayerId = "local_player", Name = "Local Player" };
        mPlayers[Player.PlayerId] = Player;
        ConnectionSate = UM_ConnectionState.CONNECTED;
        Debug.Log("Game services: signed in as " + Player.Name);
        if (OnPlayerConnected != null) OnPlayerConnected();
        if (ActionFriendsListLoaded != null) ActionFriendsListLoaded(new UM_Result());
    }

    public void Disconnect()
    {
        ConnectionSate = UM_ConnectionState.DISCONNECTED;
        if (OnPlayerDisconnected != null) OnPlayerDisconnected();
    }

    public UM_PlayerTemplate GetPlayer(string playerId)
    {
        UM_PlayerTemplate p;
        return mPlayers.TryGetValue(playerId, out p) ? p : null;
    }

    public UM_Leaderboard GetLeaderboard(string leaderboardId)
    {
        UM_Leaderboard board;
        if (!mBoards.TryGetValue(leaderboardId, out board))
        {
            board = new UM_Leaderboard();
            mBoards[leaderboardId] = board;
        }
        return board;
    }

    public void LoadPlayerCenteredScores(string leaderboardId, int maxResults, UM_TimeSpan span, UM_CollectionType collection)
    {
        // maxResults, span and collection are ignored here, and the loaded event fires before the
        // call returns.
        GetLeaderboard(leaderboardId);
        if (ActionScoresListLoaded != null) ActionScoresListLoaded(new UM_LeaderboardResult());
    }

    /// <summary>Keeps the local player's best.</summary>
    public void SubmitScore(string leaderboardId, long score)
    {
        if (!IsConnected) return;
        UM_Leaderboard board = GetLeaderboard(leaderboardId);
        long best;
        if (!board.mBest.TryGetValue(Player.PlayerId, out best) || score > best) board.mBest[Player.PlayerId] = score;
        Debug.Log("Game services: score " + score + " submitted to " + leaderboardId);
    }

    public float GetAchievementProgress(string achievementId)
    {
        float progress;
        return mAchievements.TryGetValue(achievementId, out progress) ? progress : 0;
    }

    /// <summary>Keeps the progress given, at most 100.</summary>
    public void IncrementAchievement(string achievementId, float percentage)
    {
        mAchievements[achievementId] = Math.Min(100f, percentage);
        Debug.Log("Game services: achievement " + achievementId + " at " + mAchievements[achievementId]);
    }

    /// <summary>
    /// These only log; no leaderboard or achievements screen opens as it would on a device.
    /// </summary>
    public void ShowLeaderBoardUI(string leaderboardId) { Debug.Log("Game services: showing leaderboard " + leaderboardId); }
    public void ShowAchievementsUI() { Debug.Log("Game services: showing achievements"); }
}

public static class UM_ShareUtility
{
    /// <summary>
    /// Only logs the text and picture size; nothing is posted.
    /// </summary>
    public static void FacebookShare(string text, Texture2D image)
    {
        string picture = image != null ? image.width + "x" + image.height + " picture" : "no picture";
        Debug.Log("Sharing to Facebook: " + text + " (" + picture + ")");
    }
}

public class SA_Singleton<T> where T : new()
{
    static T sInstance;

    public static T Instance
    {
        get
        {
            if (sInstance == null) sInstance = new T();
            return sInstance;
        }
    }
}

public class GooglePlayManager
{
    /// <summary>
    /// Only logs the friend count; no request is sent, and the other arguments are unused.
    /// </summary>
    public void SendGiftRequest(GPGameRequestType type, int requestLifetimeDays, Texture2D icon, string description, string playload)
    {
        List<string> friends = UM_GameServiceManager.Instance.FriendsList;
        Debug.Log("Game services: " + type + " request \"" + description + "\" sent to " + friends.Count + " friends");
    }
}
