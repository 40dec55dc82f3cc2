/*
 * Tracks the run's distance from the start piece, moves two distance markers ahead of the player
 * and fills social avatars from the connected leaderboard, lowest entry first. Update drives both
 * each frame. GameOver ends the run. RestartLevel and ReturnToTitle both start a screen transition
 * and call Cleanup, which resets the other managers and this one's markers and leaderboard state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;
    public GameObject StartPiece;

    public List<GameObject> DistanceMarkers;
    public List<GeometryBuilder> GeometryHandlers;
    public List<PlayerAvatar> SocialAvatars;

    private List<TextMeshPro> mDistanceMarkersText = new List<TextMeshPro>();
    private List<UM_Score> mLeaderboard;
    private Player mPlayer;
    private PlayController mPlay;
    private float mStartDist;
    private float mCurrentDist;
    private bool mGameOver;
    private bool mInPlay;
    private int mLastMarkerIdx;

    /// <summary>
    /// -2 means not yet set from the leaderboard; -1 means every entry has been handed out.
    /// </summary>
    private int mLeaderBoardPos = -2;

    public float CurrentDistance
    {
        get
        {
            return mCurrentDist;
        }
    }

    public bool InPlay
    {
        get
        {
            return mInPlay;
        } 
        set
        {
            mInPlay = value;
        } 
    }

    void Awake()
    {
        Instance = this;
        mPlayer = Player.Instance;

        // Distance is measured from 20 units before the start piece.
        mStartDist = (StartPiece.transform.position.x - 20.0f);
        // setup markers
        for (int i = 0; i < DistanceMarkers.Count; ++i)
        {
            mDistanceMarkersText.Add(DistanceMarkers[i].GetComponentInChildren<TextMeshPro>());
        }

        // Social Avatars are off by default
        for (int i = 0; i < SocialAvatars.Count; ++i)
        {
            SocialAvatars[i].gameObject.SetActive(false);
        }

        InitDistanceMarkers();
        HideAllSocialMarkers();
    }

    void Start()
    {
        // Play Account Assistant
        mPlay = SocialManager.Instance.Play();
        if (mPlay && mPlay.IsConnected())
        {
            mLeaderboard = mPlay.GetCurrentLeaderboardScores();
        }
    }

    void Update()
    {
        // Clamped so that moving back past the start reads 0.
        mCurrentDist = Mathf.Clamp(mPlayer.Position().x - mStartDist, 0.0f, float.PositiveInfinity);
        
        // Handle distance marker creation
        UpdateDistanceMarkers();
        UpdateSocialAvatars();
    }

    /// <summary>
    /// Moves marker id to x, labels it v and gives it a random tilt of up to 7 degrees either way;
    /// pos is reused to hold the angles.
    /// </summary>
    private void PlaceMarker(int id, int v, float x)
    {
        Vector3 pos = DistanceMarkers[id].transform.position;
        pos.x = x;
        DistanceMarkers[id].transform.position = pos;
        mDistanceMarkersText[id].text = v.ToString();
        pos = DistanceMarkers[id].transform.eulerAngles;
        pos.z = Random.Range(-7.0f, 7.0f);
        DistanceMarkers[id].transform.eulerAngles = pos;
    }

    /// <summary>
    /// Marker i sits 20(i+1) units from the start and is labelled 20(i+1). With two markers that
    /// gives 20 and 40, so the next label due is 60, which is index 3, just past mLastMarkerIdx 2.
    /// </summary>
    private void InitDistanceMarkers()
    {
        Vector3 pos;
        for (int i = 0; i < DistanceMarkers.Count; ++i)
        {
            pos = DistanceMarkers[i].transform.position;
            pos.x = 20 + (i * 20) + mStartDist;
            PlaceMarker(i , (i+1) * 20, pos.x);
        }
        mLastMarkerIdx = 2;
    }

    private void UpdateDistanceMarkers()
    {
        // Integer index of the next 20-unit mark. At distance 40, (20+40)/20 is 3, which is odd,
        // so marker 0 jumps 20 past marker 1 and reads 60. The markers alternate, so at least two
        // are needed, and at most one moves per frame.
        int idx = (int)(20 + mCurrentDist) / 20;
        if (idx > mLastMarkerIdx)
        {
            if (idx % 2 != 0)
            {
                PlaceMarker(0, idx * 20, DistanceMarkers[1].transform.position.x + 20.0f);
            }
            else
            {
                PlaceMarker(1, idx * 20, DistanceMarkers[0].transform.position.x + 20.0f);
            }
            ++mLastMarkerIdx;
        }
    }

    /// <summary>
    /// Works only during play with a connected account; while the board is still null it is
    /// requested again every frame.
    /// </summary>
    private void UpdateSocialAvatars()
    {
        // if connected & and the leaderboard has loaded, set up the avatars
        if (InPlay && mPlay != null && mPlay.IsConnected())
        {
            if (mLeaderboard != null)
            {
                int leaderboardCount = mLeaderboard.Count;
                if (leaderboardCount == 0)
                {
                    return;
                }

                // The first time a non-empty board is seen, start from its last entry and walk
                // toward index 0.
                if (mLeaderBoardPos == -2)
                {
                    mLeaderBoardPos = leaderboardCount - 1;
                }

                // Any inactive avatar takes the next entry. For example, with five scores and two
                // avatars, entries 4 and 3 go first, and entry 2 waits until an avatar is inactive
                // again.
                for (int i = 0; i < SocialAvatars.Count; ++i)
                {
                    if (!SocialAvatars[i].gameObject.activeInHierarchy
                        && mLeaderBoardPos > -1
                        && mLeaderBoardPos < mLeaderboard.Count)
                    {
                        SocialAvatars[i].SetupAvatar(mLeaderboard[mLeaderBoardPos]);
                        SocialAvatars[i].gameObject.SetActive(true);
                        --mLeaderBoardPos;
                    }
                }
            }
            else
            {
                // leaderboard not loaded yet, request it
                mLeaderboard = mPlay.GetCurrentLeaderboardScores();
            }
        }
    }

    private void HideAllSocialMarkers()
    {
        for (int i = 0; i < SocialAvatars.Count; ++i)
        {
            SocialAvatars[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Other managers reset first, then the geometry is rebuilt and the results hidden, then this
    /// manager's distance, sentinel, markers and avatars reset. The leaderboard is fetched again so
    /// the next run starts from its last entry.
    /// </summary>
    private void Cleanup()
    {
        Sledge.Instance.Reset();
        mPlayer.Reset();
        BoostHandler.Instance.Reset();
        ScreenshotManager.Instance.Reset();
        DynamicsManager.Instance.Reset();
        IntroDinoHandler.Instance.Reset();

        for (int i = 0; i < GeometryHandlers.Count; ++i)
        {
            GeometryHandlers[i].StartNewSession();
        }

        MessagingManager.Instance.ShowResults(false);

        // reset distance markers
        mCurrentDist = 0.0f;
        mLeaderBoardPos = -2;

        mGameOver = false;

        InitDistanceMarkers();
        HideAllSocialMarkers();

        // reset leaderboard scores and update social showcase
        if (mPlay != null && mPlay.IsConnected())
        {
            mLeaderboard = mPlay.GetCurrentLeaderboardScores();
        }
    }

    private IEnumerator BringBackMusic()
    {
        yield return new WaitForSeconds(4.0f);
        MusicManager.Instance.MuteMusic(false);
    }

    /// <summary>
    /// Switches to the title track muted and restores the music four seconds later through
    /// BringBackMusic. It then plays the end sting, shows the results and leaves play. The Play10
    /// achievement gains 10 progress on each game over until it is complete.
    /// </summary>
    public void GameOver()
    {
        MusicManager.Instance.SetTrack(MusicManager.Track.Title);
        MusicManager.Instance.MuteMusic(true);
        StartCoroutine(BringBackMusic());
        SFXManager.Instance.Play(FXType.EndGameSting, 1.0f, 1.0f, Camera.main.gameObject);
        mGameOver = true;

        MessagingManager.Instance.ShowResults(true);
        mInPlay = false;

        if (mPlay != null && mPlay.IsConnected() && !mPlay.AchievementComplete(PlayController.Achievements.Play10))
        {
            mPlay.AchievementUpdateProgress(PlayController.Achievements.Play10, 10.0f);
        }
    }

    public void RestartLevel()
    {
        ScreenManager.Instance.DoTransition(false);
        Cleanup();
    }

    public void ReturnToTitle()
    {
        ScreenManager.Instance.DoTransition(true);
        Cleanup();
    }

    public bool IsGameOver()
    {
        return mGameOver;
    }
}
