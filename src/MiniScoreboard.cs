/*
 * Shows a three-row leaderboard. Online, it places the local player among the fetched scores and
 * trims the list to a window around them; offline, it shows one row with the local best distance.
 * RefreshBoard picks the path, FillOnlineBoard waits for loading before calling FillBoard(true),
 * and FillBoard writes rows through SetupPlayerInfo, moves the highlight to the player's row and
 * shows the climb marker when that row differs from the saved one. RefreshUpdate keeps refreshing
 * in the background, and mRunningLocal records that the last fill was offline so it can switch to
 * online data as soon as a connection appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class MiniScoreboard : MonoBehaviour 
{
    /// <summary>
    /// Shared 4-second delay; RefreshUpdate counts ten of these before each online refresh.
    /// </summary>
    private WaitForSeconds mWait = new WaitForSeconds(4);
    public List<LeaderboardEntry> Leaderboard;
    public RectTransform Highlight;
    public RectTransform ClimbMarker;
    public Sprite NoAvatar;
	public TextMeshProUGUI Title;
	public GameObject Loading;
	public GameObject Offline;
	
	private PlayController mPlay;
    private TextMeshProUGUI mClimbText;
    /// <summary>
    /// True after an offline fill and false after an online one; RefreshUpdate uses it to refresh
    /// at once when a connection appears.
    /// </summary>
    private bool mRunningLocal;

	

	private void Start () 
    {
		Offline.SetActive (false);
		Loading.SetActive (false);
		mClimbText = ClimbMarker.GetComponent<TextMeshProUGUI>();

        // mPlay is still null at this point, so this first call always takes the offline path and
        // shows local data.
        RefreshBoard();
        mPlay = SocialManager.Instance.Play();
        StartCoroutine(RefreshUpdate());
	}

    /// <summary>
    /// On the first activation OnEnable runs before Start, while mPlay is still null. Later
    /// activations reload scores and restart the refresh loop, because Unity stops an object's
    /// coroutines when it is deactivated.
    /// </summary>
    void OnEnable()
    {
        //stop it trying to update it if it's being setup - so check for null first
        if(mPlay != null)
        {
            if(mPlay.IsConnected())
            {
                mPlay.ReloadScoreData();
            }
            StartCoroutine(RefreshUpdate());
        }
    }

    /// <summary>
    /// Loops for the object's lifetime. After an offline fill it refreshes as soon as play is
    /// connected. Otherwise, while connected, it waits ten 4-second steps (40 s) before refreshing
    /// and then 4 s more, so online data refreshes about every 44 s and a disconnected board is
    /// only polled.
    /// </summary>
    IEnumerator RefreshUpdate()
    {
        while(true)
        {
            if(mRunningLocal && mPlay.IsConnected()){

                RefreshBoard();

            }else{

                if(mPlay.IsConnected())
                {
                    int loop = 10;
                    while(loop > 0)
                    {
                        yield return mWait;
                        --loop;
                    }
                    RefreshBoard();
                }
            }
            DebugConsole.L(this, "MinScore - Refresh");
            yield return mWait;
        }
    }

    /// <summary>
    /// Writes one entry into row pos and shows that row; a position past the configured rows is
    /// logged and skipped. Rank 7 becomes "#007" and a best height of 52 becomes "0052m"; without
    /// an avatar texture the NoAvatar sprite is used.
    /// </summary>
    private void SetupPlayerInfo(SocialManager.PlayerInfo p, int pos)
    {
        if(pos >= Leaderboard.Count)
        {
            DebugConsole.L(this, "Error - leaderboard request out of bounds!");
            return;
        }
        
        string rank = "#" + p.Rank.ToString("000");
        string score = p.BestHeight.ToString("0000m");
        string name = p.Name;
        if(p.Avatar != null)
        {
            Leaderboard[pos].Avatar.sprite = Sprite.Create(p.Avatar, new Rect(0,0, p.Avatar.width, p.Avatar.height), new Vector2(0.5f,0.5f));    
        }else{
            Leaderboard[pos].Avatar.sprite = NoAvatar;
        }
        Leaderboard[pos].Rank.text = rank;
        Leaderboard[pos].Name.text = name;
        Leaderboard[pos].Score.text = score;
        Leaderboard[pos].gameObject.SetActive(true);
    }

    /// <summary>
    /// Points the climb marker by its z rotation: 90 with green text for a rise, -90 with red text
    /// for a drop.
    /// </summary>
    private void ShowClimbMarker(bool up)
    {
        Vector3 pos = ClimbMarker.localEulerAngles;
        if(up)
        {   
            mClimbText.color = Color.green;
            pos.z = 90;
        }else{
            mClimbText.color = Color.red;
            pos.z = -90;
        }
        ClimbMarker.localEulerAngles = pos;
        ClimbMarker.gameObject.SetActive(true);
    }

    private void FillBoard(bool online)
    {   

        // Row index of the local player. It stays 0 offline, so the highlight sits on the first
        // row.
        int localPlayerLocation = 0;

        //First up set them all to inactive - all purpose
        for(int i = 0; i < Leaderboard.Count;i++)
        {
            Leaderboard[i].gameObject.SetActive(false);   
        }
        // Because every row is hidden first, rows not refilled below stay hidden when fewer
        // entries than rows remain; the climb marker reappears only when the row position changes.
        ClimbMarker.gameObject.SetActive(false);

        DebugConsole.L(this, "Starting fillboard call - leaderboard has this many entries " + Leaderboard.Count);
        if(!online)
        {
            DebugConsole.L(this, "Filling board with local data...");
            SocialManager.PlayerInfo localEntry = new SocialManager.PlayerInfo();
            localEntry.Rank = 1;
            localEntry.Name = LanguageManager.Get("S_YOU");

            localEntry.BestHeight = StatsManager.Instance.FromHighestArray(StatsManager.StatType.Distance);
            mRunningLocal = true;
            SetupPlayerInfo(localEntry, localPlayerLocation); 

        }else{

            DebugConsole.L(this, "Filling board with online data...");

            SocialManager.PlayerInfo entry = new SocialManager.PlayerInfo();
            SocialManager.PlayerInfo localPlayer = mPlay.GetLocalPlayer();
            List<UM_Score> newScores = mPlay.GetCurrentLeaderboardScores();
            List<SocialManager.PlayerInfo> scores = new List<SocialManager.PlayerInfo>();

            DebugConsole.L(this, "Found this many scores " + newScores.Count);

            // Drops the local player's fetched score so they are not listed twice once localPlayer
            // is added back; only the first match is removed.
            for(int i = 0; i < newScores.Count; i++)
            {
                if(newScores[i].Player.PlayerId == localPlayer.PlayerId)
                {
                    DebugConsole.L(this, "About to remove player at " + i);
                    newScores.RemoveAt(i);
                    break;
                }
            }
            DebugConsole.L(this, "Removed player now this many scores " + newScores.Count);

            //we need to add the local player - if there yet else they don't appear and in that case 
            //we need to set the icon up for it
            if(localPlayer.Rank == -1)
            {
                // An unranked player is given rank 999 and height 0, so they sort after the ranked
                // entries.
                localPlayer.Rank = 999;
                localPlayer.BestHeight = 0;
            }

            if(newScores.Count > 0)
            {
                for(int i = 0; i < newScores.Count; i ++)
                {
                    entry = new SocialManager.PlayerInfo();
                    entry.Name = newScores[i].Player.Name;
                    entry.Avatar = newScores[i].Player.SmallPhoto;
                    entry.Rank = newScores[i].Rank;
                    entry.BestHeight = newScores[i].LongScore;
                    scores.Add(entry);    
                }
            }
            
            
            DebugConsole.L(this, "Worked out the scores we need to show " + scores.Count);
            // The local player is appended to the fetched entries and the whole list is sorted by
            // ascending rank, so row order follows rank.
            scores.Add(localPlayer);
            scores.Sort(delegate(SocialManager.PlayerInfo x, SocialManager.PlayerInfo y)
            {
                return x.Rank.CompareTo(y.Rank);
            });

            //snip off the middle and bottom ones to make the LB always fit on the display with any space in it
            if(scores.Count > 3)
            {
                DebugConsole.L(this, "More than 3 entries... time to cut down...");
                // Index of the local player in the sorted list, used to choose which window of
                // three entries to keep.
                int idToMatch = -1;
                for(int i = 0; i < scores.Count;i ++)
                {
                    if(scores[i].PlayerId == localPlayer.PlayerId)
                    {
                        idToMatch = i;
                        DebugConsole.L(this, "Found player at id " + idToMatch);
                        break;    
                    }
                }

                if(idToMatch == -1)
                {
                    DebugConsole.L(this, "ERROR! no player found!!!!!!");
                }

                //always start with 3 and then add as it goes
                //keep the local player centred so we need to find it
                if(idToMatch == scores.Count - 1)
                {
                    // Player last: only the final three entries are kept. With 6 entries, indices
                    // 0 to 2 are removed.
                    DebugConsole.L(this, "Player is at the end so cutting 0-" + (scores.Count-3) + " of " + scores.Count);
                    //cut from 0
                    scores.RemoveRange(0, scores.Count - 3);
                }else if(idToMatch == 0)
                {
                    // Player first: only the first three entries are kept.
                    scores.RemoveRange(3, scores.Count - 3 );
                    DebugConsole.L(this, "Player is at the start so cutting 3-" + scores.Count + " of " + scores.Count);
                }else{
                    DebugConsole.L(this, "Player is in the middle so cutting 0-" + (idToMatch-1) + " of " + scores.Count);
                    DebugConsole.L(this, "and " + (idToMatch+1) + " to " + scores.Count);
                    // Player in the middle: removing idToMatch-1 entries puts the player at index
                    // 1, then anything past three is cut. With 6 entries and the player at 3, two
                    // are removed (the player moves to 1) and the 4 left are cut to 3.
                    scores.RemoveRange(0, (idToMatch-1));

                    if(scores.Count > 3)
                    {
                        scores.RemoveRange(3, scores.Count - 3);
                    }

                    
                }

            }

            // Fills the rows in sorted order and records which row holds the local player. entry
            // is reused for each row, since SetupPlayerInfo reads its values into the row's
            // components straight away.
            for(int i = 0; i < scores.Count; i++)
            {
                //find local player
                if(scores[i].PlayerId == localPlayer.PlayerId)
                {
                    localPlayerLocation = i;
                }
                entry.Name = scores[i].Name;
                entry.Rank = scores[i].Rank;
                entry.BestHeight = scores[i].BestHeight;
                entry.Avatar = scores[i].Avatar;

                SetupPlayerInfo(entry, i);
            }
            
            
            // The saved value is the player's previous row index (0 to 2), not their rank, so the
            // marker shows movement within the displayed window. A smaller index than before
            // counts as a climb; an equal one shows no marker.
            int oldLB = SaveLoadManager.Instance.LoadLeaderboardRank();

            if(localPlayerLocation < oldLB)
            {
                //up
                ShowClimbMarker(true);
            }else if(localPlayerLocation > oldLB)
            {
                //down
                ShowClimbMarker(false);
            }

            SaveLoadManager.Instance.SaveLeaderboardRank(localPlayerLocation);

            mRunningLocal = false;
        }
        
		// Aligns the highlight's y with the local player's row while keeping its x and z.
		Vector3 pos = Highlight.localPosition;
		pos.y = Leaderboard[localPlayerLocation].transform.localPosition.y;
		Highlight.localPosition = pos;
    }

	/// <summary>
	/// Public entry point. When connected, the online fill runs as a coroutine and the offline
	/// banner is hidden; otherwise the banner and the local title show and the board fills offline
	/// immediately.
	/// </summary>
	public void RefreshBoard()
	{
		if (mPlay != null && mPlay.IsConnected ()) 
        {
			StartCoroutine(FillOnlineBoard());
			Offline.SetActive (false);
		}else{
			Offline.SetActive (true);
			Title.text = LanguageManager.Get("S_L_LEADERBOARD");
			FillBoard(false);
		}
	}

	/// <summary>
	/// Shows the loading indicator and waits frame by frame while data is loading, for at most 5
	/// seconds of frame time. If the connection drops meanwhile, it falls back to the local fill.
	/// </summary>
	IEnumerator FillOnlineBoard ()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame ();
		float timeOut = 5;
		Loading.SetActive (true);
		while(timeOut > 0 && mPlay.IsConnected() && mPlay.IsLoadingData())
		{
			timeOut -= Time.deltaTime;
			yield return wait;
		}

		if (mPlay.IsConnected()) 
        {
            // The friends filter gets its own title key.
            if(mPlay.CurrentFilter() == UM_CollectionType.FRIENDS)
            {
                Title.text = LanguageManager.Get("S_F_LEADERBOARD");
            }else{
                Title.text = LanguageManager.Get("S_G_LEADERBOARD");
            }
            
			FillBoard (true);
		} else {
			FillBoard (false);
		}
		Loading.SetActive (false);
	}

	

	

}
