/*
 * Logs an error, first adding a dump of the active CLRSharp thread context when one exists, and
 * returns the current stack trace as text.
 */
using System.Diagnostics;
using UnityEngine;

namespace RalriVik
{
    public static class TwAssert
    {
        public static void CatchException(string str)
        {
            if (CLRSharp.ThreadContext.activeContext != null)
            {
                var s = CLRSharp.ThreadContext.activeContext.Dump();
                TwLog.e(s);
                TwLog.Alert(s);
            }
            TwLog.e(str);
        }

        public static string GetStackInfo()
        {
            return new StackTrace().ToString();
        }
    }
}
