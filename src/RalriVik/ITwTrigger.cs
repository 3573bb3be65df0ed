/*
 * Static entry points to the shared TwTrigger instance, for setting the trigger-contact callback
 * and for registering event handlers by integer type.
 */
using System;
using UnityEngine;

namespace RalriVik
{
    /// <summary>
    /// 2D與3D觸發器接口
    /// </summary>
    public static class ITwTrigger
    {
        public static void SetListenTrigger(Action<GameObject, GameObject> action)
        {
            // This is an assignment, not +=, so a new listener replaces the previous one and null
            // clears it.
            Singleton<TwTrigger>.Instance.onTriggerEnter = action;
        }

        /// <summary>
        /// 註冊事件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="handler"></param>
        public static void RegistEvent(int type, Action<TwEvtArgs> handler)
        {
            Singleton<TwTrigger>.Instance.RegistEvent(type, handler);
        }

        /// <summary>
        /// 取消註冊事件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="handler"></param>
        public static void UnRegistEvent(int type, Action<TwEvtArgs> handler = null)
        {
            Singleton<TwTrigger>.Instance.UnRegistEvent(type, handler) ;
        }
    }
}
