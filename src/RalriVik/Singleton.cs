using System;
using System.Collections.Generic;

namespace RalriVik
{
    /// <summary>
    /// Lazily created single instance, with an event channel of its own: handlers are kept per
    /// event type and called now, or later through TwEventPoster when fired async.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T s_Instance;

        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new T();
                }
                return s_Instance;
            }
        }

        private Dictionary<int, Action<TwEvtArgs>> m_dicEvent = new Dictionary<int, Action<TwEvtArgs>>();

        public void RegistEvent(int type, Action<TwEvtArgs> handler)
        {
            Action<TwEvtArgs> handlers;
            m_dicEvent.TryGetValue(type, out handlers);
            m_dicEvent[type] = handlers + handler;
        }

        /// <summary>
        /// A null handler drops every handler of that type.
        /// </summary>
        public void UnRegistEvent(int type, Action<TwEvtArgs> handler = null)
        {
            Action<TwEvtArgs> handlers;
            if (handler == null || !m_dicEvent.TryGetValue(type, out handlers) || (handlers -= handler) == null)
            {
                m_dicEvent.Remove(type);
            }
            else
            {
                m_dicEvent[type] = handlers;
            }
        }

        public void FireEvent(int type, TwEvtArgs args, bool async = false)
        {
            Action<TwEvtArgs> handlers;
            if (!m_dicEvent.TryGetValue(type, out handlers))
            {
                return;
            }
            if (async)
            {
                TwEventPoster.FireEvent(args, handlers);
            }
            else
            {
                handlers(args);
            }
        }
    }
}
