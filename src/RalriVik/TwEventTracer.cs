using System;
using System.Collections.Generic;

#region **äºä»¶å¤éç¨åºé
namespace RalriVik
{
    /// <summary>
    /// äºä»¶åéå¨
    /// </summary>
    public class TwEventTracer
    {
        /// <summary>
        /// å¤çäºä»¶çå­å¸ï¼Key=ç±»åï¼æå¤çäºä»¶çLisit
        /// </summary>
        Dictionary<int, List<TracerHandler>> dicEvent = new Dictionary<int, List<TracerHandler>>();

        /// <summary>
        /// è§¦åäºä»¶
        /// </summary>
        /// <param name="type">äºä»¶ç±»å</param>
        /// <param name="args">åæ°åè¡¨</param>
        public void FireEvent(int type, params object[] args)
        {
            // Types with no registered handler are ignored, and firing never creates an entry.
            if (!dicEvent.ContainsKey(type))
                return;
            List<TracerHandler> list = dicEvent[type];
            // Count is read again on each step, so handlers added during a call also run in this
            // pass.
            for (int i = 0; i < list.Count; i++)
            {
                try
                {
                    int nCount = list.Count;
                    TracerHandler handler = list[i];
                    handler(args);
                    // If handlers were unsubscribed, go on from this handler's new slot, so no
                    // entry is skipped and it does not run again; if it removed itself, step the
                    // index back by the number removed. Example: five handlers, handler 2 removes
                    // itself, count drops to 4, i goes to 1 and then 2, which is the old handler 3.
                    if (nCount > list.Count)
                    {
                        int at = list.IndexOf(handler);
                        i = at >= 0 ? at : i - (nCount - list.Count);
                    }
                }
                catch (Exception ex)
                {
                    // Report and continue so one failing handler does not stop the rest.
                    TwAssert.CatchException(ex.Message);
                }
            }
        }

        /// <summary>
        /// è§¦åäºä»¶å¼æ­¥ï¼éå¶å¨PostEventåè°ç¨å¨é¨çäºä»¶ï¼ä¸»è¦ç¨äºç½ç»é²å¡å¤çï¼
        /// </summary>
        /// <param name="type">äºä»¶ç±»å</param>
        /// <param name="args">åæ°åè¡¨</param>
        public void FireEventAsync(int type, params object[] args)
        {
            if (!dicEvent.ContainsKey(type))
                return;
            List<TracerHandler> list = dicEvent[type];
            // Each handler is queued with the same args array, and nothing runs until
            // TwEventTracerPoster.PostEvent.
            for (int i = 0; i < list.Count; i++)
            {
                int nCount = list.Count;
                TracerHandler handler = list[i];
                TwEventTracerPoster.FireEvent(args, handler);
                if( nCount > list.Count)
                {
                    i -= (nCount - list.Count);
                }
            }
        }

        /// <summary>
        /// æ³¨åäºä»¶çå¬
        /// </summary>
        /// <param name="type">äºä»¶ç±»å</param>
        /// <param name="handler">äºä»¶åè°å½æ°</param>
        public void RegisteEvent(int type, TracerHandler handler)
        {
            // A second registration of the same handler is ignored, so each handler runs once per
            // fire.
            if (IsRegistEvent(type, handler))
                return;
            if (!dicEvent.ContainsKey(type))
            {
                dicEvent.Add(type, new List<TracerHandler> { handler });
                return;
            }
            dicEvent[type].Add(handler);
        }

        /// <summary>
        /// åæ¶æ³¨åçå¬äºä»¶
        /// </summary>
        /// <param name="type">äºä»¶ç±»å</param>
        /// <param name="handler">äºä»¶åè°å½æ°</param>
        public void UnRegisteEvent(int type, TracerHandler handler)
        {
            if (!IsRegistEvent(type, handler))
                return;
            dicEvent[type].Remove(handler);
            if (dicEvent[type].Count == 0)
                dicEvent.Remove(type);
        }

        /// <summary>
        /// äºä»¶æ¯å¦å·²è¢«æ³¨åçå¬
        /// </summary>
        /// <param name="type">äºä»¶ç±»å</param>
        /// <param name="handler">äºä»¶åè°å½æ°</param>
        /// <returns>äºä»¶æ¯å¦å·²è¢«æ³¨å</returns>
        bool IsRegistEvent(int type, TracerHandler handler)
        {
            if (!dicEvent.ContainsKey(type))
                return false;
            if (dicEvent[type] == null)
                return false;
            foreach (TracerHandler th in dicEvent[type])
            {
                // Handlers match by method name, reflected type and delegate hash code, not by
                // reference.
                if (th.Method.Name == handler.Method.Name && th.Method.ReflectedType == handler.Method.ReflectedType && handler.GetHashCode() == th.GetHashCode())
                    return true;
            }
            return false;
        }
    };
}
#endregion
