/*
 * Keeps one TwEventTracer per unique name, so script code can claim a tracer, hook handlers onto
 * it by name and event type, and release it again. ApplyEvent must come before RegisteEvent or
 * UnRegisteEvent, which do nothing for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;
using RalriVik;


namespace TwShell
{
    internal class TwScriptEvent : Singleton<TwScriptEvent>
    {
        private Dictionary<string, TwEventTracer> dicTracerInfo = new Dictionary<string, TwEventTracer>();

        public TwEventTracer ApplyEvent(string applyName)
        {
            // A duplicate name is logged and returns null, so callers must check the result before
            // using it.
            if (dicTracerInfo.ContainsKey(applyName))
            {
                TwLog.e("has same name Events , name is " + applyName);
                return null;
            }

            TwEventTracer tracer = new TwEventTracer();
            dicTracerInfo.Add(applyName, tracer);
            return tracer;
        }

        public void RevertEvent(string applyName)
        {
            if (!dicTracerInfo.ContainsKey(applyName))
            {
                TwLog.e("can't find event , name is " + applyName);
                return;
            }

            // Only the name mapping is dropped; this method does not clear the tracer's handlers,
            // and a caller holding the tracer keeps it.
            dicTracerInfo.Remove(applyName);
        }

        public void RegisteEvent(string applyName, int type, TracerHandler handler)
        {
            if (!dicTracerInfo.ContainsKey(applyName))
            {
                return;
            }

            TwEventTracer tracer = dicTracerInfo[applyName];
            tracer.RegisteEvent(type, handler);
        }

        public void UnRegisteEvent(string applyName, int type, TracerHandler handler)
        {
            if (!dicTracerInfo.ContainsKey(applyName))
            {
                return;
            }

            TwEventTracer tracer = dicTracerInfo[applyName];
            tracer.UnRegisteEvent(type, handler);
        }

    }
}
