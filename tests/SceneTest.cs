using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the host's scene over a save folder of the test's own.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "sledge-tests", Guid.NewGuid().ToString("N"));
    protected Scene Game;

    protected SceneTest()
    {
        Directory.CreateDirectory(SaveDir);
        Application.persistentDataPath = SaveDir;
        Application.systemLanguage = SystemLanguage.English;
        UM_GameServiceManager.ResetStandIn();
        Game = Scene.Build();
    }

    public void Dispose() { Directory.Delete(SaveDir, true); }

    /// <summary>The program started again over the same save folder.</summary>
    protected void Restart() { Game = Scene.Build(); }

    protected void PastIntro()
    {
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Game.Click("Next"));
            Game.Wait(1);
        }
        Game.Wait(1);
    }

    /// <summary>From the title into a game waiting for its launch.</summary>
    protected void ToGame()
    {
        Assert.True(Game.Click("Play"));
        if (Game.Click("TutorialPlay")) { }
        Game.Wait(1);
    }

    /// <summary>Taps when the power bar's pointer is within the given distance of its centre.</summary>
    protected void Launch(float offCentre = 10)
    {
        RectTransform pointer = Game.Find("Pointer").GetComponent<RectTransform>();
        for (int i = 0; i < 3600 && Mathf.Abs(pointer.localPosition.x) > offCentre; i++) Engine.Step();
        Game.Tap();
    }

    /// <summary>Runs until the results show, at most a minute.</summary>
    protected void UntilGameOver()
    {
        for (int i = 0; i < 3600 && !LevelManager.Instance.IsGameOver(); i++) Engine.Step();
        Assert.True(LevelManager.Instance.IsGameOver());
    }

    /// <summary>A launch at full power, then the jump off the sledge at full speed.</summary>
    protected void LaunchAndJump()
    {
        Launch();
        Game.Wait(2.5f);
        Game.Tap();
    }

    /// <summary>A launch at full power, the jump, and the run to its end.</summary>
    protected void FullRun()
    {
        LaunchAndJump();
        UntilGameOver();
    }

    /// <summary>Whether a sound of that bank is playing on an emitter.</summary>
    protected bool Playing(FXType bank)
    {
        return ObjectPool.Instance.inUseObjects[0].Select(e => e.GetComponent<AudioSource>()).Any(a => a.isPlaying && a.clip.name.StartsWith(bank + "_"));
    }

    protected Rigidbody PlayerBody { get { return Player.Instance.GetComponent<Rigidbody>(); } }
    protected Rigidbody SledgeBody { get { return Sledge.Instance.GetComponent<Rigidbody>(); } }

    protected string Text(string name) { return Game.Find(name).GetComponent<TMP_Text>().text; }
    protected bool Shown(string name) { GameObject go = Game.Find(name); return go != null && go.activeInHierarchy; }
    protected int Logged(string part) { return Engine.Log.Count(l => l.Contains(part)); }
    protected void NoExceptions() { Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception") || l.StartsWith("Error")); }
}
