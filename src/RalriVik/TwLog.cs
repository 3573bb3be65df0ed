/*
 * Logging wrappers over Debuger. Each call, along with the evaluation of its arguments, is dropped
 * at compile time unless its symbol is defined: d stays with DEBUG or ENABLE_LOG, and the rest
 * stay only with DEBUG. e and Alert both log as errors.
 */
using System.Diagnostics;

namespace RalriVik
{
    public delegate void TracerHandler(params object[] args);

    public sealed class TwLog
    {
        // 記得開啟編譯選項-define:DEBUG或者-define:ENABLE_LOG
        [Conditional("DEBUG"), Conditional("ENABLE_LOG")]
        public static void d(string format, params object[] args)
        {
            Debuger.Log(format, args);
        }

        // 記得開啟編譯選項-define:DEBUG或者-define:ENABLE_LOG      
        [Conditional("DEBUG")]
        public static void i(string format, params object[] args)
        {
            // Only DEBUG keeps this call; ENABLE_LOG alone drops it.
            Debuger.Log(format, args);
        }

        [Conditional("DEBUG")]
        public static void w(string format, params object[] args)
        {
            Debuger.Log(format, args);
        }

        [Conditional("DEBUG")]
        public static void e(string format, params object[] args)
        {                      
            Debuger.LogError(format, args);            
        }

        [Conditional("DEBUG")]
        public static void Alert(string format, params object[] args) 
        {                  
            Debuger.LogError(format, args);
        }
    }
}
