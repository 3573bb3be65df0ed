using System;
using System.Collections.Generic;

#region **äºä»¶æä½ä¸­éå¨**
namespace RalriVik
{
    /// <summary>
    /// TracerPosterçå²ç»æ
    /// </summary>
    internal struct TRACERPOSTER_STRUCT
    {
        public TRACERPOSTER_STRUCT(object[] args, TracerHandler handler)
        {
            aArgs = args;
            eHandler = handler;
        }
        /// <summary>
        /// ä¼ å¥åæ°
        /// </summary>
        public object[] aArgs;
        /// <summary>
        /// å¤çäºä»¶çå§æ
        /// </summary>
        public TracerHandler eHandler;
    };

    /// <summary>
    /// å»¶æ¶æ§è¡äºä»¶è°ç¨çä¸­éå¨
    /// </summary>
    internal static class TwEventTracerPoster
    {
        /// <summary>
        /// This list is static, so calls queued from every TwEventTracer instance share one queue
        /// and run in the order they were queued.
        /// </summary>
        private static List<TRACERPOSTER_STRUCT> listEvent = new List<TRACERPOSTER_STRUCT>();

        /// <summary>
        /// è§¦åäºä»¶
        /// </summary>
        /// <param name="args">åæ°åè¡¨</param>
        public static void FireEvent(object[] args, TracerHandler handler)
        {
            listEvent.Add(new TRACERPOSTER_STRUCT(args, handler));
        }

        /// <summary>
        /// æ­¤æ¹æ³ï¼å¾ªç¯éå½PostEventåè°ç¨ç´å°åºéååç»æï¼1~2msï¼
        /// </summary>
        public static void PostEvent()
        {
            // The count is taken before the loop, so calls queued by a handler during this pass
            // run once, at the next PostEvent. Items are always read and removed at index 0.
            for (int i = listEvent.Count, j = 0; j < i; j++)
            {
                TRACERPOSTER_STRUCT evt = listEvent[0];
                try
                {
                    // Each entry is caught on its own so a throwing handler does not stop later
                    // queued calls.
                    evt.eHandler(evt.aArgs);
                }
                catch (Exception ex)
                {
                    TwAssert.CatchException(ex.Message);
                }
                listEvent.RemoveAt(0);
            }
        }
    };
}
#endregion
