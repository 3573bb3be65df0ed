/*
 * Static logging wrapper: nothing is emitted until EnableLog is set true; messages go to Unity's
 * console and, on Windows, Log and LogError also echo to the lxnet console.
 */
using UnityEngine;
using System.Diagnostics;
using lxnet;

public class Debuger
{
    /// <summary>
    /// 是否打印日志
    /// </summary>
    public static bool EnableLog = false;

    public static void Log(string format, params object[] args)
    {

        if (EnableLog)
        {
            // With no args, Debug.Log is used so braces in the text are not read as format
            // placeholders.
            if (args != null && args.Length > 0)
            {
                UnityEngine.Debug.LogFormat(format, args);
            }
            else
            {
                UnityEngine.Debug.Log(format);
            }

            if (lxnet_manager.IsWindows())
            {
                // Only the raw format string is echoed here; args are not applied.
                lxnet_manager.PrintConsoleLog(format);
            }
        }
            
    }

    public static void LogError(string format, params object[] args)
    {       
        if (EnableLog)
        {
            UnityEngine.Debug.LogErrorFormat(format,args);

            if (lxnet_manager.IsWindows())
            {
                lxnet_manager.PrintConsoleError(format);
            }
        }

    }


    public static void LogWarning(string format, params object[] args)
    {       
        if (EnableLog)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }
    }
}
