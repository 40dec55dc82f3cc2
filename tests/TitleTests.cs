/*
 * Covers start-up and screen flow: boot settings and a one-time service start, the intro pages and
 * music, and swapping between title and game with interstitial ads. It also checks the first-play
 * tutorial, social buttons that follow the connection, and the rate and web links. Restart reuses
 * the same process and save directory, so the boot test also launches a separate host on that
 * directory to see a fresh start set up crash reporting once.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Boot, intro pages, screens and the title.</summary>
public class TitleTests : SceneTest
{
    PlayController Play { get { return SocialManager.Instance.Play(); } }

    [Fact]
    public void BootSetsTheScreenAndStartsAdsAndGameServicesOnce()
    {
        Assert.Equal(1024, Screen.width);
        Assert.Equal(576, Screen.height);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1, Logged("Ads started"));
        Assert.True(Play.IsConnected());
        Assert.False(Play.IsLoadingData());
        Assert.Equal(2, Play.GetCurrentLeaderboardScores().Count);
        NoExceptions();

        Restart();
        // After Restart in the same process crash reporting is not set up again, and the count of
        // ad starts stays at one.
        Assert.Equal(0, Logged("Crash reporting set up"));
        Assert.Equal(1, Logged("Ads started"));

        // Crash reporting's flag lives for the whole process, so a fresh start is a new host process.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Scene).Assembly.Location + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // XDG_DATA_HOME points the child host at the same save directory.
        start.Environment["XDG_DATA_HOME"] = SaveDir;
        using (Process host = Process.Start(start))
        {
            // The child is told to quit on standard input, and its whole output is read before
            // WaitForExit so that a full output pipe cannot stall its exit.
            host.StandardInput.WriteLine("quit");
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.Single(Regex.Matches(output, "Crash reporting set up"));
        }
    }

    [Fact]
    public void IntroPagesScrollWithMusicMutedThenTheMaskShowsTheTitleWithItsMusic()
    {
        MusicManager music = MusicManager.Instance;
        RectTransform pages = Game.Find("Pages").GetComponent<RectTransform>();
        Assert.False(music.gameObject.activeSelf);

        Game.Click("Next");
        Game.Wait(1);
        // Each Next click scrolls the pages 1280 units left, so two clicks reach -2560.
        Assert.Equal(-1280, pages.localPosition.x, 0);
        Game.Click("Next");
        Game.Wait(1);
        Assert.Equal(-2560, pages.localPosition.x, 0);

        // The third Next starts loading; within about a second the intro object is destroyed and
        // the title shows, with music active on the Title snapshot.
        Game.Click("Next");
        Game.Wait(0.1f);
        Assert.True(Shown("Loading"));
        Game.Wait(1);
        Assert.Null(Game.Find("Intro"));
        Assert.False(Shown("Loading"));
        Assert.True(Shown("Title"));
        Assert.True(music.gameObject.activeSelf);
        Assert.Equal("Title", music.Mixer.CurrentSnapshot.name);
    }

    [Fact]
    public void ScreensSwapWithTheMusicAndAnInterstitialEveryThirdTransitionAfterTheFirst()
    {
        PastIntro();
        Assert.Equal(0, Logged("interstitial"));
        ToGame();
        Assert.True(Shown("Game"));
        Assert.False(Shown("Title"));
        Assert.Equal("InGame", MusicManager.Instance.Mixer.CurrentSnapshot.name);

        int[] adsAfter = new int[4];
        for (int i = 0; i < 4; i++)
        {
            Game.Tap();
            Game.Wait(1);
            Game.Tap();
            UntilGameOver();
            Game.Click("Restart");
            Game.Wait(2);
            adsAfter[i] = Logged("Showing an interstitial ad");
        }
        // The first ToGame is transition 1 and shows no ad; the restarts are transitions 2 to 5,
        // and ads come at 2 and 5, giving counts of 1, 1, 1, 2.
        Assert.Equal(new[] { 1, 1, 1, 2 }, adsAfter);

        Game.Tap();
        Game.Wait(1);
        Game.Tap();
        UntilGameOver();
        // Home returns to the title and switches the mixer back to the Title snapshot.
        Game.Click("Home");
        Game.Wait(2);
        Assert.True(Shown("Title"));
        Assert.False(Shown("Game"));
        Assert.Equal("Title", MusicManager.Instance.Mixer.CurrentSnapshot.name);
    }

    [Fact]
    public void FirstPlayShowsTheTutorialOnceAndLaterPlaysStartAtOnce()
    {
        PastIntro();
        Game.Click("Play");
        Assert.True(Shown("Tutorial"));
        // The first Play writes data.dat to the save directory, and because that directory
        // survives Restart, the second Play skips the tutorial.
        Assert.True(File.Exists(Path.Combine(SaveDir, "data.dat")));
        Game.Click("TutorialPlay");
        Assert.True(Shown("Game"));

        Restart();
        PastIntro();
        Game.Click("Play");
        Assert.False(Shown("Tutorial"));
        Assert.True(Shown("Game"));
    }

    [Fact]
    public void SocialButtonsFollowTheConnectionAndShowTheServiceOrConnect()
    {
        PastIntro();
        Assert.True(Game.Click("Achievements"));
        Assert.Equal(1, Logged("showing achievements"));
        Assert.True(Game.Click("Leaderboards"));
        Assert.Equal(1, Logged("showing leaderboard leaderboard_furthest_fling"));

        // After disconnecting, the Leaderboards button hides and Gift cannot be clicked; calling
        // ShowLeaderboards directly reconnects at once, and the button returns after a short wait.
        UM_GameServiceManager.Instance.Disconnect();
        Game.Wait(0.1f);
        Assert.False(Shown("Leaderboards"));
        Assert.False(Game.Click("Gift"));
        Game.Find("Title").GetComponent<TitleScreen>().ShowLeaderboards();
        Assert.True(UM_GameServiceManager.Instance.IsConnected);
        Game.Wait(0.1f);
        Assert.True(Shown("Leaderboards"));
    }

    [Fact]
    public void RateAndWebOpenTheirAddressesAndWebLogsAnAnalyticsEvent()
    {
        PastIntro();
        Game.Click("Rate");
        // Rate opens the store address, while Web opens Scene.WebAddress and also logs a
        // showExternalURL analytics event.
        Assert.Equal(1, Logged("OpenURL: market://details?id="));
        Game.Click("Web");
        Assert.Equal(1, Logged("OpenURL: " + Scene.WebAddress));
        Assert.Equal(1, Logged("Analytics event showExternalURL device="));
    }
}
