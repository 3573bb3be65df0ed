// Stand-in for the Bugly crash-reporting SDK's Unity agent (BuglyAgent): nothing is reported; the
// settings are kept, and RegisterLogCallback hooks Application.logMessageReceived as the agent does.
using UnityEngine;

public static class BuglyAgent
{
    public static bool DebugMode { get; private set; }
    public static string AppId { get; private set; }
    public static bool ExceptionHandlerEnabled { get; private set; }

    public static void ConfigDebugMode(bool enable)
    {
        DebugMode = enable;
    }

    public static void InitWithAppId(string appId)
    {
        AppId = appId;
    }

    public static void EnableExceptionHandler()
    {
        ExceptionHandlerEnabled = true;
    }

    /// <summary>The handler then gets every log message; it is removed with Application.logMessageReceived -=.</summary>
    public static void RegisterLogCallback(Application.LogCallback handler)
    {
        if (handler != null)
        {
            Application.logMessageReceived += handler;
        }
    }
}
