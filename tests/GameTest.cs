using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// Engine state and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine scene, fresh singletons and static state, and a data folder
/// (Assets/StreamingAssets) and persistent folder of the test's own, removed afterwards. Log
/// lines (Debug.Log and the rest) are kept in Log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Root;
    protected readonly string Streaming;
    protected readonly string Persistent;
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Root = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Streaming = Path.Combine(Root, "Assets", "StreamingAssets");
        Persistent = Path.Combine(Root, "persistent");
        Directory.CreateDirectory(Streaming);
        Directory.CreateDirectory(Persistent);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Root, "Assets"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Persistent);
        Engine.Reset();
        ResetStatics();
        Application.logMessageReceived += OnLog;
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Engine.Reset();
        try
        {
            Directory.Delete(Root, true);
        }
        catch (IOException)
        {
        }
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
    }

    static void ResetStatics()
    {
        Assembly game = typeof(GameMain).Assembly;
        foreach (Type type in game.GetTypes())
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && !t.ContainsGenericParameters && t.GetGenericTypeDefinition() == typeof(RalriVik.Singleton<>))
                {
                    t.GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
        }
        typeof(RalriVik.Singleton<PaySdkMgr>).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        PaySdkStandIn.InitSucceeds = true;
        PaySdkStandIn.Calls.Clear();
        SetStatic(game, "RalriVik.TwEventPoster", "listEvent", null, true);
        SetStatic(game, "RalriVik.TwEventTracerPoster", "listEvent", null, true);
        SetStatic(game, "RalriVik.TwKVconfig", "m_dicStr", null, true);
        SetStatic(game, "UpdateUI", "bRegist", false);
        SetStatic(game, "UpdateMgr", "bCompress", false);
        RalriVik.TwUtil.IsDebug = false;
        RalriVik.TwUtil.bLoadForDll = false;
        RalriVik.TwUtil.bLoadForLSharp = false;
        Debuger.EnableLog = false;
        Application.platform = RuntimePlatform.WindowsPlayer;
        Application.systemLanguage = SystemLanguage.English;
        Application.targetFrameRate = -1;
    }

    /// <summary>
    /// Sets a static field, or with clear empties the collection it holds.
    /// </summary>
    protected static void SetStatic(Assembly assembly, string typeName, string field, object value, bool clear = false)
    {
        FieldInfo info = assembly.GetType(typeName).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
        if (clear)
        {
            object held = info.GetValue(null);
            (held as System.Collections.IList)?.Clear();
            (held as System.Collections.IDictionary)?.Clear();
        }
        else
        {
            info.SetValue(null, value);
        }
    }

    /// <summary>
    /// Writes a file under the test's root (e.g. "Assets/StreamingAssets/version.txt").
    /// </summary>
    protected string WriteFile(string relative, string text)
    {
        string path = Path.Combine(Root, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Writes a config file as TwKVconfig reads it: UTF-16, one id=value a line.
    /// </summary>
    protected void WriteConfig(string name, params string[] lines)
    {
        File.WriteAllText(Path.Combine(Streaming, name), string.Join("\r\n", lines), Encoding.Unicode);
    }

    /// <summary>
    /// Makes the bundle folder StreamingAssets/name holding the given files (name, content).
    /// </summary>
    protected string Bundle(string name, params (string file, string text)[] files)
    {
        string dir = Path.Combine(Streaming, name);
        Directory.CreateDirectory(dir);
        foreach ((string file, string text) in files)
        {
            File.WriteAllText(Path.Combine(dir, file), text);
        }
        return dir;
    }

    protected static readonly string ModuleDir = Path.Combine(AppContext.BaseDirectory, "module");

    /// <summary>Copies the test module into a folder as name.dll.bytes (and .pdb.bytes).</summary>
    protected static void CopyModule(string dir, bool pdb = true)
    {
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(ModuleDir, "ScriptBase.dll"), Path.Combine(dir, "ScriptBase.dll.bytes"));
        if (pdb)
        {
            File.Copy(Path.Combine(ModuleDir, "ScriptBase.pdb"), Path.Combine(dir, "ScriptBase.pdb.bytes"));
        }
    }

    /// <summary>A pack as XCommon.ZIP.ReadOutFiles reads it: [int32 pathLen][path][int32 start][int32 end][bytes].</summary>
    protected static byte[] Pack(params (string path, string text)[] files)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        int offset = 0;
        foreach ((string path, string text) in files)
        {
            byte[] name = Encoding.UTF8.GetBytes(path), data = Encoding.UTF8.GetBytes(text);
            w.Write(name.Length);
            w.Write(name);
            w.Write(offset);
            w.Write(offset += data.Length);
            w.Write(data);
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Steps frames until the condition holds; fails the test after the timeout.
    /// </summary>
    protected static void RunUntil(Func<bool> condition, float seconds = 5)
    {
        Assert.True(Engine.RunUntil(condition, seconds), "timed out");
    }
}
