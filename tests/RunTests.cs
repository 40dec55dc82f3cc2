/*
 * Tests for a game in play: stats and game over, creatures, hostiles, the track, rivals and
 * markers, restart and home. Each test starts at a waiting launch through the constructor. Several
 * freeze the player with isKinematic and place it directly at chosen distances. They then step
 * frames and check what the level has shown or ended.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The run, the track, creatures, restart and home.</summary>
public class RunTests : SceneTest
{
    public RunTests()
    {
        PastIntro();
        ToGame();
    }

    [Fact]
    public void AWholeRunCountsItsStatsThenGameOverPlaysTheStingMutesTheMusicAndShowsTheResults()
    {
        FullRun();
        Assert.True(Shown("Results"));
        // The distance has a leading zero, so the run stays under 1000 m.
        Assert.Matches("^0[0-9]{3}m$", Text("ResultDistance"));
        Assert.True(Playing(FXType.EndGameSting));
        // Game over deactivates the music, and it must be back 4.1 s later.
        Assert.False(MusicManager.Instance.gameObject.activeSelf);
        // One run is expected to bring the broken-bones achievement to 10.
        Assert.Equal(10, UM_GameServiceManager.Instance.GetAchievementProgress("achievement_broken_bones"));
        StatsManager stats = StatsManager.Instance;
        // Currency is left out because a run need not collect presents.
        foreach (StatsManager.StatType t in new[] { StatsManager.StatType.Bounces, StatsManager.StatType.Distance, StatsManager.StatType.AirTime, StatsManager.StatType.TimePlayed })
            Assert.True(stats.FromTotalsArray(t) > 0, t.ToString());
        Game.Wait(4.1f);
        Assert.True(MusicManager.Instance.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TouchingACreaturePaysAPresentAndBouncesThePlayerUp()
    {
        LaunchAndJump();
        // The loop steps until creatures appear, at most ten seconds.
        for (int i = 0; i < 600 && !Shown("Dynamics"); i++) Engine.Step();
        Transform creature = Game.Find("Dynamics").GetComponentsInChildren<Animator>().First().transform;
        float presents = StatsManager.Instance.Currency;
        // The creature is placed just below and ahead of the player to force a touch on the next
        // frames.
        creature.position = Player.Instance.Position() + new Vector3(0.3f, -0.5f, 0);
        Game.Wait(0.05f);
        Assert.Equal(presents + 1, StatsManager.Instance.Currency);
        Assert.True(PlayerBody.velocity.y > 8);
    }

    [Fact]
    public void HostilesComeOnlyPast200AndCatchThePlayer()
    {
        LaunchAndJump();
        // Kinematic, the player is not moved by physics between the test's own placements.
        PlayerBody.isKinematic = true;
        Transform player = Player.Instance.transform;
        // At x 150, forty seconds bring no hostile, since they come only past 200.
        player.position = new Vector3(150, 5, 0);
        Game.Wait(40);
        Assert.False(Game.Find("Hostile1").activeSelf || Game.Find("Hostile2").activeSelf);

        player.position = new Vector3(1100, 5, 0);
        GameObject hostile = null;
        // The cap of 2400 frames gives hostiles forty seconds to appear. The test expects the
        // first at x 1112, 12 ahead of the player.
        for (int i = 0; i < 2400 && hostile == null; i++)
        {
            Engine.Step();
            hostile = new[] { Game.Find("Hostile1"), Game.Find("Hostile2") }.FirstOrDefault(h => h.activeSelf);
        }
        Assert.NotNull(hostile);
        Assert.Equal(1112, hostile.transform.position.x, 1);
        Assert.False(LevelManager.Instance.IsGameOver());
        // Putting the hostile on the player must end the game within 0.05 s.
        hostile.transform.position = player.position;
        Game.Wait(0.05f);
        Assert.True(LevelManager.Instance.IsGameOver());
    }

    [Fact]
    public void FallingBelowTheWorldEndsTheRun()
    {
        LaunchAndJump();
        // A y of −18 is below the world, and the run must end on the next frames.
        Player.Instance.transform.position = new Vector3(50, -18, 0);
        Game.Wait(0.05f);
        Assert.True(LevelManager.Instance.IsGameOver());
        // The score sent is the run's whole distance, not the HUD's count-up.
        long submitted = UM_GameServiceManager.Instance.GetLeaderboard(PlayController.mLeaderboardHighest).GetScoreByPlayerId("local_player", UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL).LongScore;
        Assert.Equal((long)StatsManager.Instance.FromHighestArray(StatsManager.StatType.Distance), submitted);
    }

    [Fact]
    public void TheTrackIsServedAheadAndReturnedBehindWithLeapfroggingMarkersAndRivals()
    {
        LaunchAndJump();
        PlayerBody.isKinematic = true;
        Transform player = Player.Instance.transform;
        bool rivalsSeen = false;
        while (player.position.x < 400)
        {
            // The player moves 0.4 per frame at height 10, so reaching x 400 takes about 1000
            // frames.
            player.position = new Vector3(player.position.x + 0.4f, 10, 0);
            Engine.Step();
            // The rivals are checked once, on the first frame past 100. By x 400 both must be
            // gone.
            if (!rivalsSeen && player.position.x >= 100)
            {
                rivalsSeen = true;
                Assert.True(Shown("Rival1") && Shown("Rival2"));
                Assert.Equal("0150m", Text("RivalDistance"));
                Assert.Equal(130, Game.Find("Rival1").transform.position.x, 1);
                Assert.Equal(300, Game.Find("Rival2").transform.position.x, 1);
            }
        }
        Assert.True(rivalsSeen);
        Assert.False(Shown("Rival1") || Shown("Rival2"));
        Assert.True(LevelManager.Instance.InPlay);
        float x = player.position.x;
        Transform track = Game.Find("Track").transform;
        // Only active track pieces count. The test expects 8 of them, the nearest start within 200
        // behind the player and the farthest more than 60 ahead.
        List<float> starts = Enumerable.Range(0, track.childCount).Select(i => track.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.position.x).ToList();
        Assert.Equal(8, starts.Count);
        Assert.True(starts.Min() > x - 200 && starts.Min() < x);
        Assert.True(starts.Max() > x + 60);

        // Marker texts are parsed and sorted. The first two are 20 apart, and the current distance
        // lies between marks[0] − 20 and marks[1].
        int[] marks = Game.Roots.SelectMany(r => r.GetComponentsInChildren<TMPro.TextMeshPro>()).Where(t => t.name == "MarkerText").Select(t => int.Parse(t.text)).OrderBy(v => v).ToArray();
        Assert.Equal(20, marks[1] - marks[0]);
        Assert.InRange(LevelManager.Instance.CurrentDistance, marks[0] - 20, marks[1]);
    }

    [Fact]
    public void IntroDinosRunBesideThePlayerUntilTouchedThenCreaturesSpawnOffScreenByRarity()
    {
        Launch();
        Game.Wait(1.5f);
        // The dummy runs beside the player, from 3 behind to 1.1 ahead.
        Assert.InRange(Game.Find("Dummy").transform.position.x - Player.Instance.Position().x, -3, 1.1f);
        Assert.False(Shown("Dynamics"));
        Game.Tap();

        Transform dynamics = Game.Find("Dynamics").transform;
        HashSet<Transform> seen = new HashSet<Transform>();
        List<Transform> active = new List<Transform>();
        for (int f = 0; f < 900 && !LevelManager.Instance.IsGameOver(); f++)
        {
            Engine.Step();
            for (int i = 0; i < dynamics.childCount; i++)
            {
                Transform c = dynamics.GetChild(i);
                // Only a creature that became active this frame is checked. Its viewport point
                // must fall outside 0 to 1 on x or y, that is, off-screen.
                if (c.gameObject.activeInHierarchy && !active.Contains(c))
                {
                    Vector3 v = Camera.main.WorldToViewportPoint(c.position);
                    Assert.True(v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1, c.name + " popped in at " + v);
                    seen.Add(c);
                }
            }
            // The active list is rebuilt after the check, so the next frame compares against this
            // frame's set.
            active = Enumerable.Range(0, dynamics.childCount).Select(i => dynamics.GetChild(i)).Where(c => c.gameObject.activeInHierarchy).ToList();
        }
        Assert.False(Shown("IntroDinos"));
        // Over this run the test expects three small dinos, one medium and no rare one.
        Assert.Equal(3, seen.Count(c => c.name == "SmallDino(Clone)"));
        Assert.Equal(1, seen.Count(c => c.name == "MedDino(Clone)"));
        Assert.Equal(0, seen.Count(c => c.name == "RareDino(Clone)"));
    }

    [Fact]
    public void RestartResetsTheRunAndHomeGoesBackToTheTitle()
    {
        // The start is recorded before the run, so the restart can be compared with it exactly.
        Vector3 start = Sledge.Instance.transform.position;
        FullRun();
        Game.Click("Restart");
        Game.Wait(2);
        Assert.False(Shown("Results"));
        Assert.True(Shown("PowerBar"));
        Assert.Equal(start, Sledge.Instance.transform.position);
        Assert.Equal(Sledge.Instance.transform, Player.Instance.transform.parent);
        Assert.True(PlayerBody.isKinematic);
        // After a restart the distance reads 5 again and the boost fill is full.
        Assert.Equal(5, LevelManager.Instance.CurrentDistance, 1);
        Assert.Equal(1, Game.Find("BoostFill").transform.localScale.y);
        Assert.True(Shown("IntroDinos"));
        Assert.False(Shown("Dynamics"));
        Assert.False(LevelManager.Instance.IsGameOver());

        FullRun();
        // Click reports whether the Home button was found and pressed.
        Assert.True(Game.Click("Home"));
        Game.Wait(2);
        Assert.True(Shown("Title"));
        Assert.False(Shown("Game"));
        NoExceptions();
    }
}
