/*
 * Forwards the string argument of an animation event to the handler assigned to mCallback.
 */
using UnityEngine;

/// <summary>
/// 动画通用触发事件
/// </summary>
public class AnimationEventCommon : MonoBehaviour
{
    /// <summary>
    /// 动画事件状态
    /// </summary>
    public enum eState
    {
        Enter,
        Exit,
    }

    public System.Action<string> mCallback;
    public void OnAnimationCallBack(string args1)
    {
        // If no handler is assigned, the event is dropped silently.
        if (mCallback != null)
        {
            mCallback(args1);
        }
    }
}
