using System;

/// <summary>
/// A plain singleton: the same instance as Singleton&lt;T&gt;.
/// </summary>
public class BaseInstance<T> : RalriVik.Singleton<T> where T : class, new()
{
}

/// <summary>
/// Drives the payment SDK and hands its answers to the game.
/// </summary>
public class PaySdkMgr
{
    public enum ePayCmd
    {
        Init,
        Pay,
    }

    public enum ePayResult
    {
        Success,
        Failed,
    }

    /// <summary>
    /// With the SDK on, the game starts only once the SDK's Init has succeeded.
    /// </summary>
    public bool isUseSDK = false;

    private Action<ePayCmd, ePayResult, string, object> m_Callback;
    private IPaySdk m_Sdk;

    public void SetPlaySdkCallback(Action<ePayCmd, ePayResult, string, object> callback)
    {
        m_Callback = callback;
    }

    public void Init()
    {
        if (m_Sdk == null)
        {
            m_Sdk = new PaySdkStandIn(this);
        }
        m_Sdk.Init();
    }

    public void exitSDK()
    {
        if (m_Sdk != null)
        {
            m_Sdk.exitSDK();
        }
    }

    /// <summary>
    /// Called by the SDK with the outcome of a command.
    /// </summary>
    public void OnSdkResult(ePayCmd cmd, ePayResult result, string msg, object args = null)
    {
        if (m_Callback != null)
        {
            m_Callback(cmd, result, msg, args);
        }
    }
}
