/*
 * Wraps a game-service manager for connection, one leaderboard and a fixed set of achievements.
 * Awake subscribes to the manager's connection and load events. A connection triggers LoadData,
 * which requests ten player-centred scores, and OnScoreListLoaded then caches the leaderboard read
 * by GetPlayerInfo, GetLocalPlayer and GetCurrentLeaderboardScores. mPlayerConnected gates showing
 * UI and submitting scores, and mLoadingData stays true from a request until its score list
 * arrives. Achievements are addressed by enum and turned into string ids by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayController : MonoBehaviour
{
    private UM_GameServiceManager mManager;
    /// <summary>
    /// Assigned only in OnScoreListLoaded, so its readers need a completed score load first.
    /// </summary>
    private UM_Leaderboard mLoadedLBClimb;
    public static string mLeaderboardHighest = "leaderboard_furthest_fling";
    private float mLastScore = 0;

    /// <summary>
    /// Starts as global; ToggleSocialFilter flips it, and every score request and lookup passes it
    /// along.
    /// </summary>
    private UM_CollectionType mBoardFilter = UM_CollectionType.GLOBAL;

    private bool mPlayerConnected;
    private bool mLoadingData;

    /// <summary>
    /// Indexed by the Achievements enum, so both must keep the same order: Upgrade maps to the
    /// first id and AllHats to the seventh.
    /// </summary>
    private static string[] mAchivements = {
        "achievement_purchase_an_upgrade",
        "achievement_purchase_a_hat",
        "achievement_broken_bones",
        "achievement_long_distance",
        "achievement_spot_on",
        "achievement_unstoppable",
        "achievement_happy_shopper",
    };

    public enum Achievements
    {
        Upgrade,
        Hat,
        Play10,
        Distance1000,
        MaxPower,
        FullUpgrade,
        AllHats,
        /// <summary>
        /// Equals the id count, 7, and so is not a valid index into the id array.
        /// </summary>
        Max,
    };

    public float LastScore
    {
        get { return mLastScore; }
    }

    void Awake()
    {
        DebugConsole.L(this, "Setting up callbacks for Play services");
        mManager = UM_GameServiceManager.Instance;
        UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
        UM_GameServiceManager.ActionFriendsListLoaded += OnFriendsListLoaded;
        UM_GameServiceManager.ActionScoresListLoaded += OnScoreListLoaded;

        mLoadingData = false;
        // Covers a connection that was already made before these handlers were attached.
        if (mManager.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            OnPlayerConnected();
        }
    }

    private void OnPlayerConnected()
    {
        if (UM_GameServiceManager.Instance.IsConnected)
        {
            DebugConsole.L(this, "Player Connected Successfully");
            mPlayerConnected = true;
            LoadData();
        }
    }

    private void OnPlayerDisconnected()
    {
        DebugConsole.L(this, "Player disconnected");
        // While disconnected, show calls request a connection instead and score submissions are
        // skipped.
        mPlayerConnected = false;
    }

    private void OnFriendsListLoaded(UM_Result res)
    {
        if (res.IsSucceeded)
        {
            int friendlen = mManager.FriendsList.Count;
            DebugConsole.L(this, "user has " + friendlen + " friends");

            for (int i = 0; i < friendlen; i++)
            {
                DebugConsole.L(this, "Friend " + i + " " + mManager.GetPlayer(mManager.FriendsList[i]).Name);
            }

            DebugConsole.L(this, "Calling load on leaderboard...");
        }
        else
        {
            DebugConsole.L(this, "ERROR: Friends load failed");
        }
    }

    private void OnScoreListLoaded(UM_LeaderboardResult res)
    {
        DebugConsole.L(this, "Finished loading scores");
        // Caches the leaderboard object that the player and score getters read, then clears the
        // loading flag below.
        mLoadedLBClimb = mManager.GetLeaderboard(mLeaderboardHighest);
        foreach (UM_Score score in mLoadedLBClimb.GetScoresList(UM_TimeSpan.ALL_TIME, mBoardFilter))
        {
            DebugConsole.L(this, "Found " + score.Player.Name + " " + score.LongScore);
        }
        mLoadingData = false;
    }

    private void LoadData()
    {
        mLoadingData = true;
        // Requests ten all-time scores around the player, filtered by the current global or
        // friends setting.
        mManager.LoadPlayerCenteredScores(mLeaderboardHighest, 10, UM_TimeSpan.ALL_TIME, mBoardFilter);
    }

    IEnumerator Connect()
    {
        DebugConsole.L(this, "Connect request sent to play services");
        mManager.Connect();

        yield return null;
    }

    public void Initialise()
    {
        StartCoroutine(Connect());
    }

    public void ShowLeaderboards()
    {
        // When not connected, these calls start a connection instead of opening UI, so the user
        // must call again once connected.
        if (mPlayerConnected)
        {
            DebugConsole.L(this, "Calling show leaderboard");
            mManager.ShowLeaderBoardUI(mLeaderboardHighest);
        }
        else
        {
            DebugConsole.L(this, "Calling connect!");
            mManager.Connect();
        }
    }

    public void ShowAchievements()
    {
        if (mPlayerConnected)
        {
            DebugConsole.L(this, "Calling show achievement");
            mManager.ShowAchievementsUI();
        }
        else
        {
            mManager.Connect();
        }
    }

    public void RegisterScores(int height, int gems)
    {
        // LastScore is kept even when offline; only the submission needs a connection.
        mLastScore = height;
        if (mPlayerConnected)
        {
            DebugConsole.L(this, "Registering leaderboard scores...");
            mManager.SubmitScore(mLeaderboardHighest, height);
        }
    }

    public SocialManager.PlayerInfo GetPlayerInfo(int id)
    {
        // An id past the end of the friends list returns an empty PlayerInfo instead of indexing
        // the list.
        if (id >= mManager.FriendsList.Count)
        {
            DebugConsole.L(this, "ERROR! Player id ("+id+") outside bounds!");
            return new SocialManager.PlayerInfo();
        }

        DebugConsole.L(this, "Trying to retrieve player info for "+id);

        SocialManager.PlayerInfo info = new SocialManager.PlayerInfo();

        UM_PlayerTemplate player = mManager.GetPlayer(mManager.FriendsList[id]);

        info.Name = player.Name;
        info.Avatar = player.SmallPhoto;

        var score = mLoadedLBClimb.GetScoreByPlayerId(player.PlayerId, UM_TimeSpan.ALL_TIME, mBoardFilter);
        // BestHeight keeps its default when this player has no score in the cached board.
        if (score == null)
            DebugConsole.L(this, "O LORDY LORT score fail....");
        else
            info.BestHeight = score.LongScore;

        return info;
    }

    public SocialManager.PlayerInfo GetLocalPlayer()
    {
        if (UM_GameServiceManager.Instance == null || UM_GameServiceManager.Instance.Player == null)
        {
            DebugConsole.L(this, "ERROR! Local player is null!");
            return new SocialManager.PlayerInfo();
        }

        UM_PlayerTemplate player = UM_GameServiceManager.Instance.Player;

        SocialManager.PlayerInfo info = new SocialManager.PlayerInfo();
        info.Name = player.Name;
        info.Avatar = player.SmallPhoto;

        var score = mLoadedLBClimb.GetScoreByPlayerId(player.PlayerId, UM_TimeSpan.ALL_TIME, mBoardFilter);
        if (score == null)
            DebugConsole.L(this, "O LORDY LORD score fail....");
        else
        {
            info.Rank = score.Rank;
            info.BestHeight = score.LongScore;
        }

        // PlayerId is filled even when the score lookup fails, unlike Rank and BestHeight.
        info.PlayerId = player.PlayerId;

        return info;
    }

    public List<UM_Score> GetCurrentLeaderboardScores()
    {
        // Reads from the cached board, so the filter in use is the one from the last completed
        // load; the sort orders ranks 3, 1, 2 as 1, 2, 3.
        List<UM_Score> scores = mLoadedLBClimb.GetScoresList(UM_TimeSpan.ALL_TIME, mBoardFilter);

        //Sort our results so they are in the correct order from 1 - n players
        scores.Sort((UM_Score x, UM_Score y) => { return x.Rank.CompareTo(y.Rank); });

        return scores;
    }

    public int GetFriendsCount()
    {
        return mManager.FriendsList.Count;
    }

    public void ToggleSocialFilter()
    {
        if (mBoardFilter == UM_CollectionType.FRIENDS)
        {
            mBoardFilter = UM_CollectionType.GLOBAL;
        }
        else
        {
            mBoardFilter = UM_CollectionType.FRIENDS;
        }

        // Requests new scores so the cached board is replaced under the new filter when they
        // arrive.
        LoadData();
    }

    public bool IsConnected()
    {
        return mPlayerConnected;
    }

    public bool IsLoadingData()
    {
        return mLoadingData;
    }

    public UM_CollectionType CurrentFilter()
    {
        return mBoardFilter;
    }

    public void ReloadScoreData()
    {
        LoadData();
    }

    public bool AchievementComplete(Achievements a)
    {
       // Counts as complete only when progress is exactly 100.
       return (UM_GameServiceManager.Instance.GetAchievementProgress(mAchivements[(int)a]) == 100.0f);
    }

    public float AchievementProgress(Achievements a)
    {
        return UM_GameServiceManager.Instance.GetAchievementProgress(mAchivements[(int)a]);
    }

    public void AchievementUpdateProgress(Achievements a, float amt)
    {
        // Sends current progress plus amt as the new value, so progress 40 with amt 10 sends 50.
        float newprog = AchievementProgress(a) + amt;
        UM_GameServiceManager.Instance.IncrementAchievement(mAchivements[(int)a], newprog);
    }
}
