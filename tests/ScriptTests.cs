/*
 * Checks how TwScript installs, updates and removes modules built from the ScriptBase test
 * assembly, whether loaded from a bundle folder, from loose files or through the L# interpreter.
 * Tests read TwScript's private dicModule and env fields by reflection. They locate the installed
 * MainClass to read its static Inits, Updates and Closes counters. Each test places the module
 * with CopyModule, sets TwUtil's loading flags and loads it. It then drives TwGameMain.Update and
 * the uninstall calls and checks the counters and the module count.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using RalriVik;
using TwShell;
using UnityEngine;
using Xunit;

public class ScriptTests : GameTest
{
    static readonly string[] Base = { "ScriptBase" };

    /// <summary>
    /// Reads an instance field of any visibility; a wrong name throws NullReferenceException, since
    /// GetField returns null.
    /// </summary>
    static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// Installed relies on the non-generic indexer yielding null for an absent module name instead
    /// of throwing.
    /// </summary>
    static IDictionary Modules => (IDictionary)Field(Singleton<TwScript>.Instance, "dicModule");

    /// <summary>MainClass of the installed ScriptBase (native or through L#), or null.</summary>
    static Type Installed()
    {
        object entry = Modules["ScriptBase"];
        // A native entry carries its Type in type; when that is null, the L# entry's system Type
        // is taken from clrtype.
        return entry == null ? null : (Type)Field(entry, "type") ?? ((CLRSharp.ICLRType)Field(entry, "clrtype")).TypeForSystem;
    }

    static int Count(Type main, string name) => (int)main.GetField(name).GetValue(null);

    [Fact]
    public void StartLoadInstallsBundleModuleThatUpdatesUntilUninstalled()
    {
        CopyModule(Path.Combine(Streaming, "dll"));
        WriteFile("Assets/StreamingAssets/assetbundles.txt", "dll");
        // Init, a GameMain coroutine host and LoadAssetBundles form the start path that reads
        // assetbundles.txt and installs the dll bundle over later frames, hence the RunUntil.
        Singleton<TwScript>.Instance.Init();
        ITwCoroutine.BindCoroutineClass(new GameObject("GameMain"));
        ITwLoader.LoadAssetBundles();
        RunUntil(() => Installed() != null);

        Type main = Installed();
        Assert.Equal(1, Count(main, "Inits"));
        TwGameMain.Update();
        TwGameMain.Update();
        // After uninstalling, the next Update must not reach the module, leaving Updates at 2 with
        // Close run once.
        ITwScript.UnInstallModule("ScriptBase");
        TwGameMain.Update();
        Assert.Equal(2, Count(main, "Updates"));
        Assert.Equal(1, Count(main, "Closes"));
        Assert.Null(Installed());
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(true, true)]
    public void LoadedModuleInitsUpdatesAndClosesWithAll(bool looseFiles, bool lsharp)
    {
        // looseFiles loads from Assets/ScriptDll and lsharp goes through the interpreter; the last
        // case combines both.
        TwUtil.bLoadForDll = looseFiles;
        TwUtil.bLoadForLSharp = lsharp;
        int done = 0;
        if (looseFiles)
        {
            CopyModule(Path.Combine(Root, "Assets", "ScriptDll"));
            ITwCoroutine.BindCoroutineClass(new GameObject("GameMain"));
            // Missing has no file, yet the callback must run exactly once, and only ScriptBase
            // gets installed.
            ITwScript.LoadFuncModule("dll", new[] { "ScriptBase", "Missing" }, () => done++);
            RunUntil(() => done > 0);
        }
        else
        {
            CopyModule(Path.Combine(Streaming, "dll"));
            // The bundle path is expected to finish without waiting, because done is checked right
            // after with no RunUntil.
            ITwScript.LoadFuncModule("dll", Base, () => done++);
        }

        Type main = Installed();
        Assert.Equal(1, done);
        Assert.Equal(1, Modules.Count);
        Assert.Equal(1, Count(main, "Inits"));
        TwGameMain.Update();
        // Removing every module means the following Update leaves Updates at 1.
        Singleton<TwScript>.Instance.UnInstallAllModule();
        TwGameMain.Update();
        Assert.Equal(1, Count(main, "Updates"));
        Assert.Equal(1, Count(main, "Closes"));
        Assert.Equal(0, Modules.Count);
    }

    [Fact]
    public void InstallingBundleModuleTwiceIsRefused()
    {
        CopyModule(Path.Combine(Streaming, "dll"));
        ITwScript.LoadFuncModule("dll", Base);
        Type main = Installed();
        // A second load of the same name logs a refusal and keeps the first type, without a second
        // Initialization.
        ITwScript.LoadFuncModule("dll", Base);
        Assert.Contains("Has Install Module ScriptBase", Log);
        Assert.Same(main, Installed());
        Assert.Equal(1, Count(main, "Inits"));
    }

    [Fact]
    public void InterpretedModuleWithoutCloseIsUninstalled()
    {
        TwUtil.bLoadForLSharp = true;
        string dir = Path.Combine(Streaming, "dll");
        CopyModule(dir);
        // Renaming the files installs the copy as NoClose, whose MainClass has no Close;
        // uninstalling must still remove it.
        File.Move(Path.Combine(dir, "ScriptBase.dll.bytes"), Path.Combine(dir, "NoClose.dll.bytes"));
        File.Move(Path.Combine(dir, "ScriptBase.pdb.bytes"), Path.Combine(dir, "NoClose.pdb.bytes"));
        ITwScript.LoadFuncModule("dll", new[] { "NoClose" });
        Assert.Equal(1, Modules.Count);
        ITwScript.UnInstallModule("NoClose");
        Assert.Equal(0, Modules.Count);
    }

    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer, false, "strDll or strPdb is null, ScriptBase")]
    [InlineData(RuntimePlatform.IPhonePlayer, true, "strDll or strMdb is null, ScriptBase")]
    public void BundleModuleWithoutItsSymbolsIsSkipped(RuntimePlatform platform, bool pdb, string error)
    {
        Application.platform = platform;
        // The expected error depends on the platform: Windows reports a missing pdb and iOS a
        // missing mdb, and nothing is installed in either case.
        CopyModule(Path.Combine(Streaming, "dll"), pdb);
        ITwScript.LoadFuncModule("dll", Base);
        Assert.Contains(error, Log);
        Assert.Equal(0, Modules.Count);
    }

    [Fact]
    public void CrossBindsCallScriptItem()
    {
        TwUtil.bLoadForLSharp = true;
        CopyModule(Path.Combine(Streaming, "dll"));
        ITwScript.LoadFuncModule("dll", Base);
        CLRSharp.CLRSharp_Environment env = (CLRSharp.CLRSharp_Environment)Field(Singleton<TwScript>.Instance, "env");
        Type itemType = Installed().Assembly.GetType("ScriptBase.ListItem");
        object script = Activator.CreateInstance(itemType);
        GameObject go = new GameObject("go");

        // CreateBind wraps the interpreted ListItem as a TwUI item class, so each call on the bind
        // reaches the script method of that name. Calls records them in order: Refresh(3, "a",
        // "b") appears as index 3 with 2 objects, and Refresh(1) as 0 objects.
        TUIListItem item = (TUIListItem)env.CreateBind(script, typeof(TUIListItem));
        item.InitListItem();
        item.Refresh(3, "a", "b");
        item.SetItemPanel("p", go);
        ((TUIGridItem)env.CreateBind(script, typeof(TUIGridItem))).Refresh(1);
        ((TUIPageItem)env.CreateBind(script, typeof(TUIPageItem))).SetItemPanel("q", go);
        Assert.Equal("Init;Refresh 3 2;Panel p go;Refresh 1 0;Panel q go;", itemType.GetField("Calls").GetValue(null));
    }
}
