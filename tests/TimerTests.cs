/*
 * Tests TwTimer's named timers through ITwTimer and the coroutine host through ITwCoroutine.
 * Timers advance only when TwGameMain.Update runs, so Tick calls it on every frame inside
 * RunUntil. The constructor calls Init on the timer singleton before each test. Callbacks append
 * to the shared got list, whose order and counts the asserts inspect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalriVik;
using TwShell;
using UnityEngine;
using Xunit;

public class TimerTests : GameTest
{
    readonly List<string> got = new List<string>();

    /// <summary>Frames with TwRoot's update (which runs the timers) until the condition holds.</summary>
    void Tick(Func<bool> condition)
    {
        RunUntil(() =>
        {
            TwGameMain.Update();
            return condition();
        }, 3);
    }

    public TimerTests()
    {
        Singleton<TwTimer>.Instance.Init();
    }

    [Fact]
    public void TimersFireByDueTimeAfterOnceRepeatKeepsArgs()
    {
        // Due times of 30, 40 and 120 mean early fires first, then rep, and late only after that.
        // The repeating timer passes its stored "!" argument on each firing.
        Assert.True(ITwTimer.After("late", 120, n => got.Add(n)));
        Assert.True(ITwTimer.Repeat("rep", 40, (n, a) => got.Add(n + a[0]), "!"));
        Assert.True(ITwTimer.After("early", 30, (n, a) => got.Add(n + a[0] + a[1]), "x", 2));
        Tick(() => got.Count(s => s == "rep!") >= 3 && got.Contains("late"));
        Assert.Equal(new[] { "earlyx2", "rep!" }, got.Take(2));
        Assert.True(got.IndexOf("late") > 1);
        Assert.Single(got, "late");
        Assert.Single(got, "earlyx2");
    }

    [Fact]
    public void DeletedRepeatStopsAndSameNameIsRefusedWhilePending()
    {
        int ticks = 0;
        Assert.True(ITwTimer.Repeat("t", 20, n => ticks++));
        // A name that is still pending is refused, so After returns false.
        Assert.False(ITwTimer.After("t", 1, n => got.Add(n)));
        Tick(() => ticks == 2);
        Assert.True(ITwTimer.DelTimerEvent("t"));
        // Deleting an absent name returns false. Once deleted, the name is free, and after a
        // one-shot fires its name is free again.
        Assert.False(ITwTimer.DelTimerEvent("t"));
        Assert.True(ITwTimer.After("t", 1, n => got.Add(n)));
        Tick(() => got.Count > 0);
        Assert.Equal(2, ticks);
        Assert.Single(got);
        Assert.True(ITwTimer.After("t", 1, n => got.Add(n)));
    }

    [Fact]
    public void OneShotRescheduledFromItsCallbackStaysTracked()
    {
        bool again = false;
        // The callback schedules a new timer under its own name, and that entry must stay
        // registered after the first one completes.
        Assert.True(ITwTimer.After("t", 1, n => again = ITwTimer.After(n, 100000, m => got.Add(m))));
        Tick(() => again);
        Assert.True(Singleton<TwTimer>.Instance.HasTimerByName("t"));
        Assert.False(ITwTimer.After("t", 1, n => got.Add(n)));
    }

    IEnumerator Count(string name)
    {
        while (true)
        {
            got.Add(name);
            yield return null;
        }
    }

    [Fact]
    public void CoroutinesRunOnHostUntilStopped()
    {
        Debuger.EnableLog = true;
        GameObject host = new GameObject("GameMain");
        ITwCoroutine.BindCoroutineClass(host);
        // Binding the same host twice logs an error and keeps a single TwCoroutine.
        ITwCoroutine.BindCoroutineClass(host);
        Assert.Single(host.GetComponents<TwCoroutine>());
        Assert.Contains("can't add 'TwCoroutine again' !", Log);

        Coroutine a = ITwCoroutine.RunCouroutine(Count("a"));
        ITwCoroutine.RunCouroutine(Count("b"));
        // Each coroutine adds once on start and once per step: a gets start plus one step (2), and
        // b gets start plus two steps (3) before StopAllCoroutines.
        Engine.Step();
        ITwCoroutine.StopCorutines(a);
        Engine.Step();
        ITwCoroutine.StopAllCoroutines();
        Engine.Step();
        Assert.Equal(2, got.Count(s => s == "a"));
        Assert.Equal(3, got.Count(s => s == "b"));
    }

    [Fact]
    public void RunWithoutHostReturnsNull()
    {
        // Without a bound host nothing starts and null is returned.
        Assert.Null(ITwCoroutine.RunCouroutine(Count("a")));
        Engine.Step();
        Assert.Empty(got);
    }
}
