/*
 * Defines a timer entry and a static facade over the TwTimer singleton for one-shot and repeating
 * callbacks, each identified by a unique name. A TimerEvent records its due time when it is
 * constructed, in milliseconds on the TwTimer clock. TwTimer keeps its entries ordered by that due
 * time.
 */
using UnityEngine;
using System;
using RalriVik;

namespace TwShell
{   
    /// <summary>
    /// 脚本调用定时器组件
    /// 
    /// 定时器脚本，完成定时任务与一定时间延迟后调用提供接口
    /// </summary>
    public struct TimerEvent
    {
        public string strName;          //定时器事件名        
        public int nSpace;              //重复定时器的间隔时间（毫秒）
        public bool bRepeat;            //是否重复调用
        public System.Action<string> tEvent;     //定时器代理
        public System.Action<string, object[]> tEventArgs;   //定时器代理
        /// <summary>
        /// Due time in the same millisecond stamps that DateTimeToStamp returns, so it can be
        /// compared with the stamp taken in TwTimer.Update.
        /// </summary>
        public long nNext;                      //下次触发的时间(节点)
        public object[] nArgs;
        public TimerEvent(string name, bool repeat, int space, Action<string> tFunc, Action<string, object[]> tFuncArgs = null, params object[] args)
        {
            strName = name;
            bRepeat = repeat;
            nSpace = space;
            tEvent = tFunc;
            tEventArgs = tFuncArgs;
            // Example: a space of 500 created at stamp 10000 gives nNext 10500, so even the first
            // call of a repeating timer waits one full interval.
            nNext = ITwTimer.DateTimeToStamp(DateTime.Now) + space;
            nArgs = args;
        }
    }


    public static class ITwTimer
    {
        /// <summary>
        /// nSpace is in milliseconds. Returns false without scheduling anything when a timer with
        /// the same name is still pending.
        /// </summary>
        public static bool Repeat(string str, int nSpace, Action<string> timeDelegate)
        {
            return Singleton<TwTimer>.Instance.Repeat(str, nSpace, timeDelegate);
        }
        public static bool After(string str, int nSpace, Action<string> timeDelegate)
        {
            return Singleton<TwTimer>.Instance.After(str, nSpace, timeDelegate);
        }
        /// <summary>
        /// Like the single-argument overloads, but the callback also receives args each time it
        /// fires.
        /// </summary>
        public static bool Repeat(string str, int nSpace, Action<string, object[]> timeDelegate, params object[] args)
        {
            return Singleton<TwTimer>.Instance.Repeat(str, nSpace, timeDelegate, args);
        }
        public static bool After(string str, int nSpace, Action<string, object[]> timeDelegate, params object[] args)
        {
            return Singleton<TwTimer>.Instance.After(str, nSpace, timeDelegate, args);
        }

        public static long DateTimeToStamp(System.DateTime time)  
        {
            return Singleton<TwTimer>.Instance.DateTimeToStamp(time);
        }

        public static bool DelTimerEvent(string str)
        {
            return Singleton<TwTimer>.Instance.DelTimerEvent(str);
        }
    }   
}
