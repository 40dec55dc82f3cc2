/*
 * Checks the mini scoreboard, sharing, gift requests, debug screenshots and rewarded ads against
 * the game-service manager, which the tests connect, disconnect and seed with players and scores.
 * Row renders a board row as rank, name and score, or as a dash when the row is hidden. Reload
 * re-fetches score data and then redraws the board, so rows read after it reflect the latest
 * submissions.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The leaderboard, sharing and rewarded ads.</summary>
public class SocialTests : SceneTest
{
    UM_GameServiceManager Service { get { return UM_GameServiceManager.Instance; } }
    MiniScoreboard Board { get { return Game.Find("MiniScoreboard").GetComponent<MiniScoreboard>(); } }

    public SocialTests()
    {
        PastIntro();
    }

    string Row(int i)
    {
        LeaderboardEntry e = Board.Leaderboard[i];
        // A hidden row becomes "-", so a board with fewer than three entries shows dashes in its
        // remaining rows.
        return e.gameObject.activeSelf ? e.Rank.text + " " + e.Name.text + " " + e.Score.text : "-";
    }

    void Reload()
    {
        // Score data is reloaded first so that RefreshBoard draws the newly submitted scores.
        SocialManager.Instance.Play().ReloadScoreData();
        Board.RefreshBoard();
    }

    [Fact]
    public void TheOnlineBoardShowsThreeRowsAroundThePlayerWithHighlightAndClimbMarker()
    {
        Assert.Equal("Everyone", Text("BoardTitle"));
        // At start only the two rivals rank above the player, whose zero score shows as #999 in
        // the bottom row with the highlight on it.
        Assert.Equal(new[] { "#001 Blizzard 0320m", "#002 Frosty 0150m", "#999 Local Player 0000m" }, new[] { Row(0), Row(1), Row(2) });
        Assert.Equal(Board.Leaderboard[2].transform.localPosition.y, Board.Highlight.localPosition.y);
        // The climb marker sits at 270 degrees here, which reads as -90 after subtracting 360.
        Assert.Equal(-90, Board.ClimbMarker.localEulerAngles.z - 360, 1);
        Assert.Equal(Color.red, Game.Find("Climb").GetComponent<TextMeshProUGUI>().color);
        Assert.False(Shown("BoardOffline"));

        // After submitting 200 the order is 500, 400, 320, 300 and then the player fifth, so the
        // rows show one neighbour above and one below, with the highlight in the middle and the
        // marker at 90 degrees.
        foreach (int score in new[] { 500, 400, 300, 100, 50 }) Service.AddPlayer(PlayController.mLeaderboardHighest, "p" + score, "P" + score, score, false);
        Service.SubmitScore(PlayController.mLeaderboardHighest, 200);
        Reload();
        Assert.Equal(new[] { "#004 P300 0300m", "#005 Local Player 0200m", "#006 Frosty 0150m" }, new[] { Row(0), Row(1), Row(2) });
        Assert.Equal(Board.Leaderboard[1].transform.localPosition.y, Board.Highlight.localPosition.y);
        Assert.Equal(90, Board.ClimbMarker.localEulerAngles.z, 1);

        Service.SubmitScore(PlayController.mLeaderboardHighest, 900);
        Reload();
        // At 900 the player leads and fills the top row, followed by the next two.
        Assert.Equal(new[] { "#001 Local Player 0900m", "#002 P500 0500m", "#003 P400 0400m" }, new[] { Row(0), Row(1), Row(2) });
        Service.AddPlayer(PlayController.mLeaderboardHighest, "p2000", "P2000", 2000, false);
        // With one player at 2000 and seven at 1000, eight players are ahead of 900, which puts
        // the player at #9 in the bottom row.
        foreach (string id in new[] { "p500", "p400", "p300", "rival_blizzard", "rival_frosty", "p100", "p50" }) Service.AddPlayer(PlayController.mLeaderboardHighest, id, id, 1000, false);
        Reload();
        Assert.Equal("#009 Local Player 0900m", Row(2));
    }

    [Fact]
    public void TheBoardIsOfflineWithoutTheServiceAndTogglesFriendsWithItsTitle()
    {
        // Disconnecting switches the title to Your Best and shows only the local best, as a single
        // You row.
        Service.Disconnect();
        Board.RefreshBoard();
        Assert.True(Shown("BoardOffline"));
        Assert.Equal("Your Best", Text("BoardTitle"));
        Assert.Equal(new[] { "#001 You 0000m", "-", "-" }, new[] { Row(0), Row(1), Row(2) });

        Service.Connect();
        Game.Wait(0.1f);
        Game.Click("Friends");
        Assert.Equal("Friends", Text("BoardTitle"));
        // The friends board lists only Frosty plus the local player; clicking Friends again
        // returns to Everyone.
        Assert.Equal(new[] { "#001 Frosty 0150m", "#999 Local Player 0000m", "-" }, new[] { Row(0), Row(1), Row(2) });
        Game.Click("Friends");
        Assert.Equal("Everyone", Text("BoardTitle"));
    }

    [Fact]
    public void TheBoardRefreshesItselfOverTime()
    {
        Service.SubmitScore(PlayController.mLeaderboardHighest, 500);
        // The submitted 500 is not shown after 30 seconds but is after 46, so the automatic
        // refresh falls within that window.
        Game.Wait(30);
        Assert.Equal("#999 Local Player 0000m", Row(2));
        Game.Wait(16);
        Assert.Equal("#001 Local Player 0500m", Row(0));
    }

    [Fact]
    public void AScreenshotFromTheRunIsShownOnTheResultsAndSharedWatermarkedWithTheDistance()
    {
        ToGame();
        LaunchAndJump();
        // No screenshot exists right after the launch and jump; a 921 by 460 shot is taken within
        // 0.6 seconds, and the same texture appears on the results screen.
        Assert.False(ScreenshotManager.Instance.HaveScreenShotAlready());
        Game.Wait(0.6f);
        Texture2D shot = ScreenshotManager.Instance.LastScreenshot().Screenshot;
        Assert.Equal(921, shot.width);
        Assert.Equal(460, shot.height);
        UntilGameOver();
        Assert.Same(shot, Game.Find("ScreenshotImage").GetComponent<Image>().sprite.texture);

        Game.Click("Share");
        string distance = SocialManager.Instance.Play().LastScore.ToString("0000m");
        // The shared text uses LastScore formatted with "0000m", and the shared picture is 1024 by
        // 512.
        Assert.Equal(1, Logged("Sharing to Facebook: I just sledged " + distance + ". Can you go further? (1024x512 picture)"));
        Assert.Equal(1, Logged("Analytics event ShareOther"));

        Game.Click("Restart");
        Game.Wait(2);
        // Restarting clears the stored screenshot for the next run.
        Assert.False(ScreenshotManager.Instance.HaveScreenShotAlready());
    }

    [Fact]
    public void GiftRequestsGoToFriendsAndTheDebugScreenshotIsSavedAsAPng()
    {
        Game.Click("Gift");
        Assert.Equal(1, Logged("TYPE_WISH request \"Bet you can't sledge further than me!\" sent to 1 friends"));
        Assert.Equal(1, Logged("Analytics event FriendRequest"));

        Game.Click("Screenshot");
        Game.Click("Screenshot");
        string[] files = Directory.GetFiles(SaveDir, "*.png");
        // Two clicks give two separate files, and the first starts with the PNG signature bytes
        // 137, 80, 78, 71.
        Assert.Equal(2, files.Length);
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(files[0]).Take(4).ToArray());
    }

    [Fact]
    public void WatchingAnAdPaysTwentyFivePresentsWithThanksAndTheCashSound()
    {
        Assert.Contains("AdValue: +25", Game.ScreenLines());
        Game.Click("WatchAd");
        Assert.Equal(25, StatsManager.Instance.FromTotalsArray(StatsManager.StatType.Currency));
        Assert.True(Shown("Thanks"));
        Assert.True(Playing(FXType.Cash));
        Assert.Equal(1, Logged("Analytics event ShowIncentivized"));
        // Watching the ad leaves time at normal speed, and Thanks hides again after 2.1 seconds; a
        // second ad brings the total to 50.
        Assert.Equal(1, Time.timeScale);
        Game.Wait(2.1f);
        Assert.False(Shown("Thanks"));
        Game.Click("WatchAd");
        Assert.Equal(50, StatsManager.Instance.FromTotalsArray(StatsManager.StatType.Currency));
    }
}
