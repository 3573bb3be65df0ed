/*
 * FireEvent queues handler-and-argument pairs, and PostEvent runs them in arrival order. A handler
 * that throws is reported, and the rest still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalriVik
{
    struct POSTER_STRUCT
    {
        public TwEvtArgs aArgs;
        public Action<TwEvtArgs> eHandler;

        public POSTER_STRUCT(TwEvtArgs args, Action<TwEvtArgs> handler)
        {
            aArgs = args;
            eHandler = handler;
        }
    }

    static class TwEventPoster
    {
        private static List<POSTER_STRUCT> listEvent = new List<POSTER_STRUCT>();

        public static void FireEvent(TwEvtArgs args, Action<TwEvtArgs> handler)
        {            
            listEvent.Add(new POSTER_STRUCT(args, handler));
        }

        public static void PostEvent()
        {       
            // The count is read once, so events queued by a handler during this pass wait for the
            // next one. For example, with 3 queued and one added mid-pass, 3 run and 1 remains.
            for (int i = listEvent.Count, j = 0; j < i; j++)
            {
                POSTER_STRUCT evt = listEvent[0];

                try
                {
                    evt.eHandler(evt.aArgs);
                }
                catch (Exception e)
                {
                    TwAssert.CatchException(evt.eHandler.Method.Name + " " +e.Message);
                }

                listEvent.RemoveAt(0);
            }   
        }
    }


}
