using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Shipped-like start data for the start and update tests: the update dialog prefab, conf.conf and
/// english.csv from the repository (key 82 pointing at the test's update folder), version 1, and a
/// "dll" bundle holding the test module.
/// </summary>
public abstract class StartKit : GameTest
{
    protected readonly string Server;
    static readonly string Repo = FindRepo();

    protected StartKit()
    {
        Server = Path.Combine(Root, "server");
        Directory.CreateDirectory(Server);
        Time.timeScale = 10; // the dialog waits 0.2 s + 1 s + 1 s of game time
        string prefab = File.ReadAllText(Path.Combine(Repo, "Assets/Resources/Update/DlgUpdate.prefab"));
        WriteFile("Assets/Resources/Update/DlgUpdate.prefab", prefab);
        WriteFile("Assets!assets/update/DlgUpdate.prefab", prefab); // the "update" bundle in the Android package
        string conf = File.ReadAllText(Path.Combine(Repo, "Assets/StreamingAssets/conf.conf"));
        File.WriteAllText(Path.Combine(Streaming, "conf.conf"), conf.Replace("file://UpdateServer/", "file://" + Server + "/"), Encoding.Unicode);
        File.Copy(Path.Combine(Repo, "Assets/StreamingAssets/english.csv"), Path.Combine(Streaming, "english.csv"));
        WriteFile("Assets/StreamingAssets/version.txt", "1|1.0.0");
        WriteFile("Assets/StreamingAssets/assetbundles.txt", "dll");
        CopyModule(Bundle("dll"));
    }

    static string FindRepo()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.csproj")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    /// <summary>The first scene as the example builds it.</summary>
    protected static GameObject StartGame()
    {
        GameObject go = new GameObject("GameMain");
        go.AddComponent<AudioSource>();
        go.AddComponent<GameMain>();
        go.AddComponent<FpsShow>();
        go.AddComponent<OutLog>();
        return go;
    }

    /// <summary>A counter of this test's module (loaded after the earlier tests' ones), else 0.</summary>
    protected int ModuleCount(string field)
    {
        var modules = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "ScriptBase").ToList();
        return modules.Count <= m_Modules ? 0 : (int)modules.Last().GetType("ScriptBase.MainClass").GetField(field).GetValue(null);
    }

    readonly int m_Modules = AppDomain.CurrentDomain.GetAssemblies().Count(a => a.GetName().Name == "ScriptBase");

    protected static UpdateUI Dialog => UnityEngine.Object.FindObjectOfType<UpdateUI>();
}

public class StartTests : StartKit
{
    static PaySdkMgr Sdk => BaseInstance<PaySdkMgr>.Instance;

    [Fact]
    public void WithoutGameMainObjectTwRootLogsAndStops()
    {
        Debuger.EnableLog = true;
        TwShell.TwGameMain.Awake();
        Assert.Contains("can't find 'GameMain' !", string.Join("\n", Log));
    }

    // Android reads its config through a coroutine and its dialog from the "update" bundle; key 92
    // sets its frame rate. Keys 90/91 turn log and overlay on only when exactly "1".
    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer, "1", 100)]
    [InlineData(RuntimePlatform.Android, "2", 30)]
    public void StartRunsModuleAndAppliesKeys(RuntimePlatform platform, string flag, int frameRate)
    {
        Application.platform = platform;
        string conf = Path.Combine(Streaming, "conf.conf");
        File.WriteAllText(conf, File.ReadAllText(conf).Replace("90=1", "90=" + flag).Replace("91=1", "91=" + flag), Encoding.Unicode);
        WriteFile("server/version.txt", "1|1.0.0");
        UpdateMgr.clientCode = 1;

        StartGame();
        RunUntil(() => ModuleCount("Updates") > 0);

        Assert.Equal(1, ModuleCount("Inits"));
        Assert.Equal(frameRate, Application.targetFrameRate);
        Assert.Equal(flag == "1", Debuger.EnableLog);
        Assert.Equal(flag == "1", OutLog.Instance.enabled);
        Assert.Equal(flag == "1", FpsShow.Instance.enabled);
        Assert.Null(Dialog);
    }

    [Theory]
    [InlineData(true, RuntimePlatform.WindowsPlayer, true, false)]
    [InlineData(false, RuntimePlatform.OSXEditor, false, true)]
    [InlineData(false, RuntimePlatform.Android, false, false)]
    public void AwakePicksCodeLoadingMode(bool debug, RuntimePlatform platform, bool dll, bool lsharp)
    {
        RalriVik.TwUtil.IsDebug = debug;
        Application.platform = platform;
        StartGame();
        Assert.Equal(dll, RalriVik.TwUtil.bLoadForDll);
        Assert.Equal(lsharp, RalriVik.TwUtil.bLoadForLSharp);
    }

    [Fact]
    public void WithSdkGameStartsFromInitCallbackAfterRetry()
    {
        Sdk.isUseSDK = true;
        PaySdkStandIn.InitSucceeds = false;
        StartGame();
        Engine.Step();
        Assert.Equal(new[] { "Init", "Init" }, PaySdkStandIn.Calls);
        Assert.Null(Dialog);

        PaySdkStandIn.InitSucceeds = true;
        RunUntil(() => Dialog != null);
        Assert.Equal(3, PaySdkStandIn.Calls.Count(c => c == "Init"));
    }

    [Fact]
    public void EscapeCallsExitSdk()
    {
        Sdk.isUseSDK = true;
        StartGame();
        Engine.Step();
        Input.SetKey(KeyCode.Escape, true);
        Input.SetKey(KeyCode.Escape, false);
        Engine.Step();
        Assert.Equal("exitSDK", PaySdkStandIn.Calls.Last());
    }

    [Fact]
    public void WithoutSdkGameStartsAtOnce()
    {
        StartGame();
        Engine.Step();
        Assert.NotNull(Dialog);
        Assert.Empty(PaySdkStandIn.Calls);
    }
}
