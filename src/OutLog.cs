/*
 * Collects Unity log messages through BuglyAgent's log callback and appends each one to outLog.txt
 * with a timestamp. It also keeps recent errors for an on-screen list. HandleLog feeds two static
 * lists: mWriteTxt, which Update drains to disk each frame, and mLines, which is capped and drawn
 * by OnGUI when toggled on. Start disables the component when Debuger.EnableLog is off, which
 * stops Update and OnGUI from running.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RalriVik;

public class OutLog : MonoBehaviour {

    static List<string> mLines = new List<string>();
    static List<string> mWriteTxt = new List<string>();

    public static OutLog Instance;
    private string outpath;
    private bool b_OnOff;
    private string strOnOff = "开起Error信息";

    void Awake()
    {
        Instance = this;
        if (TwUtil.IsDebug)
        {
            BuglyAgent.ConfigDebugMode(true);
        }
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {      
            outpath = Application.persistentDataPath + "/outLog.txt";
        }
        else
        {
            outpath = Application.streamingAssetsPath + "/outLog.txt";
        } 
        // A log file left by an earlier run is deleted, so each session's log starts empty.
        if (File.Exists(outpath))
        {
            File.Delete(outpath);
        }
        BuglyAgent.RegisterLogCallback(HandleLog);
        Debuger.Log("outpath:" + outpath);
    }
	// Use this for initialization
	void Start () {
        if (!Debuger.EnableLog)
        {
            enabled = false;
        }
	}

    void OnDestroy()
    {
        Application.logMessageReceived -= HandleLog;
        Debuger.Log("关闭log监听");
    }
	
	// Update is called once per frame
    void Update()
    {
        if (mWriteTxt.Count > 0)
        {
            // Iterates a snapshot so entries can be removed from the live list inside the loop.
            string[] temp = mWriteTxt.ToArray();
            for (int i = 0; i < temp.Length; i++)
            {
                // The file is reopened in append mode for each message and closed by the using
                // block, so every line is written out before the next one.
                using (StreamWriter writer = new StreamWriter(outpath, true, Encoding.UTF8))
                {
                    // Date parts are not zero-padded, so a time of seven minutes and two seconds
                    // past nine prints as 9:7:2.
                    string dateNow = "[" + System.DateTime.Now.Year + "-"
                                        + System.DateTime.Now.Month + "-"
                                        + System.DateTime.Now.Day + " "
                                        + System.DateTime.Now.Hour + ":"
                                        + System.DateTime.Now.Minute + ":"
                                        + System.DateTime.Now.Second + "] ";
                    writer.WriteLine(dateNow + temp[i]);
                }
                mWriteTxt.Remove(temp[i]);
            }
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Every message is queued for the file while logging is on. Only errors and exceptions
        // also reach the on-screen list, as two entries: the message, then the stack trace.
        if (Debuger.EnableLog)
        {
            mWriteTxt.Add(logString);
        }
        if (type == LogType.Error || type == LogType.Exception)
        {
            Log(logString);
            Log(stackTrace);
        }
    }

    public static void Log(params object[] objs)
    {
        // Joins each argument's ToString with ", ", so Log("hp", 3) stores "hp, 3"; every argument
        // must be non-null because ToString is called on it.
        string text = string.Empty;
        for (int i = 0; i < objs.Length; ++i)
        {
            if (i == 0)
            {
                text += objs[i].ToString();
            }
            else
            {
                text += ", " + objs[i].ToString();
            }
        }
        if (Application.isPlaying)
        {
            // The oldest line is dropped only once the count exceeds 20, so the list holds at most
            // 21 lines: at 21, one is removed and one added.
            if (mLines.Count > 20)
            {
                mLines.RemoveAt(0);
            }
            mLines.Add(text);
            
        }

    }
	

    void OnGUI()
    {
        // The button at (295, 80) flips b_OnOff and swaps its caption; the stored lines are drawn
        // in red only while it is on.
        if (GUI.Button(new Rect(295, 80, 100, 50), strOnOff))
        {
            b_OnOff = !b_OnOff;
            if (!b_OnOff)
            {
                strOnOff = "开起Error信息";
            }
            else
            {
                strOnOff = "关闭Error信息";
            }
        }
        if (b_OnOff)
        {
            GUI.color = Color.red;
            for (int i = 0, imax = mLines.Count; i < imax; ++i)
            {
                GUILayout.Label(mLines[i]);
            }
        }
        
    }
}
