/*
 * Tests for the launch, the taps and the sledge ride. They step the scene frame by frame through
 * Engine.Step and Game.Wait, then check the rigidbodies, transforms, focus and achievement
 * progress. At 60 steps per second, the one-minute cap of 3600 steps in UntilGameOver puts a
 * second at about 60 frames.
 */
using UnityEngine;
using Xunit;

/// <summary>Launch, taps, the ride, jump and plunge.</summary>
public class LaunchTests : SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test. The base constructor first makes a fresh scene
    /// and save folder, then these two steps leave the game waiting for its launch.
    /// </summary>
    public LaunchTests()
    {
        PastIntro();
        ToGame();
    }

    float Progress(string achievement) { return UM_GameServiceManager.Instance.GetAchievementProgress(achievement); }

    [Fact]
    public void ATapNearTheCentreLaunchesAtFullPowerThenTheBarHidesAndTheHudFadesIn()
    {
        RectTransform pointer = Game.Find("Pointer").GetComponent<RectTransform>();
        float x = pointer.localPosition.x;
        // Half a second with no tap must move the sweeping pointer, which shows the bar is live
        // before the launch.
        Game.Wait(0.5f);
        Assert.NotEqual(x, pointer.localPosition.x);

        // Launch taps within 10 units of the bar's centre, and the test expects that to count as a
        // full spot-on of 100.
        Launch();
        Assert.Equal(100, Progress("achievement_spot_on"));
        Game.Wait(0.6f);
        // At 0.6 s after the tap the sledge is still at rest. By 2.8 s it must be past 30, so the
        // push comes somewhere in between.
        Assert.Equal(0, SledgeBody.velocity.x);
        Game.Wait(2.2f);
        Assert.True(SledgeBody.velocity.x > 30);
        Assert.Equal(1, Game.Find("HUD").GetComponent<CanvasGroup>().alpha);
        Assert.False(Shown("PowerBar"));
    }

    [Fact]
    public void PowerAtTheEdgeOfTheBarIsHeldTo015()
    {
        RectTransform pointer = Game.Find("Pointer").GetComponent<RectTransform>();
        while (pointer.localPosition.x < 299.5f) Engine.Step();
        Game.Tap();
        Game.Wait(3);
        // The expected speed is 0.3 + 15 × 0.3 = 4.8, compared to one decimal place.
        Assert.Equal(0.3f + 15 * 0.3f, SledgeBody.velocity.x, 1);
        Assert.Equal(0, Progress("achievement_spot_on"));
    }

    /// <summary>
    /// The touch is present for exactly one step and then cleared, so its phase is not seen again
    /// on later frames.
    /// </summary>
    void Touch(Vector2 at, TouchPhase phase)
    {
        Input.touches = new[] { new Touch { position = at, phase = phase } };
        Engine.Step();
        Input.touches = new Touch[0];
    }

    [Fact]
    public void SwipesAndTapsDuringATransitionAreNoTapsAndTheResultsBlockInput()
    {
        Game.Wait(1);
        // A Began at x 100 and an Ended at x 400 make a 300-unit swipe. It must not count as a
        // tap, so the bar keeps focus and the sledge stays still.
        Touch(new Vector2(100, 300), TouchPhase.Began);
        Touch(new Vector2(400, 300), TouchPhase.Ended);
        Game.Wait(1);
        Assert.Equal(Game.Find("PowerBar"), SwipeControl.Instance.GetFocus());
        Assert.Equal(0, SledgeBody.velocity.x);

        FullRun();
        Assert.Null(SwipeControl.Instance.GetFocus());
        // Restart starts a screen transition with focus on Boost. A tap during it must not launch,
        // so the player stays parented to the sledge.
        Game.Click("Restart");
        Assert.Equal(Game.Find("Boost"), SwipeControl.Instance.GetFocus());
        Assert.True(ScreenManager.Instance.TransitionInProgress());
        Game.Tap();
        Assert.Equal(Sledge.Instance.transform, Player.Instance.transform.parent);
        Game.Wait(2);
        Assert.Equal(Game.Find("PowerBar"), SwipeControl.Instance.GetFocus());
    }

    [Fact]
    public void TheSledgeKeepsItsPoseFadesInItsRunnersCrashesAtTheGoalAndResets()
    {
        Transform sledge = Sledge.Instance.transform;
        Vector3 start = sledge.position;
        // The readbacks imply a held pose: the pitch stays within 35 degrees either way, the yaw
        // is forced to 90 and the roll to 0. A pitch of 300 (that is −60) reads back as 325 (that
        // is −35).
        sledge.eulerAngles = new Vector3(50, 10, 20);
        Game.Wait(0.1f);
        Assert.Equal(new Vector3(35, 90, 0), sledge.eulerAngles);
        sledge.eulerAngles = new Vector3(300, 90, 0);
        Game.Wait(0.1f);
        Assert.Equal(325, sledge.eulerAngles.x, 1);
        sledge.eulerAngles = new Vector3(0, 90, 0);

        Launch();
        Game.Wait(1.5f);
        Assert.True(Sledge.Instance.GetComponent<AudioSource>().volume >= 0.1f);
        while (sledge.position.x < 39) Engine.Step();
        Game.Wait(0.1f);
        Assert.Null(Player.Instance.transform.parent);
        Assert.True(PlayerBody.velocity.x > 20 && Player.Instance.InAir());
        Assert.True(SledgeBody.velocity.z < -4);
        // The cap of 600 frames, ten seconds, makes a sledge that never deactivates fail the next
        // assert instead of hanging the test.
        for (int i = 0; i < 600 && sledge.gameObject.activeSelf; i++) Engine.Step();
        Assert.False(sledge.gameObject.activeSelf);
        Assert.True(sledge.position.y < -17);

        UntilGameOver();
        Game.Click("Restart");
        Game.Wait(1);
        Assert.True(sledge.gameObject.activeSelf);
        // The restart must put the sledge back at exactly its recorded start, not just near it.
        Assert.Equal(start, sledge.position);
        Assert.Equal(sledge, Player.Instance.transform.parent);
    }

    [Fact]
    public void TheFirstTapJumpsTheNextPlungesAndTheMeterRefillsWithASting()
    {
        Launch();
        Game.Wait(1.5f);
        Game.Tap();
        Assert.Null(Player.Instance.transform.parent);
        Assert.True(PlayerBody.velocity.y > 4);
        Game.Wait(0.3f);
        Assert.Equal(1, Game.Find("BoostMeter").GetComponent<CanvasGroup>().alpha);
        Game.Tap();
        Assert.True(PlayerBody.velocity.y < -20);
        Transform fill = Game.Find("BoostFill").transform;
        // The plunge empties the boost fill, and the next tap must not plunge again while it is
        // empty.
        Assert.True(fill.localScale.y < 0.001f);
        Game.Wait(1);
        Game.Tap();
        Assert.True(PlayerBody.velocity.y > -20);

        int frames = 0;
        while (fill.localScale.y < 1 && frames < 3000) { Engine.Step(); frames++; }
        // The 62 adds the frames stepped since the fill emptied, the one-second wait among them.
        // The whole refill is expected to take about 2000 frames, roughly 33 seconds.
        Assert.InRange(frames + 62, 1990, 2010);
        Assert.True(Playing(FXType.Sting));
    }
}
