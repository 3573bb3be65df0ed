/*
 * Runs named one-shot and repeating callbacks against the wall clock, polled once per frame from
 * TwRoot.Update. Entries live in listEvent sorted by due time in milliseconds. listNameTimer
 * tracks pending names so that a duplicate name is refused. Update takes every due entry from the
 * front of the list, invokes it, and re-adds repeating entries with a new due time. Init should
 * run before any timer is created, because it sets the base that every stamp is measured from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RalriVik;

namespace TwShell
{
    /// <summary>
    /// 脚本调用定时器组件
    /// 
    /// 定时器脚本，完成定时任务与一定时间延迟后调用提供接口
    /// </summary>
    internal class TwTimer : Singleton<TwTimer>
    {
        List<TimerEvent> listEvent = new List<TimerEvent>();
        List<string> listNameTimer = new List<string>();

        /// <summary>
        /// Base instant for stamps: 1970-01-01, treated as UTC and converted to local time, so
        /// DateTime.Now minus this base gives milliseconds since the Unix epoch.
        /// </summary>
        private DateTime m_startTime;

        public void Init()
        {
            m_startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        }
        /// <summary>
        /// Repeat reschedules the callback every nSpace milliseconds after each firing, while After
        /// fires it once.
        /// </summary>
        public bool Repeat(string strName, int nSpace, Action<string> timeDelegate)
        {
            if (HasTimerByName(strName))
            {
                TwLog.e("Has Same TimeEventName , Name : " + strName);
                return false;
            }
            AddTimerEvent(new TimerEvent(strName, true, nSpace, timeDelegate));
            return true;
        }

        public bool After(string strName, int nSpace, Action<string> timeDelegate)
        {
            if (HasTimerByName(strName))
            {
                TwLog.e("Has Same TimeEventName , Name : " + strName);
                return false;
            }
            AddTimerEvent(new TimerEvent(strName, false, nSpace, timeDelegate));
            return true;
        }

        /// <summary>
        /// The callback receives the name and args, and the entry keeps the args array for every
        /// repeat.
        /// </summary>
        public bool Repeat(string strName, int nSpace, Action<string, object[]> timeDelegate, params object[] args)
        {
            if (HasTimerByName(strName))
            {
                TwLog.e("Has Same TimeEventName , Name : " + strName);
                return false;
            }
            AddTimerEvent(new TimerEvent(strName, true, nSpace, null, timeDelegate, args));
            return true;
        }

        public bool After(string strName, int nSpace, Action<string, object[]> timeDelegate, params object[] args)
        {
            if (HasTimerByName(strName))
            {
                TwLog.e("Has Same TimeEventName , Name : " + strName);
                return false;
            }
            AddTimerEvent(new TimerEvent(strName, false, nSpace, null, timeDelegate, args));

            return true;
        }

        public bool HasTimerByName(string strName)
        {
            return listNameTimer.Contains(strName);
        }

        /// <summary>
        /// Inserts before the first entry with a strictly later due time, so entries due at the
        /// same stamp fire in the order they were added. Example: with due times 100, 200, 200, a
        /// new 200 goes to index 3 and a new 150 to index 1.
        /// </summary>
        private void AddTimerEvent(TimerEvent timeEvent)
        {
            if (listEvent.Count == 0)
            {
                listEvent.Add(timeEvent);
                listNameTimer.Add(timeEvent.strName);

                return;
            }

            for (int i = 0; i < listEvent.Count; i++)
            {

                if (listEvent[i].nNext > timeEvent.nNext)
                {
                    listEvent.Insert(i, timeEvent);
                    listNameTimer.Add(timeEvent.strName);

                    return;
                }
            }
            //都小于当前值直接尾巴插入就可以了
            listEvent.Add(timeEvent);
            listNameTimer.Add(timeEvent.strName);


        }

        /// <summary>
        /// Removes the first pending entry with this name and returns false if there is none.
        /// Called from inside a callback, it cannot stop a repeating timer, because that timer is
        /// re-added only after the callback returns.
        /// </summary>
        public bool DelTimerEvent(string strName)
        {
            int index = 0;
            bool bHas = false;
            for (int i = 0; i < listEvent.Count; i++)
            {
                TimerEvent data = listEvent[i];

                if (strName == data.strName)
                {
                    bHas = true;
                    break;
                }

                index++;
            }

            if (bHas)
            {
                listEvent.RemoveAt(index);
                listNameTimer.Remove(strName);
                return true;
            }

            return false;
        }

        public void Update()
        {
            if (listEvent.Count > 0)
            {
                long nNow = DateTimeToStamp(DateTime.Now);

                List<TimerEvent> listDelTemp = new List<TimerEvent>();

                // Because the list is sorted, the due entries form a prefix. The scan stops at the
                // first entry not yet due, and the whole prefix is removed before any callback
                // runs.
                for (int i = 0; i < listEvent.Count; i++)
                {
                    TimerEvent data = listEvent[i];

                    if (data.nNext > nNow)
                    {
                        break;
                    }

                    // Names are freed before the callbacks run. A callback can therefore schedule
                    // a new timer under its own name, but for a repeating entry the re-add below
                    // is then refused with a logged duplicate.
                    listNameTimer.Remove(data.strName);
                    listDelTemp.Add(data);
                }

                listEvent.RemoveRange(0, listDelTemp.Count);

                for (int i = 0; i < listDelTemp.Count; i++)
                {
                    TimerEvent data = listDelTemp[i];
                    // Each non-null delegate is called with the timer's name. An exception is
                    // logged and does not stop the other due entries.
                    try
                    {
                        if (data.tEvent != null)
                        {
                            data.tEvent(data.strName);
                        }

                        if (data.tEventArgs != null)
                        {
                            data.tEventArgs(data.strName, data.nArgs);
                        }
                    }
                    catch (Exception e)
                    {
                        TwAssert.CatchException(e.Message);
                    }

                    // The next due time is measured from now, in the TimerEvent constructor,
                    // rather than from the previous due time, so a late frame delays every later
                    // firing. An nSpace of 0 fires again on the next Update.
                    if (data.bRepeat)
                    {
                        if (data.tEventArgs != null)
                        {
                            Repeat(data.strName, data.nSpace, data.tEventArgs, data.nArgs);
                        }
                        else
                        {
                            Repeat(data.strName, data.nSpace, data.tEvent);
                        }
                    }
                    else if (!listEvent.Exists(e => e.strName == data.strName))
                    {
                        listNameTimer.Remove(data.strName);
                    }
                }

                listDelTemp.Clear();
            }
        }

        /// <summary>
        /// Milliseconds from the Init base to time, rounded by Convert.ToInt64. Example: a time 1.5
        /// seconds after the base gives 1500.
        /// </summary>
        public Int64 DateTimeToStamp(DateTime time)  
        {
            return Convert.ToInt64((time - m_startTime).TotalMilliseconds);
        }
    }
}
