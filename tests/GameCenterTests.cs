// GameCenter's buttons, timers, pool and combo, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameCenterTests
{
    /// <summary>
    /// Button handler names are sent through Example.Program's command reader as a press.
    /// </summary>
    static void Press(string command) => Example.Program.Command("press " + command);

    [Fact]
    public void PauseAndContinueSetTheTimeScale()
    {
        Play.Start();
        // Pause toggles: pressed once it stops time, so Time.time holds through a one-second wait;
        // pressed again it restores a time scale of 1.
        Press("UIFUNCTION_Pause");
        Assert.Equal(0, Time.timeScale);
        var t = Time.time;
        Example.Program.Command("wait 1");
        Assert.Equal(t, Time.time);
        Press("UIFUNCTION_Pause");
        Assert.Equal(1, Time.timeScale);
        Press("UIFUNCTION_Pause");
        // Continue after Pause also resumes at scale 1.
        Press("UIFUNCTION_Continue");
        Assert.Equal(1, Time.timeScale);
        // Continued, a combo's slowdown still ends.
        GameCenter.instance.MomentKill = 3;
        Engine.Wait(0.6f);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SceneButtonsLoadTheirScenes()
    {
        Play.Start();
        var first = GameCenter.instance;
        Play.Click(Play.Shown.First());
        // Restarting reloads Level_1 with a new GameCenter, a full board of 18 cards and an empty
        // bar.
        Press("UIFUNCTION_GameRestart");
        Assert.Equal("Level_1", Play.Scene);
        Assert.NotSame(first, GameCenter.instance);
        Assert.Equal(18, Play.Cards.Length);
        Assert.Empty(Play.Bar);

        // NextLevel reads the number in the scene name, so Level_1 leads to Level_2, which has 69
        // cards.
        Press("UIFUNCTION_NextLevel");
        Assert.Equal("Level_2", Play.Scene);
        Assert.Equal(69, Play.Cards.Length);

        Press("UIFUNCTION_GameOver");
        Assert.Equal("GamePass", Play.Scene);
        Assert.Empty(Play.Cards);

        Play.Start();
        Press("UIFUNCTION_GotoMenu");
        Assert.Equal("Menu", Play.Scene);
        Assert.Contains("url: https://space.bilibili.com/12345678", Play.Log(() => Press("UIFUNCTION_GotoPelbevexSpace")));
    }

    [Fact]
    public void QuitAndTheCreatorsPageAreHandedToTheApplication()
    {
        Play.Start();
        // Opening a page is recorded as a "url: " line on the console, and quitting sets
        // Engine.Quit, so neither ends the test run.
        Assert.Contains("url: https://space.example/creator", Play.Log(() => Press("UIFUNCTION_GotoPelbevexSpace")));
        Press("UIFUNCTION_QuitGame");
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void NextLevelThrowsOnASceneNameWithNoNumber()
    {
        Play.Start();
        Press("UIFUNCTION_GotoMenu");
        // Menu carries no number in its name, so NextLevel on a GameCenter added there throws
        // IndexOutOfRangeException.
        var center = new GameObject("GameCenter").AddComponent<GameCenter>();
        Assert.Throws<IndexOutOfRangeException>(center.UIFUNCTION_NextLevel);
    }

    [Fact]
    public void TimersRunUntilDueThenCallTheirKillActionOnce()
    {
        Play.Start();
        var center = GameCenter.instance;
        int runs = 0, kills = 0;
        var timer = center.AddTimingAction(0.5f, () => runs++, () => kills++);
        // SearchTimingAction matches by value: a new TimeAction with the same duration, delegates
        // and BeginTime finds the registered instance.
        Assert.Same(timer, center.SearchTimingAction(new TimeAction(0.5f, timer.action, timer.KillAction) { BeginTime = timer.BeginTime }));
        Engine.Wait(0.25f);
        // Halfway through, 0.25 of 0.5 seconds, the run percent is 0.5, checked to one decimal.
        Assert.Equal(0.5f, timer.GetRunPercent(), 1);
        // Stretching the duration to 1 second moves the due time: 0.75 seconds in nothing has
        // fired, and by 1.25 seconds the kill action has run once.
        timer.SetDurationTime(1f);
        Engine.Wait(0.5f);
        Assert.Equal(0, kills);
        Engine.Wait(0.5f);
        Assert.Equal(1, kills);
        // The range 55 to 61 fits one run per frame at the 60 frames a second the target frame
        // rate sets, over the timer's one second.
        Assert.InRange(runs, 55, 61);
        // A timer that has fired is gone from the list.
        Assert.Null(center.SearchTimingAction(timer));
    }

    [Fact]
    public void KilledOrRemovedTimersSkipTheirKillAction()
    {
        Play.Start();
        var center = GameCenter.instance;
        int kills = 0;
        // KillTimeAction and RemoveTimingAction both drop a timer before it is due, and in both
        // cases its kill action never runs, even two seconds on.
        center.AddTimingAction(1f, null, () => kills++).KillTimeAction();
        var removed = new TimeAction(1f, null, () => kills++);
        center.AddTimingAction(removed);
        center.RemoveTimingAction(removed);
        Engine.Wait(2f);
        Assert.Equal(0, kills);
    }

    [Fact]
    public void ThePoolHandsBackWhatWasPutIn()
    {
        Play.Start();
        var center = GameCenter.instance;
        var prefab = new GameObject("Hay");
        var hay = center.GetObject(prefab, new Vector3(1, 2, 0), Quaternion.identity);
        // GetObject makes a new object from the prefab, named like it with no clone suffix, at the
        // given position.
        Assert.NotSame(prefab, hay);
        Assert.Equal("Hay", hay.name);
        Assert.Equal(new Vector3(1, 2, 0), hay.transform.position);
        center.PutObject(hay, 0.5f);
        // PutObject with a 0.5 second delay returns the object to the pool later: it is then
        // inactive and a child of PoolTransform.
        Engine.Wait(0.6f);
        Assert.False(hay.activeSelf);
        Assert.Same(center.PoolTransform, hay.transform.parent);
        Resources.Put("Props/Hay", prefab);
        // Taking by path gives back the pooled instance itself and activates it again.
        Assert.Same(hay, center.GetObject_Path("Props/Hay", Vector3.zero, Quaternion.identity));
        Assert.True(hay.activeSelf);

        center.Preload(prefab, 2);
        // With the pooled Hay already taken, the name lookup returns one of the two preloaded
        // copies; Clouds is available without any Preload call in this test.
        Assert.NotSame(hay, center.GetObject_Preload_Name("Hay", Vector3.one, Quaternion.identity));
        Assert.Equal("Clouds", center.GetObject_Preload_Name("Clouds", Vector3.one, Quaternion.identity).name);
    }

    [Fact]
    public void ThePoolDestroysPastItsMaxAndThrowsWhenEmpty()
    {
        Play.Start();
        var center = GameCenter.instance;
        var hays = Enumerable.Range(0, 11).Select(_ => new GameObject("Hay")).ToList();
        // Ten objects of one name fill the pool; the eleventh logs the over-maximum message and is
        // destroyed a frame later, while the tenth is kept.
        foreach (var hay in hays.Take(10)) center.PutObject(hay);
        Engine.Step();
        Assert.Contains("物体大于最大个数", Play.Log(() => center.PutObject(hays[10])));
        Engine.Step();
        // This == uses the engine's object equality, which is true against null for a destroyed
        // object.
        Assert.True(hays[10] == null);
        Assert.False(hays[9] == null);

        center.GetObject_Preload_Name("Clouds", Vector3.zero, Quaternion.identity);
        // One Clouds is available, so a second request throws InvalidOperationException, and a
        // name never pooled throws KeyNotFoundException.
        Assert.Throws<InvalidOperationException>(() => center.GetObject_Preload_Name("Clouds", Vector3.zero, Quaternion.identity));
        Assert.Throws<KeyNotFoundException>(() => center.GetObject_Preload_Name("Straw", Vector3.zero, Quaternion.identity));
    }

    [Fact]
    public void CombosSlowTimeAndDecay()
    {
        Play.Start();
        var center = GameCenter.instance;
        Assert.Equal(60, Application.targetFrameRate);
        // Kills of one and two leave time alone; the third sets the scale to 0.2.
        center.MomentKill = 1;
        center.MomentKill = 2;
        Assert.Equal(1, Time.timeScale);
        center.MomentKill = 3;
        Assert.Equal(0.2f, Time.timeScale);
        // The slowdown holds at 0.3 seconds and has ended by 0.6; half a second later the combo
        // count has decayed to 0.
        Engine.Wait(0.3f);
        Assert.Equal(0.2f, Time.timeScale);
        Engine.Wait(0.3f);
        Assert.Equal(1, Time.timeScale);
        Engine.Wait(0.5f);
        Assert.Equal(0, center.MomentKill);
        // A new streak slows time at three again.
        center.MomentKill = 3;
        Assert.Equal(0.2f, Time.timeScale);

        // Each call adds one to the count shown on the CatchPlayerCount text.
        center.UI_F_AddPlayerCount();
        center.UI_F_AddPlayerCount();
        Assert.Equal("2", center.GetUI("CatchPlayerCount").GetComponent<TMPro.TMP_Text>().text);
    }
}
