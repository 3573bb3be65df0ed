/*
 * Boots the game: Awake sets logging, the FPS display, screen sleep and the asset-loading mode,
 * and Start either initializes the pay SDK and waits for its Init callback or goes straight to
 * OnStart. OnStart waits for the update check, then OnLoadGame registers a language-changed
 * handler and calls TwGameMain.Awake. That handler starts TwGameMain and a load whose completion
 * runs OnRunGame. Only after OnRunGame sets nRunGame do the per-frame methods forward to
 * TwGameMain.
 */
using UnityEngine;
using System;
using RalriVik;
using TwShell;
using UObject = UnityEngine.Object;
using GObject = UnityEngine.GameObject;
using TransInfo = UnityEngine.Transform;
using Random = UnityEngine.Random;
/// <summary>
/// 游戏启动类
/// </summary>
public class GameMain : MonoBehaviour
{
    public bool nEnableLog = true;
    public bool nFps = true;
    // 是否启动了游戏
    private bool nRunGame = false;


    void Awake()
    {
        // 如果是调试则启动日志
        Debuger.EnableLog = TwUtil.IsDebug ? nEnableLog : false;

        // Written to the static before FpsShow.Start reads it, so with nFps false the display
        // disables itself.
        FpsShow.nEnabled = nFps;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Keeps this object, and so its per-frame forwarding, alive across scene loads.
        DontDestroyOnLoad(this);

        #region ------------启动资源加载方式

        // Debug builds set bLoadForDll; otherwise bLoadForLSharp is set only on the macOS editor
        // or iPhone, and both flags are left untouched on other platforms.
        if (TwUtil.IsDebug)
        {
            TwUtil.bLoadForDll = true;
        }
        else
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TwUtil.bLoadForLSharp = true;
            }
        }
        #endregion
    }

    void Start()
    {
        if (BaseInstance<PaySdkMgr>.Instance.isUseSDK == true)
        {
            BaseInstance<PaySdkMgr>.Instance.SetPlaySdkCallback(OnSdkCallback);
            BaseInstance<PaySdkMgr>.Instance.Init();
        }
        else
        {
            OnStart();
        }
    }

    void OnStart()
    {
        UpdateUI.OnUpdateChecked((up, rhandle) =>
        {
            OnLoadGame(rhandle);
        });
    }

    /// <summary>
    /// sdk回调登陆
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="result"></param>
    /// <param name="msg"></param>
    /// <param name="args"></param>
    private void OnSdkCallback(PaySdkMgr.ePayCmd cmd, PaySdkMgr.ePayResult result, string msg, object args)
    {
        switch (cmd)
        {
            case PaySdkMgr.ePayCmd.Init:
                {
                    switch (result)
                    {
                        case PaySdkMgr.ePayResult.Success:     //初始化成功和失败			
                            OnStart();
                            break;
                        // A failed Init is retried by calling Init again; OnStart runs only after
                        // a Success result.
                        case PaySdkMgr.ePayResult.Failed:
                            BaseInstance<PaySdkMgr>.Instance.Init();
                            break;
                    }
                    break;
                }
            default:
                break;
        }
    }

    #region -----------启动
    private void OnLoadGame(Action rHandle = null)
    {
        // The handler is registered before TwGameMain.Awake runs, so it is in place for any
        // E_OnLanguageChanged raised from then on.
        TwGameMain.RegistEvent(TwEvent.EventID.E_OnLanguageChanged, evt =>
        {
            TwGameMain.Start();
            UpdateUI.Instance.OnLoadStart(() => { OnRunGame(); });
        });
        TwGameMain.Awake();
    }

    private void OnRunGame()
    {
        nRunGame = true;

        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", string.Empty);

        // Config entries 90 and 91 turn the log and FPS display on only when their string is
        // exactly "1", overriding the flags set in Awake.
        bool bLog = TwKVconfig.GetStrById(90) == "1" ? true : false;
        OutLog.Instance.enabled = bLog;
        FpsShow.Instance.enabled = TwKVconfig.GetStrById(91) == "1" ? true : false;

        Debuger.EnableLog = bLog;
        // Mobile players take the frame-rate cap from config entry 92, and int.Parse throws if it
        // is not numeric; every other platform uses 100.
        Application.targetFrameRate = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ? int.Parse(TwKVconfig.GetStrById(92)) : 100;
    }

    #endregion

    void Update()
    {
        if (nRunGame)
        {
            TwGameMain.Update();
        }

        // Releasing Escape calls exitSDK whether or not the game has started.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            BaseInstance<PaySdkMgr>.Instance.exitSDK();
        }
    }

    void LateUpdate()
    {
        if (nRunGame)
        {
            TwGameMain.LateUpdate();
        }
    }

    void FixedUpdate()
    {
        if (nRunGame)
        {
            TwGameMain.FixedUpdate();
        }
    }
}
