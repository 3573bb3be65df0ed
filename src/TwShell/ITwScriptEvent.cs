/*
 * Static facade over the TwScriptEvent singleton. Callers claim a named tracer with ApplyEvent,
 * attach or detach handlers on it by name and event type, and release the name with RevertEvent.
 */
using RalriVik;

namespace TwShell
{   
    public static class ITwScriptEvent
    {
        public static TwEventTracer ApplyEvent(string applyName)
        {
            return Singleton<TwScriptEvent>.Instance.ApplyEvent(applyName);
        }

        public static void RevertEvent(string applyName)
        {
            Singleton<TwScriptEvent>.Instance.RevertEvent(applyName);
        }

        /// <summary>
        /// Does nothing if applyName was never applied, so ApplyEvent has to come first.
        /// </summary>
        public static void RegisteEvent(string applyName, int type, TracerHandler handler)
        {
            Singleton<TwScriptEvent>.Instance.RegisteEvent(applyName, type, handler);
        }

        public static void UnRegisteEvent(string applyName, int type, TracerHandler handler)
        {
            Singleton<TwScriptEvent>.Instance.UnRegisteEvent(applyName, type, handler);
        }


    }
}
