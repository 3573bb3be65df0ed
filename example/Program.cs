using System;
using System.IO;
using RalriVik;
using TwShell;
using UnityEngine;

/// <summary>
/// Does what the Unity player does with the first scene: makes the "GameMain" object with its
/// components, then runs the frame loop for the given seconds (default 8). The game's log goes to
/// the console; "[screen]" lines are the texts the update dialog shows, "[example]" lines what the
/// host sees of the game. Run from the repository root: dotnet run --project example -- 8
/// </summary>
public static class Program
{
    static string s_Shown = "";
    static bool s_ConfigSeen;
    static bool s_RunningSeen;
    static bool s_LoaderSeen;

    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0]) : 8f;

        GameObject main = new GameObject("GameMain");
        main.AddComponent<AudioSource>();
        main.AddComponent<GameMain>();
        main.AddComponent<FpsShow>();
        main.AddComponent<OutLog>();

        TwGameMain.RegistEvent((int)TwShell.Event.InitFinsh, evt => Console.WriteLine("[example] subsystems started: InitFinsh"));
        Engine.RunUntil(() => { Watch(); return false; }, seconds);

        string outLog = Application.streamingAssetsPath + "/outLog.txt";
        Console.WriteLine("[example] " + outLog + ": " + (File.Exists(outLog) ? File.ReadAllLines(outLog).Length + " lines" : "missing"));
        return 0;
    }

    /// <summary>
    /// Prints the update dialog's texts when they have changed.
    /// </summary>
    static void Show(UpdateUI dialog)
    {
        string shown = dialog.m_LbTipsText.text + " " + dialog.m_LbProgressText.text;
        if (shown != s_Shown && shown.Trim().Length > 0)
        {
            s_Shown = shown;
            Console.WriteLine("[screen] " + shown);
        }
    }

    /// <summary>
    /// Called once a frame: prints what changed on the screen and in the game's state.
    /// </summary>
    static void Watch()
    {
        UpdateUI dialog = UnityEngine.Object.FindObjectOfType<UpdateUI>();
        if (dialog != null && dialog.onLoadFinshHandle != null && !s_LoaderSeen)
        {
            // The dialog has registered for the loader's events: print what it shows after each.
            s_LoaderSeen = true;
            foreach (int evt in new int[] { TwLoadStatus.加载资源开始, TwLoadStatus.解密资源文件, TwLoadStatus.打包加载资源文件进度, TwLoadStatus.加载资源结束, TwLoadStatus.加载脚本开始, TwLoadStatus.加载脚本结束 })
            {
                TwGameMain.RegistLoaderEvent(evt, e => Show(dialog));
            }
        }
        if (dialog != null)
        {
            Show(dialog);
        }
        if (!s_ConfigSeen && !TwKVconfig.GetStrById(82).StartsWith("Unknown"))
        {
            s_ConfigSeen = true;
            Console.WriteLine("[example] config loaded: update URL " + TwKVconfig.GetStrById(82));
        }
        if (!s_RunningSeen && Application.targetFrameRate == 100)
        {
            s_RunningSeen = true;
            Console.WriteLine("[example] game running: log " + Debuger.EnableLog + ", fps overlay " + FpsShow.Instance.enabled + ", frame rate " + Application.targetFrameRate);
        }
    }
}
