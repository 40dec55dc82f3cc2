/*
 * Tests for the results screen, the kept totals and highest values, the stats panel, the currency
 * display, and what the save folder carries across Restart, which rebuilds the scene over it.
 * EdgeRun gives a short run by launching at the bar's edge, so distances stay small enough to
 * compare. The second test in the file starts from the title without a game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Results, totals, the stats screen, and what a restart of the program keeps.</summary>
public class ResultsTests : SceneTest
{
    StatsManager Stats { get { return StatsManager.Instance; } }

    /// <summary>
    /// The tap at pointer x 299 gives the lowest launch power. The tap 2.5 s later is the jump, and
    /// the run is then stepped to its end.
    /// </summary>
    void EdgeRun()
    {
        RectTransform pointer = Game.Find("Pointer").GetComponent<RectTransform>();
        while (pointer.localPosition.x < 299) Engine.Step();
        Game.Tap();
        Game.Wait(2.5f);
        Game.Tap();
        UntilGameOver();
    }

    [Fact]
    public void ResultsShowTheRunWithATipAndABestBadgeAndTheTotalsAreKept()
    {
        PastIntro();
        ToGame();
        EdgeRun();
        float best = Stats.FromHighestArray(StatsManager.StatType.Distance);
        Assert.InRange(best, 1, 199);
        // The distance is shown with four digits and a unit, so 42 reads "0042m".
        Assert.Equal(best.ToString("0000m"), Text("ResultDistance"));
        Assert.Equal(Stats.FromTotalsArray(StatsManager.StatType.Currency).ToString("0000"), Text("ResultPresents"));
        Assert.True(Shown("Tip"));
        // The Best badge is hidden at first and appears after a 0.35 s delay.
        Assert.False(Shown("Best"));
        Game.Wait(0.35f);
        Assert.True(Shown("Best"));
        // After one run the distance total equals that run, which is also the highest.
        Assert.Equal(best, Stats.FromTotalsArray(StatsManager.StatType.Distance));
        long submitted = UM_GameServiceManager.Instance.GetLeaderboard(PlayController.mLeaderboardHighest).GetScoreByPlayerId("local_player", UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL).LongScore;
        // The leaderboard receives the best distance cut to a whole number.
        Assert.Equal((long)best, submitted);

        Game.Click("Restart");
        Game.Wait(2);
        EdgeRun();
        // The second run's distance is derived as the new total minus the first run.
        float second = Stats.FromTotalsArray(StatsManager.StatType.Distance) - best;
        Game.Wait(0.35f);
        // The badge shows only when the second run beats the first.
        Assert.Equal(second > best, Shown("Best"));
        Assert.Equal(System.Math.Max(best, second), Stats.FromHighestArray(StatsManager.StatType.Distance), 2);

        Game.Click("Home");
        Game.Wait(2);
        Game.Click("Stats");
        // Names are listed in StatType order, so values[2] is the distance total.
        Assert.Equal("Bounces\nCurrency\nDistance\nAirTime\nTimePlayed\n", Text("StatNames"));
        string[] values = Text("StatValues").TrimEnd('\n').Split('\n');
        Assert.Equal(5, values.Length);
        Assert.Equal(Stats.FromTotalsArray(StatsManager.StatType.Distance).ToString("0000"), values[2]);
        Game.Click("StatsClose");
        Game.Wait(1.1f);
        // Closing hides the panel within 1.1 s.
        Assert.False(Shown("StatsPanel"));
    }

    [Fact]
    public void TheCurrencyDisplayEasesToTheTotal()
    {
        PastIntro();
        Game.Click("WatchAd");
        // Right after the ad reward the display reads 0002, part way up. Three seconds later it
        // shows the full 25.
        Assert.Equal("0002", Text("TitleCurrencyText"));
        Game.Wait(3);
        Assert.Equal("0025", Text("TitleCurrencyText"));
    }

    [Fact]
    public void StatsShopLeaderboardRowAndTutorialFlagSurviveARestartOfTheProgram()
    {
        PastIntro();
        Game.Click("Play");
        Game.Click("TutorialPlay");
        Game.Wait(1);
        LaunchAndJump();
        UntilGameOver();
        Game.Click("Home");
        Game.Wait(2);
        // The 60 added presents pay for the upgrade bought next.
        Stats.ModifyTotalsArray(StatsManager.StatType.Currency, 60);
        Game.Click("Shop");
        Game.Click("Upgrade", 1);
        // The five totals are read by casting 0 to 4 to StatType, so they can be compared after
        // the restart.
        float[] totals = Enumerable.Range(0, 5).Select(i => Stats.FromTotalsArray((StatsManager.StatType)i)).ToArray();
        float best = Stats.FromHighestArray(StatsManager.StatType.Distance);
        Assert.Equal(2, SaveLoadManager.Instance.LoadLeaderboardRank());

        Restart();
        Assert.Equal(totals, Enumerable.Range(0, 5).Select(i => Stats.FromTotalsArray((StatsManager.StatType)i)).ToArray());
        Assert.Equal(best, Stats.FromHighestArray(StatsManager.StatType.Distance));
        Assert.Equal(ShopItem.Status.Upgrade_01, ShopManager.Instance.GetUpgradeStatus(1));
        Assert.True(SaveLoadManager.Instance.LoadTutorialShown());
        PastIntro();
        Assert.True(Shown("Climb"));
        // After the restart the Climb indicator is shown turned 90 degrees about z.
        Assert.Equal(90, Game.Find("Climb").transform.localEulerAngles.z, 1);
        // The rank counts the rivals at 150 and 320 that are beyond the best. A best of 120 gives
        // 2, and 200 gives 1.
        Assert.Equal(new[] { 150, 320 }.Count(rival => rival > (int)best), SaveLoadManager.Instance.LoadLeaderboardRank());
        Game.Click("Play");
        Assert.False(Shown("Tutorial"));
        Assert.True(Shown("Game"));

        // A save from a build that sold one upgrade fewer: the new one starts unbought.
        object shop = SaveLoadManager.Instance.LoadShopStatus();
        // The save object is handled only as object, so its upgrade array is reached through
        // reflection and cut by one entry.
        System.Reflection.FieldInfo upgrades = shop.GetType().GetField("UpgradeCurStatus");
        ShopItem.Status[] saved = (ShopItem.Status[])upgrades.GetValue(shop);
        upgrades.SetValue(shop, saved.Take(saved.Length - 1).ToArray());
        SaveLoadManager.Instance.SaveShopStatus(shop);
        Restart();
        Assert.Equal(ShopItem.Status.Upgrade_01, ShopManager.Instance.GetUpgradeStatus(1));
        // The upgrade missing from the shortened save is expected to load as None, with no
        // exception logged.
        Assert.Equal(ShopItem.Status.None, ShopManager.Instance.GetUpgradeStatus(saved.Length - 1));
        NoExceptions();
    }
}
