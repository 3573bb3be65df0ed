// Stand-in for the payment/billing SDK behind IPaySdk: no store is contacted. Like a native SDK
// it answers later, on the next frame, through a listener GameObject ("PaySdkStandIn"): Init
// answers success (or failure when a test sets InitSucceeds = false) and Pay always answers
// unpaid. Login, Exit, exitSDK and submitExtendData are only recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

class PaySdkStandIn : IPaySdk
{
    /// <summary>Stand-in only: what Init answers. A test may set it to false to see Init retried.</summary>
    public static bool InitSucceeds = true;
    /// <summary>Stand-in only: the names of the SDK calls made, in order.</summary>
    public static readonly List<string> Calls = new List<string>();

    readonly PaySdkMgr manager;
    PaySdkStandInListener listener;

    public PaySdkStandIn(PaySdkMgr manager)
    {
        this.manager = manager;
    }

    public void Init()
    {
        Calls.Add("Init");
        bool ok = InitSucceeds;
        Answer(PaySdkMgr.ePayCmd.Init, ok ? PaySdkMgr.ePayResult.Success : PaySdkMgr.ePayResult.Failed,
            ok ? "init ok" : "init failed");
    }

    public void Login()
    {
        Calls.Add("Login");
    }

    public void Exit()
    {
        Calls.Add("Exit");
    }

    public void Pay(float amount, string roleId, string customInfo, string notifyUrl = "", string roleName = "tester", string grade = "100", int serverId = 0, string transactionNumCP = "")
    {
        Calls.Add("Pay");
        Answer(PaySdkMgr.ePayCmd.Pay, PaySdkMgr.ePayResult.Failed, "unpaid");
    }

    public string GetChanelName()
    {
        return "standin";
    }

    public string GetGameId()
    {
        return "standin";
    }

    public string GetApkKey()
    {
        return "standin";
    }

    public void exitSDK()
    {
        Calls.Add("exitSDK");
    }

    public void submitExtendData(string roleId = "", string roleLevel = "", string roleName = "", int zoneId = 0, string zoneName = "", int roleCTime = 0, int roleMLevelTIme = 0)
    {
        Calls.Add("submitExtendData");
    }

    void Answer(PaySdkMgr.ePayCmd cmd, PaySdkMgr.ePayResult result, string msg)
    {
        if (listener == null)
        {
            GameObject go = new GameObject("PaySdkStandIn");
            UnityEngine.Object.DontDestroyOnLoad(go);
            listener = go.AddComponent<PaySdkStandInListener>();
        }
        listener.pending.Enqueue(() => manager.OnSdkResult(cmd, result, msg, null));
    }
}

/// <summary>Delivers the SDK's queued answers on the next frame; answers queued meanwhile wait a frame.</summary>
class PaySdkStandInListener : MonoBehaviour
{
    internal readonly Queue<Action> pending = new Queue<Action>();

    void Update()
    {
        for (int n = pending.Count; n > 0; n--)
        {
            pending.Dequeue()();
        }
    }
}
