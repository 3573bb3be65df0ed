/*
 * Static entry points that forward pool preloading and named preloads to their singletons. Also
 * holds the event id that TwMapPool raises once all queued preloads are instantiated.
 */
using UnityEngine;

namespace TwMap
{
    public static class ITwMapPool
    {
        public enum EVENT_TYPE
        {
            PRELOAD_COMPLETE = 1,
        }

        public static void PreInitMapObj(GameObject prefab, int count, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL)
        {
            RalriVik.Singleton<TwMapPool>.Instance.PreInitMapObj(prefab, count, type);
        }
    }

    public static class ITwPreloadObj
    {
        public static void AddPreloadObj (string name, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL)
        {
            RalriVik.Singleton<TwPreloadObj>.Instance.AddPreloadObj(name, type);
        }
    }
}
