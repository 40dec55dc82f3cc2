/*
 * Checks scenery behaviour by driving the scene through Game and Engine and reading back
 * transforms, materials and component flags. The backdrop animates and wraps with no input, and
 * the camera and several objects trail the player during a run. A trigger reacts only to the
 * player's layer, and TMPro.FastAction keeps, drops and orders its listeners. T and Offset look
 * objects up by name on every call, so each read sees the state left by the preceding waits or
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The scenery scripts, and TMPro.FastAction.</summary>
public class SceneryTests : SceneTest
{
    Transform T(string name) { return Game.Find(name).transform; }
    /// <summary>
    /// Reads the main texture offset of the object's material, which the weather and parallax
    /// checks compare before and after time passes.
    /// </summary>
    Vector2 Offset(string name) { return T(name).GetComponent<Renderer>().material.GetTextureOffset("_MainTex"); }

    [Fact]
    public void TheBackdropMovesOnItsOwn()
    {
        Assert.Null(Game.Find("WebNotice"));
        Assert.Null(T("Version").GetComponent<WebGLText>());
        Assert.True(T("Sun").GetComponent<Light>().alreadyLightmapped);
        Screen.SetResolution(600, 600, true);
        // A square 600 by 600 request still leaves the main camera at a 16:9 aspect, compared to
        // four decimal places.
        Assert.Equal(16 / 9f, Camera.main.aspect, 4);
        Color night = Game.Find("DayNightManager").GetComponent<DayNightManager>().DynamicNightColor;
        Color sky = T("Layer0").GetComponent<Renderer>().material.GetColor("_Color");
        // The sky tint is white only for hours 7 through 20; at hour 6 or 21 the test expects the
        // DynamicNightColor of the day-night manager instead.
        Assert.Equal(DateTime.Now.Hour > 6 && DateTime.Now.Hour < 21 ? Color.white : night, sky);

        Vector3 cloud = T("NearCloud1").position, bird = T("Bird").position, balloon = T("Balloon").position;
        float banner = T("Banner").eulerAngles.z, snowfall = T("Snowfall").localPosition.x;
        Vector2 weather = Offset("Weather");
        Game.Wait(0.5f);
        // Expected shifts are written as 30 times a per-step amount: the near cloud moves 3 units
        // left and the snowfall 60 units right over the half-second wait.
        Assert.Equal(cloud.x - 30 * 0.1f, T("NearCloud1").position.x, 2);
        Assert.Equal(snowfall + 30 * 2, T("Snowfall").localPosition.x, 2);
        Assert.NotEqual(bird, T("Bird").position);
        Assert.NotEqual(balloon.y, T("Balloon").position.y);
        Assert.NotEqual(banner, T("Banner").eulerAngles.z);
        Assert.NotEqual(weather, Offset("Weather"));
        bool cloudWrapped = false, snowfallWrapped = false;
        float swing = 0;
        // Over 700 single steps each wrap shows up as a move against the usual direction: the
        // cloud jumping right or the snowfall jumping left.
        for (int i = 0; i < 700; i++)
        {
            cloud = T("NearCloud1").position;
            snowfall = T("Snowfall").localPosition.x;
            Engine.Step();
            cloudWrapped |= T("NearCloud1").position.x > cloud.x;
            snowfallWrapped |= T("Snowfall").localPosition.x < snowfall;
            float z = T("Banner").eulerAngles.z;
            // Min(z, 360 - z) turns an Euler angle in [0, 360) into its distance from upright, so
            // 359.6 counts as 0.4; the widest tilt seen must fall between 0.49 and 0.5 degrees.
            swing = Math.Max(swing, Math.Min(z, 360 - z));
        }
        Assert.True(cloudWrapped && snowfallWrapped);
        Assert.InRange(swing, 0.49f, 0.5f);
    }

    [Fact]
    public void TheCameraShadowListenerAndTrackFollowThePlayerAndTheSnowmanCheers()
    {
        PastIntro();
        ToGame();
        Launch();
        Game.Wait(1.2f);
        Assert.False(Shown("PowerHint"));
        Transform cam = Camera.main.transform, player = Player.Instance.transform;
        Vector3 offset = cam.position - player.position;
        Vector2 parallax = Offset("Layer1");
        Game.Wait(1.3f);
        Game.Tap();
        Game.Wait(3);
        // The camera keeps the horizontal offset it had 1.2 seconds after launch, compared to
        // whole units, while weather and shadow stay within one unit and the listener sits exactly
        // on the player.
        Assert.Equal(offset.x, cam.position.x - player.position.x, 0);
        Assert.InRange(T("Weather").position.x - cam.position.x, -1, 1);
        Assert.InRange(T("Shadow").position.x - player.position.x, -1, 1);
        Assert.Equal(player.position, T("Listener").position);
        Assert.NotEqual(parallax, Offset("Layer1"));
        // The snowman's Animator must have received exactly one trigger, Cheer, during the run.
        Assert.Equal(new List<string> { "Cheer" }, Game.Find("Snowman").GetComponent<Animator>().Triggers);

        Transform track = T("Track");
        for (int i = 0; i < track.childCount; i++)
        {
            Transform tile = track.GetChild(i).GetChild(0);
            // Inactive tiles are skipped, so only tiles currently placed on the track are checked.
            if (!tile.gameObject.activeInHierarchy) continue;
            Assert.Null(tile.GetComponent<PlatformTypeHandler>());
            // A tile counts as grass only by its clone name; grass tiles use the Grass material
            // and show their GrassDressing child, and every other tile uses Rock with the dressing
            // hidden.
            bool grass = tile.name == "SnowTile(Clone)";
            Assert.Equal(grass ? "Grass" : "Rock", tile.GetComponent<Renderer>().material.name);
            // Passing true includes inactive children, so a hidden GrassDressing is still found
            // and its activeSelf can be false.
            Assert.Equal(grass, System.Array.Find(tile.GetComponentsInChildren<Transform>(true), t => t.name == "GrassDressing").gameObject.activeSelf);
        }
    }

    [Fact]
    public void ATriggerRaisesCollideWithPlayerForThePlayersLayerOnly()
    {
        GameObject line = new GameObject("Line");
        line.AddComponent<BoxCollider>().isTrigger = true;
        int crossed = 0;
        line.AddComponent<CollisionWithPlayer>().CollideWithPlayer += () => crossed++;
        GameObject rider = new GameObject("Rider"), rock = new GameObject("Rock");
        rider.layer = 9;
        // SendMessage calls OnTriggerEnter directly, so no physics step is needed; the rider on
        // layer 9 raises the event and the rock on the default layer does not, leaving the count
        // at 1.
        line.SendMessage("OnTriggerEnter", rider.AddComponent<BoxCollider>());
        line.SendMessage("OnTriggerEnter", rock.AddComponent<BoxCollider>());
        Assert.Equal(1, crossed);
    }

    [Fact]
    public void FastActionsAddOnceRemoveAndCallInOrderForZeroToThreeArguments()
    {
        List<string> calls = new List<string>();
        FastAction none = new FastAction();
        Action a = () => calls.Add("a"), b = () => calls.Add("b");
        // Adding a twice keeps one copy, so the first Call records a then b; removing a twice does
        // nothing extra, and the second Call records only b.
        none.Add(a);
        none.Add(b);
        none.Add(a);
        none.Call();
        none.Remove(a);
        none.Remove(a);
        none.Call();
        Assert.Equal(new[] { "a", "b", "b" }, calls);

        FastAction<int> one = new FastAction<int>();
        one.Add(x => calls.Add("one" + x));
        one.Call(1);
        FastAction<int, string> two = new FastAction<int, string>();
        two.Add((x, y) => calls.Add(y + x));
        two.Call(2, "two");
        FastAction<int, int, int> three = new FastAction<int, int, int>();
        Action<int, int, int> sum = (x, y, z) => calls.Add("three" + (x + y + z));
        three.Add(sum);
        three.Call(1, 1, 1);
        // After sum is removed the second Call(1, 1, 1) adds nothing, so three3 appears once.
        three.Remove(sum);
        three.Call(1, 1, 1);
        Assert.Equal(new[] { "a", "b", "b", "one1", "two2", "three3" }, calls);

        FastAction selfRemoving = new FastAction();
        Action first = null;
        // first removes itself while Call is running; b still runs on that call and the next call
        // runs only b, giving first, b, b.
        first = () => { calls.Add("first"); selfRemoving.Remove(first); };
        selfRemoving.Add(first);
        selfRemoving.Add(b);
        selfRemoving.Call();
        selfRemoving.Call();
        Assert.Equal(new[] { "first", "b", "b" }, calls.Skip(calls.Count - 3));
    }
}
