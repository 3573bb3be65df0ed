/*
 * Checks the logging and on-screen diagnostic components. OutLog writes a log file and lists
 * errors behind a GUI button. Logging can be switched off entirely, TwLog routes messages through
 * Debuger at set log levels, and TwAssert dumps the active script context. FpsShow and
 * ParticleSystemTest draw labels, and NewBehaviourScript plays clips on key presses. Everything
 * Unity receives through Application.logMessageReceived is collected in typed with its LogType,
 * and several tests compare against that list. The constructor clears static state these
 * components keep between tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using RalriVik;
using UnityEngine;
using Xunit;

public class DiagnosticsTests : GameTest
{
    readonly List<(string text, LogType type)> typed = new List<(string, LogType)>();

    public DiagnosticsTests()
    {
        // Static state these tests read, left over by earlier tests: OutLog's queued lines and
        // error list, FpsShow's start flag, and the L# context TwAssert dumps.
        SetStatic(typeof(OutLog).Assembly, "OutLog", "mLines", null, true);
        SetStatic(typeof(OutLog).Assembly, "OutLog", "mWriteTxt", null, true);
        FpsShow.nEnabled = true;
        // Clearing the active context means TwAssert has no context to dump until a test creates
        // one.
        typeof(CLRSharp.ThreadContext).GetProperty("activeContext").SetValue(null, null);
        // The handler is subscribed per test and removed in Dispose, so one test's messages never
        // reach another's list.
        Application.logMessageReceived += OnTyped;
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= OnTyped;
        base.Dispose();
    }

    void OnTyped(string text, string stack, LogType type) => typed.Add((text, type));

    string OutFile => Path.Combine(Streaming, "outLog.txt");

    [Fact]
    public void OutLogWritesLogToFileAndListsErrorsOnButton()
    {
        Debuger.EnableLog = true;
        // A leftover file is written first; exactly two lines afterward show OutLog starts the
        // file fresh, with a stamped header naming the output path and then the message.
        WriteFile("Assets/StreamingAssets/outLog.txt", "old run");
        new GameObject("GameMain").AddComponent<OutLog>();
        TwLog.e("boom {0}", 7);
        // The file is written on later frames, not during TwLog.e, so the test waits for it.
        RunUntil(() => File.Exists(OutFile) && File.ReadAllText(OutFile).Contains("boom 7"));
        string[] lines = File.ReadAllLines(OutFile);
        Assert.Equal(2, lines.Length);
        Assert.Matches(@"^\[\d+-\d+-\d+ \d+:\d+:\d+\] outpath:.*/StreamingAssets/outLog.txt$", lines[0]);
        Assert.Matches(@"^\[\d+-\d+-\d+ \d+:\d+:\d+\] boom 7$", lines[1]);

        // Only the toggle button is drawn until clicked. After the click the list shows the
        // button, the error message and its stack trace.
        Assert.Equal(new[] { "Button:开起Error信息" }, GUI.Drawn);
        GUI.Click("开起Error信息");
        Engine.Step();
        Engine.Step();
        Assert.Equal("Button:关闭Error信息", GUI.Drawn[0]);
        Assert.Equal("Label:boom 7", GUI.Drawn[1]);
        Assert.Equal(3, GUI.Drawn.Count); // message and its stack trace
        GUI.Click("关闭Error信息");
        Engine.Step();
        Engine.Step();
        Assert.Equal(new[] { "Button:开起Error信息" }, GUI.Drawn);
    }

    [Fact]
    public void ErrorListKeepsLast21Lines()
    {
        Debuger.EnableLog = true;
        new GameObject("GameMain").AddComponent<OutLog>();
        for (int i = 0; i < 25; i++)
        {
            // Twenty-five lines are logged as "line, 0" through "line, 24", with the arguments
            // joined by ", ".
            OutLog.Log("line", i);
        }
        GUI.Click("开起Error信息");
        Engine.Step();
        string[] labels = GUI.Drawn.Skip(1).ToArray();
        // Only the last 21 lines are kept, so the list runs from "line, 4" to "line, 24".
        Assert.Equal(21, labels.Length);
        Assert.Equal("Label:line, 4", labels[0]);
        Assert.Equal("Label:line, 24", labels[20]);
    }

    [Fact]
    public void OnMobileOutLogGoesToPersistentData()
    {
        Debuger.EnableLog = true;
        // On Android the log file goes to the persistent data folder, and the streaming-assets
        // file is never created.
        Application.platform = RuntimePlatform.Android;
        new GameObject("GameMain").AddComponent<OutLog>();
        string file = Path.Combine(Persistent, "outLog.txt");
        RunUntil(() => File.Exists(file));
        Assert.Contains("outpath:", File.ReadAllText(file));
        Assert.False(File.Exists(OutFile));
    }

    [Fact]
    public void LoggingOffWritesNothing()
    {
        // Debuger.EnableLog is not turned on here. The Debuger and TwLog calls reach neither
        // Unity's log nor OutLog's write queue, and only the direct Debug.Log shows up.
        new GameObject("GameMain").AddComponent<OutLog>();
        Debuger.Log("plain");
        Debuger.LogWarning("warn");
        TwLog.e("err");
        Debug.Log("direct");
        Engine.Step();
        Engine.Step();
        Assert.Equal(new[] { "direct" }, Log);
        Assert.False(File.Exists(OutFile));
        Assert.Empty(GUI.Drawn);
        var queued = (List<string>)typeof(OutLog).GetField("mWriteTxt", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Empty(queued);
    }

    [Fact]
    public void TwLogForwardsThroughDebugerByLevel()
    {
        Debuger.EnableLog = true;
        // With no arguments the text is passed through unformatted, so "{plain}" survives intact.
        TwLog.d("d{0}", 1);
        TwLog.i("{plain}");
        TwLog.w("w");
        TwLog.e("e{0}", 2);
        TwLog.Alert("alert");
        Debuger.LogWarning("warn {0}", 3);
        Assert.Equal(new[] { "d1", "{plain}", "w", "e2", "alert", "warn 3" }, typed.Select(t => t.text));
        // d and i log as LogType.Log; e and Alert log as errors, and LogWarning as a warning.
        Assert.Equal(new[] { LogType.Log, LogType.Log }, typed.Take(2).Select(t => t.type));
        Assert.Equal(new[] { LogType.Error, LogType.Error, LogType.Warning }, typed.Skip(3).Select(t => t.type));
    }

    [Fact]
    public void CatchExceptionDumpsActiveScriptContextFirst()
    {
        Debuger.EnableLog = true;
        TwAssert.CatchException("first");
        // Constructing a ThreadContext makes it the active context, as the dump appearing in the
        // log shows.
        var context = new CLRSharp.ThreadContext(new CLRSharp.CLRSharp_Environment(null));
        TwAssert.CatchException("second");
        string dump = context.Dump();
        // The first call, with no context, logs only its message. The second logs the context's
        // dump twice as errors before its own message.
        Assert.Equal(new[] { ("first", LogType.Error), (dump, LogType.Error), (dump, LogType.Error), ("second", LogType.Error) }, typed);
    }

    [Fact]
    public void FpsShowDrawsAverageBetweenMinAndMax()
    {
        // At a target of 20 fps over half a second, the average must land in a loose 5 to 45 range
        // and between the drawn min and max.
        Application.targetFrameRate = 20;
        new GameObject("GameMain").AddComponent<FpsShow>();
        Engine.Run(0.5f);
        Match m = Regex.Match(GUI.Drawn.Single(), @"^Label:FPS: (\d+)  min:(\d+) max:(\d+)$");
        Assert.True(m.Success, GUI.Drawn.Single());
        int fps = int.Parse(m.Groups[1].Value);
        Assert.InRange(fps, 5, 45);
        Assert.InRange(fps, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
    }

    [Fact]
    public void FpsShowOffAtStartDrawsNothing()
    {
        // With nEnabled off before the first frame, the component disables itself and draws
        // nothing.
        FpsShow.nEnabled = false;
        FpsShow fps = new GameObject("GameMain").AddComponent<FpsShow>();
        Engine.Step();
        Assert.False(fps.enabled);
        Assert.Empty(GUI.Drawn);
    }

    [Fact]
    public void ParticleSystemTestShowsCountsPeaksAndResets()
    {
        var root = new GameObject("PS");
        ParticleSystem Child(string name, int max)
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            var ps = go.AddComponent<ParticleSystem>();
            // The huge emission rate fills each system to maxParticles on the first frame, so the
            // current count equals the cap.
            ps.emissionRate = 1e30f;
            ps.maxParticles = max;
            return ps;
        }
        Child("a", 3);
        ParticleSystem b = Child("b", 5);
        root.AddComponent<ParticleSystemTest>();
        Engine.Step();
        // Sum is the total of the current counts and Max is its peak. Each system's row shows its
        // current count and its own peak.
        Assert.Equal(new[] { "Label:Sum:8 Max:8", "Button:重置", "Label:a curr:3 Max:3", "Label:b curr:5 Max:5" }, GUI.Drawn);
        b.maxParticles = 1;
        Engine.Step();
        // Sorted by the peaks of the pass before: b (5) ahead of a (3).
        Assert.Equal(new[] { "Label:Sum:4 Max:8", "Button:重置", "Label:b curr:1 Max:5", "Label:a curr:3 Max:3" }, GUI.Drawn);
        GUI.Click("重置");
        // Reset sets every peak to its current value, so after two frames Max is 4, b's peak drops
        // to 1, and a is listed first again.
        Engine.Step();
        Engine.Step();
        Assert.Equal(new[] { "Label:Sum:4 Max:4", "Button:重置", "Label:a curr:3 Max:3", "Label:b curr:1 Max:1" }, GUI.Drawn);
    }

    [Fact]
    public void NewBehaviourScriptPlaysAttackAndListsClipFrames()
    {
        WriteFile("Assets/Resources/walk.anim", "{\"length\": 2, \"frameRate\": 30}");
        // Frames are length times frameRate, truncated: walk is 2 × 30 = 60, and Attack is 0.55 ×
        // 30 = 16.5, shown as 16.
        WriteFile("Assets/Resources/Attack.anim", "{\"length\": 0.55, \"frameRate\": 30}");
        WriteFile("Assets/Resources/Hero.prefab", @"{ ""components"": [
            { ""type"": ""Animator"", ""fields"": { ""runtimeAnimatorController"": { ""animationClips"": [ { ""asset"": ""walk"" }, { ""asset"": ""Attack"" } ] } } },
            { ""type"": ""NewBehaviourScript"", ""fields"": { ""obj"": { ""ref"": """" }, ""m_Anim"": { ""ref"": """" } } } ] }");
        var hero = Object.Instantiate(Resources.Load<GameObject>("Hero"));
        Engine.Step();
        Assert.Equal(new[] { "start" }, Log);
        // Pressing and releasing K before the frame runs is enough to switch the animator to the
        // Attack state.
        Input.SetKey(KeyCode.K, true);
        Input.SetKey(KeyCode.K, false);
        Engine.Step();
        Assert.True(hero.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Attack"));
        // P logs a divider, then each clip's index, name, frame count, frame rate and length.
        Input.SetKey(KeyCode.P, true);
        Input.SetKey(KeyCode.P, false);
        Engine.Step();
        Assert.Equal(new[] { "start", "change_____________________________",
            "________clip0:  name:walk frame:60 30 2", "________clip1:  name:Attack frame:16 30 0.55" }, Log);
    }
}
