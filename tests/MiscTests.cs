/*
 * Tests for text lookup and language fallback, pooled sound emitters, object pools and effects,
 * the debug console and the FPS readout. The sound checks read the first list of
 * ObjectPool.inUseObjects. They pick out emitters whose clip name begins with an FX bank's name.
 * Restart rebuilds the scene over the same save folder, so a system language set before it is
 * picked up when the program starts again.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Language, sound, pools and effects, the debug console and FPS.</summary>
public class MiscTests : SceneTest
{
    [Fact]
    public void EnglishIsLoadedAndTranslatesTheSTextsOtherLanguagesFallBackAndMissingKeysSaySo()
    {
        Assert.Equal("Sledge Run", Text("Logo"));
        Assert.Equal("Tap to jump off", Text("TapHint"));
        Assert.Equal("OWNED", LanguageManager.Get("s_own"));
        // An unknown key gives "MISSING: " followed by the key as written.
        Assert.Equal("MISSING: S_NO_SUCH_TEXT", LanguageManager.Get("S_NO_SUCH_TEXT"));

        // Japanese has no texts of its own here, so the logo is expected to fall back to English
        // after the restart.
        Application.systemLanguage = SystemLanguage.Japanese;
        Restart();
        Assert.Equal("Sledge Run", Text("Logo"));
    }

    [Fact]
    public void AFrenchDeviceGetsTheFrenchTexts()
    {
        Application.systemLanguage = SystemLanguage.French;
        Restart();
        Assert.Equal("Touche pour sauter", Text("TapHint"));
    }

    GameObject[] Emitters(FXType bank)
    {
        // The bank is matched through its enum name plus an underscore. For example,
        // FXType.GUI_BUTTON selects clips named "GUI_BUTTON_…", which keeps one bank from matching
        // another whose name it merely starts.
        return ObjectPool.Instance.inUseObjects[0].Where(e => e.GetComponent<AudioSource>().clip.name.StartsWith(bank + "_")).ToArray();
    }

    [Fact]
    public void ASoundTakesAPooledEmitterUntilItsClipEndsAndLandingsSoundAtMostOncePerTick()
    {
        Transform pool = ObjectPool.Instance.transform;
        // The pool starts with 16 idle emitters under it. Taking one moves it under the main
        // camera, which leaves 15.
        Assert.Equal(16, pool.childCount);
        SFXManager.Instance.ButtonClick();
        GameObject emitter = Emitters(FXType.GUI_BUTTON).Single();
        Assert.Equal(Camera.main.transform, emitter.transform.parent);
        Assert.Equal(15, pool.childCount);
        // Within 0.15 s the short click clip ends, and the emitter is returned under the pool and
        // deactivated.
        Game.Wait(0.15f);
        Assert.Equal(pool, emitter.transform.parent);
        Assert.False(emitter.activeSelf);

        PastIntro();
        ToGame();
        GameObject impact = Game.Find("PlayerImpact");
        LaunchAndJump();
        Game.Wait(0.2f);
        Collider ground = Game.Find("StartGround").GetComponent<Collider>();
        Game.Wait(0.1f);
        impact.SendMessage("OnTriggerEnter", ground);
        // The second entry comes in the same frame as the first. The test expects exactly one
        // player-impact sound and one general impact sound from the pair.
        impact.SendMessage("OnTriggerEnter", ground);
        Assert.Single(Emitters(FXType.PlayerImpact));
        Assert.Single(Emitters(FXType.Impacts));
        // After 0.11 s a further entry sounds again. The first emitter has not been returned yet,
        // so two are counted.
        Game.Wait(0.11f);
        impact.SendMessage("OnTriggerEnter", ground);
        Assert.Equal(2, Emitters(FXType.PlayerImpact).Length);
    }

    [Fact]
    public void PoolsReuseTheOldestWhenOnlyPooledOnesMayServeAndEffectsReturnThemselves()
    {
        ObjectPool pool = ObjectPool.Instance;
        List<GameObject> taken = Enumerable.Range(0, 4).Select(i => pool.GetObjectForType("Impact", true)).ToList();
        // Four requests give four distinct Impact objects. With true, a fifth request reuses the
        // oldest, taken[0], rather than making one.
        Assert.Equal(4, taken.Distinct().Count());
        Assert.Same(taken[0], pool.GetObjectForType("Impact", true));
        // With false the request does not hand back taken[1], the next oldest.
        Assert.NotSame(taken[1], pool.GetObjectForType("Impact", false));
        // An unknown type gives null.
        Assert.Null(pool.GetObjectForType("Nothing", true));

        GameObject pop = taken[2];
        // Go moves the effect under the UI object. Within 0.75 s it puts itself back under the
        // pool.
        pop.GetComponent<Impact>().Go(Vector3.zero);
        Assert.Equal(Game.Find("UI").transform, pop.transform.parent);
        Game.Wait(0.75f);
        Assert.Equal(pool.transform, pop.transform.parent);

        // The second pass draws the snow objects the first pass returned, so it shows they can be
        // served again. Each one is active at 1.5 s and back in the pool by 2.6 s.
        for (int use = 0; use < 2; use++)
        {
            List<GameObject> snow = Enumerable.Range(0, 4).Select(i => pool.GetObjectForType("Snow", true)).ToList();
            Game.Wait(1.5f);
            Assert.True(snow.All(s => s.activeSelf));
            Game.Wait(1.1f);
            Assert.True(snow.All(s => !s.activeSelf && s.transform.parent == pool.transform));
        }
    }

    [Fact]
    public void TheLogDoubleTapTogglesTheConsoleWhichListsTheNewestTenWithColouredCountedNames()
    {
        Assert.Equal(string.Empty, Text("FPS"));
        // Two clicks 0.2 s apart count as a double tap and open the console. Clicks a second apart
        // leave it as it is, and a further 0.2 s pair closes it.
        Game.Click("Log");
        Game.Wait(0.2f);
        Game.Click("Log");
        Assert.True(Shown("Console"));
        Game.Wait(1);
        Game.Click("Log");
        Assert.True(Shown("Console"));
        Game.Wait(0.2f);
        Game.Click("Log");
        Assert.False(Shown("Console"));

        for (int i = 0; i < 12; i++) DebugConsole.L("Tester", "entry " + i);
        Debug.LogError("broken thing");
        // Twelve Tester entries plus one error make 13, but only the newest 10 are listed, newest
        // first.
        string[] lines = Text("LogText").TrimEnd('\n').Split('\n');
        Assert.Equal(10, lines.Length);
        // The error is upper-cased under the name MiscTests with count 0. The number is the
        // entry's 0-based count for its name, which is why the twelfth Tester entry shows 11.
        Assert.Matches("^<#[0-9A-F]{6}>0 <b>MiscTests</b>: BROKEN THING</color>$", lines[0]);
        Assert.Matches("^<#[0-9A-F]{6}>11 <b>Tester</b>: entry 11</color>$", lines[1]);
        // The first 9 characters are the "<#RRGGBB>" colour tag, so equal tags mean the same name
        // keeps the same colour.
        Assert.Equal(lines[1].Substring(0, 9), lines[2].Substring(0, 9));

        // After five seconds the FPS text, empty before, shows 60.
        Game.Wait(5);
        Assert.Equal("60", Text("FPS"));
    }

    [Fact]
    public void ScrollingTheLogToTheMiddleShowsItFromTheMiddleEntryAndShrinksTheHandle()
    {
        Game.Click("Log");
        Game.Click("Log");
        Scrollbar bar = Game.Find("LogScroll").GetComponent<Scrollbar>();
        // The log is kept for the whole process; its length so far is read from the handle.
        int before = bar.size < 1 ? Mathf.RoundToInt(10 / bar.size) : 10;
        for (int i = 0; i < before + 20; i++) DebugConsole.L("Scroller", "entry " + i);
        int count = Mathf.RoundToInt(10 / bar.size);
        Assert.True(count >= before + 20);
        Assert.True(Game.Scroll("LogScroll", 0.5f));
        // Halfway down, the top line is half the log back from the newest entry, before + 19. With
        // before 10 and a count of 30, that is entry 29 − 15 = 14.
        Assert.EndsWith(": entry " + (before + 19 - count / 2) + "</color>", Text("LogText").Split('\n')[0]);
        Assert.True(Game.Scroll("LogScroll", 1));
        // At 1 the top line is the newest entry.
        Assert.EndsWith(": entry " + (before + 19) + "</color>", Text("LogText").Split('\n')[0]);
    }
}
