/*
 * Checks the event channels: numbered handlers on TwTrigger and TwRoot, script handlers keyed by
 * channel name and number through a tracer, and collider entry callbacks on map drops and trigger
 * boxes. A plain fire runs handlers at once, while a posted fire (the true argument or
 * FireEventAsync) waits for the next TwGameMain.Update. Each test records handler calls in got,
 * which xUnit makes fresh for each test, and compares their order.
 */
using System;
using System.Collections.Generic;
using RalriVik;
using TwMap;
using TwShell;
using UnityEngine;
using Xunit;

public class EventTests : GameTest
{
    readonly List<string> got = new List<string>();

    [Fact]
    public void ChannelHandlersRunNowOrAtNextUpdateUntilUnregistered()
    {
        Action<TwEvtArgs> a = e => got.Add("a" + e.m_sender), b = e => got.Add("b" + e.m_sender);
        ITwTrigger.RegistEvent(5, a);
        ITwTrigger.RegistEvent(5, b);
        // Runs a then b at once, in registration order; the posted fire waits for Update, and
        // channel 6 has no handlers, so got holds only a1 and b1 here.
        Singleton<TwTrigger>.Instance.FireEvent(5, new TwEvtArgs("1"));
        Singleton<TwTrigger>.Instance.FireEvent(5, new TwEvtArgs("2"), true);
        Singleton<TwTrigger>.Instance.FireEvent(6, new TwEvtArgs("x"));
        Assert.Equal(new[] { "a1", "b1" }, got);
        TwGameMain.Update();
        ITwTrigger.UnRegistEvent(5, a);
        Singleton<TwTrigger>.Instance.FireEvent(5, new TwEvtArgs("3"));
        // Without a handler argument this drops every handler on channel 5, so neither "4" nor the
        // second Update adds anything; "3" reached only b.
        ITwTrigger.UnRegistEvent(5);
        Singleton<TwTrigger>.Instance.FireEvent(5, new TwEvtArgs("4"));
        TwGameMain.Update();
        Assert.Equal(new[] { "a1", "b1", "a2", "b2", "b3" }, got);
    }

    [Fact]
    public void PostedHandlerThatThrowsOrFiresAgainLeavesQueueWorking()
    {
        TwGameMain.RegistEvent(1, e => throw new InvalidOperationException());
        TwGameMain.RegistEvent(2, e =>
        {
            got.Add("2");
            Singleton<TwRoot>.Instance.FireEvent(3, null, true);
        });
        TwGameMain.RegistEvent(3, e => got.Add("3"));
        // Event 1's handler throws inside Update, yet event 2 still runs in that same Update; the
        // event 3 that handler 2 posts waits for the next Update.
        Singleton<TwRoot>.Instance.FireEvent(1, null, true);
        Singleton<TwRoot>.Instance.FireEvent(2, null, true);
        TwGameMain.Update();
        Assert.Equal(new[] { "2" }, got);
        TwGameMain.Update();
        Assert.Equal(new[] { "2", "3" }, got);
    }

    [Fact]
    public void ScriptChannelFiresNowOrAtNextUpdateUntilReverted()
    {
        TwEventTracer tracer = ITwScriptEvent.ApplyEvent("ui");
        TracerHandler h = args => got.Add("h" + args[0]);
        ITwScriptEvent.RegisteEvent("ui", 1, h);
        // Registering h twice still gives a single hnow below, so a duplicate handler is kept
        // once.
        ITwScriptEvent.RegisteEvent("ui", 1, h);
        ITwScriptEvent.RegisteEvent("other", 1, args => got.Add("other"));
        // A posted handler that posts a reply: it runs once, the reply at the next Update.
        ITwScriptEvent.RegisteEvent("ui", 2, args =>
        {
            got.Add("ask");
            tracer.FireEventAsync(1, "reply");
        });
        tracer.FireEvent(1, "now");
        tracer.FireEventAsync(1, "later");
        tracer.FireEventAsync(2);
        Assert.Equal(new[] { "hnow" }, got);
        TwGameMain.Update();
        Assert.Equal(new[] { "hnow", "hlater", "ask" }, got);
        TwGameMain.Update();
        TwGameMain.Update();
        Assert.Equal(new[] { "hnow", "hlater", "ask", "hreply" }, got);

        ITwScriptEvent.UnRegisteEvent("ui", 1, h);
        tracer.FireEvent(1, "gone");
        // ApplyEvent returns null while the ui tracer is out, and RevertEvent makes it available
        // again; the count of 4 shows that neither "gone" nor the other channel was delivered.
        Assert.Null(ITwScriptEvent.ApplyEvent("ui"));
        ITwScriptEvent.RevertEvent("ui");
        Assert.NotNull(ITwScriptEvent.ApplyEvent("ui"));
        Assert.Equal(4, got.Count);
    }

    [Fact]
    public void ScriptHandlerRemovingItselfDoesNotSkipTheNext()
    {
        TwEventTracer tracer = ITwScriptEvent.ApplyEvent("ui");
        TracerHandler first = null;
        first = args =>
        {
            got.Add("first");
            // Removing itself during the fire must not skip second in that same fire; the next
            // fire runs only second.
            ITwScriptEvent.UnRegisteEvent("ui", 1, first);
        };
        ITwScriptEvent.RegisteEvent("ui", 1, first);
        ITwScriptEvent.RegisteEvent("ui", 1, args => got.Add("second"));
        tracer.FireEvent(1);
        tracer.FireEvent(1);
        Assert.Equal(new[] { "first", "second", "second" }, got);
    }

    [Fact]
    public void ScriptHandlerRemovingALaterOneRunsOnce()
    {
        TwEventTracer tracer = ITwScriptEvent.ApplyEvent("ui");
        TracerHandler second = args => got.Add("second");
        ITwScriptEvent.RegisteEvent("ui", 1, args =>
        {
            got.Add("first");
            // Removing a later handler in the middle of a fire keeps it from running in that fire,
            // while third still runs.
            ITwScriptEvent.UnRegisteEvent("ui", 1, second);
        });
        ITwScriptEvent.RegisteEvent("ui", 1, second);
        ITwScriptEvent.RegisteEvent("ui", 1, args => got.Add("third"));
        tracer.FireEvent(1);
        Assert.Equal(new[] { "first", "third" }, got);
    }

    [Fact]
    public void DropTriggerCallsBackOnlyForTaggedObject()
    {
        GameObject dropObj = new GameObject("drop");
        MapDrop drop = new MapDrop(dropObj, 1);
        drop.SetTriggerEnter((other, box) => got.Add(other.name + ">" + box.name));
        // The Untagged rock is ignored and only the player-tagged object reaches the callback,
        // which gets the entering collider and the drop object.
        dropObj.SendMessage("OnTriggerEnter", Enter("rock", "Untagged"));
        dropObj.SendMessage("OnTriggerEnter", Enter("hero", TwMapTag.m_sPlayer));
        Assert.Equal(new[] { "hero>drop" }, got);
    }

    [Fact]
    public void TriggerBoxWithoutCallbackGoesToTriggerListener()
    {
        ITwTrigger.SetListenTrigger((other, box) => got.Add(other.name + ">" + box.name));
        GameObject boxObj = new GameObject("box");
        // With a null callback and tag Enemy, entries go to the listener set by SetListenTrigger,
        // and only the Enemy-tagged collider counts.
        boxObj.AddComponent<TriggerBox>().SetTriggerEnter(null, "Enemy");
        boxObj.SendMessage("OnTriggerEnter", Enter("hero", TwMapTag.m_sPlayer));
        boxObj.SendMessage("OnTriggerEnter", Enter("orc", "Enemy"));
        Assert.Equal(new[] { "orc>box" }, got);
    }

    /// <summary>
    /// Makes a tagged object and returns its BoxCollider, the argument OnTriggerEnter takes through
    /// SendMessage.
    /// </summary>
    static Collider Enter(string name, string tag)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go.AddComponent<BoxCollider>();
    }
}
